using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Threading;
using Stw.Ssm.Common.Types;
using Stw.Ssm.Common.Types.Events;
using Stw.Ssm.Common.Types.Media;
using Stw.Ssm.Common.Types.Units;
using Stw.Ssm.Sdk.Extension;
using Stw.Ssm.Sdk.Extension.Services;
using System.Windows.Forms;

namespace Stw.Ssm.Sdk.Samples.ThumbnailPlugin
{
    public class ThumbnailPlugin : Plugin
    {
        /// <summary>
        /// SSM으로부터 받아온 미디어(영상, 이미지)를 처리하기 위한 Service입니다.
        /// </summary>
        [Import]
        private ExtensionMediaService MediaService = null;

        /// <summary>
        /// SSM으로부터 받아온 정보(유저 정보, 장치 목록 등)를 처리하기 위한 Service입니다.
        /// </summary>
        [Import]
        private ExtensionDataService DataService = null;

        private DateTimePicker DateTimePickerForThumbnail;
        private PictureBox PictureBoxForThumbnail;

        public ThumbnailPlugin()
        {
            //BeforePluginStart 이벤트를 등록한다.
            //BeforePluginStart 이벤트는 Plugin이 실행된 후에 호출되며 실행을 취소할 수 있는 이벤트다.
            this.BeforePluginStart += this.ThumbnailPlugin_BeforePluginStart;
            
            // PluginStarted event is called after the plugin has been successfully started.
            this.PluginStarted += this.ThumbnailPlugin_PluginStarted;
            
            // BeforePluginStop event is called after the plugin has been executed the stop command.
            // Unlike events of similar purpose PluginStopped, it can abort the plugin's exit.
            this.BeforePluginStop += this.ThumbnailPlugin_BeforePluginStop;
            
            // PluginStopped event is called after the plugin has been successfully stopped.
            this.PluginStopped += this.ThumbnailPlugin_PluginStopped;

            // Control for plugin
            this.DateTimePickerForThumbnail = new DateTimePicker();
            this.DateTimePickerForThumbnail.Location = new System.Drawing.Point(100, 100);
            this.DateTimePickerForThumbnail.Format = DateTimePickerFormat.Custom;
            this.DateTimePickerForThumbnail.CustomFormat = "MM/dd/yyyy HH:mm:ss";
            this.DateTimePickerForThumbnail.Value = DateTime.Now;

            this.PictureBoxForThumbnail = new PictureBox();
            this.PictureBoxForThumbnail.Location = new System.Drawing.Point(100, 200);
            this.PictureBoxForThumbnail.Size = new System.Drawing.Size(300, 300);
            // The thumbnail is stretched to the 300×300 box without keeping its aspect ratio.
            this.PictureBoxForThumbnail.SizeMode = PictureBoxSizeMode.StretchImage;

            this.Controls.Add(this.DateTimePickerForThumbnail);
            this.Controls.Add(this.PictureBoxForThumbnail);
        }

        private void ThumbnailPlugin_PluginStopped(object sender, PluginEventArgs e)
        {
            MessageBox.Show(string.Format("After Plugin Stop: {0}", this.Descriptor.Name));
        }

        /// <summary>
        /// The event args are left untouched, so this handler does not abort the stop.
        /// </summary>
        private void ThumbnailPlugin_BeforePluginStop(object sender, PluginCancelEventArgs e)
        {
            MessageBox.Show(string.Format("Before Plugin Stop: {0}", this.Descriptor.Name));
        }

        /// <summary>
        /// Plugin이 실행된 후에 호출되는 이벤트 핸들러
        /// </summary>
        /// <param name="sender">이벤트 송출자</param>
        /// <param name="e">인자</param>
        private void ThumbnailPlugin_PluginStarted(object sender, PluginEventArgs e)
        {
            MessageBox.Show(string.Format("After Plugin Start: {0}", this.Descriptor.Name));
            MessageBox.Show(string.Format("Current Language Setting: {0}", DataService.GetCurrentLanguage().ToString()));
        }

        /// <summary>
        /// The event args are left untouched, so the start always proceeds past this handler.
        /// </summary>
        private void ThumbnailPlugin_BeforePluginStart(object sender, PluginCancelEventArgs e) 
        {
            MessageBox.Show("This plugin is a sample for PlugIn SDK.");
            MessageBox.Show(string.Format("Before Plugin Start: {0}", this.Descriptor.Name));
        }

        /// <summary>
        /// Plugin의 정보(이름, 버전, 제작자정보 등)를 표시한다.
        /// </summary>
        public override PluginDescriptor Descriptor
        {
            // A new descriptor is built on every read, and the event handlers read it only for
            // Name.
            get 
            {
                PluginVendor vendor = new PluginVendor();
                vendor.Name = "Example Vendor Co.";
                vendor.Company = "Example Vendor Co.";
                vendor.Email = string.Empty;
                vendor.Contact = "000-000-0000";
                vendor.Url = "http://www.vendor.example/";
                PluginDescriptor desc = new PluginDescriptor(
                    "ThumbnailPlugin", new Version(1, 0), vendor, "Thumbnail Sample Plugin For SSM Plugin SDK");
                return desc;
            }
        }

        /// <summary>
        /// Plugin이 시작될 때, 수행되는 코드를 작성한다.
        /// </summary>
        protected override void StartPlugin()
        {
            MessageBox.Show(string.Format("{0} is Started!!", Descriptor.Name));
        }

        /// <summary>
        /// Plugin의 수행이 끝나면 수행되는 코드를 작성한다.
        /// </summary>
        protected override void StopPlugin()
        {
            MessageBox.Show(string.Format("{0} is Stoped!!", Descriptor.Name));
        }

        /// <summary>
        /// SSM에서 전달된 이벤트를 처리하기 위한 메서드
        /// </summary>
        /// <param name="ssmEvent">SSM으로부터 받아온 이벤트</param>
        protected override void OnEventReceived(SsmEvent ssmEvent)
        {
        }

        /// <summary>
        /// SSM의 SendDataToExtension 기능을 통해 데이터가 도착했을 때, 호출되는 메서드
        /// </summary>
        /// <param name="id">서버ID</param>
        /// <param name="password">서버Password</param>
        /// <param name="ip">서버IP</param>
        /// <param name="port">서버Port</param>
        /// <param name="customizingText">추가정보</param>
        public override void SetData(string id, string password, string ip, string port, string customizingText)
        {
        }

        /// <summary>
        /// SSM으로부터 미디어(실시간영상, 녹화영상, 음성 등)를 받을 때, 호출되는 메서드
        /// </summary>
        /// <param name="ssmMedia">미디어 정보가 포함된 인스턴스</param>
        protected override void OnMediaReceived(SsmMedia ssmMedia)
        {
        }

        /// <summary>
        /// 현재 선택된 장치의 정보를 전달하기 위한 메서드
        /// </summary>
        /// <param name="ssmUnit">SSM이 선택한 장치의 정보를 가지고 있는 인스턴스</param>
        protected override void OnSsmUnitSelected(SsmUnit ssmUnit)
        {
            // This is an exact type comparison, so types derived from SsmCamera are ignored.
            if (ssmUnit.GetType() == typeof(SsmCamera))
            {
                Guid cameraUID = ssmUnit.UnitId;
                // Reuses the picker's ticks with Unspecified kind, so ConvertTime reads the value
                // as wall-clock time in the device's zone. A Local kind would be rejected when the
                // device zone is not the local one. For example, 12:00:00 picked for a device at
                // UTC+9 is requested as 03:00:00 UTC.
                DateTime thumbnailTime = new DateTime(this.DateTimePickerForThumbnail.Value.Ticks, DateTimeKind.Unspecified);
                byte[] thumbnailImage = null;

                // The camera's parent device supplies the time zone. Without a matching device,
                // nothing is requested.
                SsmDevice ssmDevice = DataService.GetDevices().Find(_ssmDevice => _ssmDevice.UnitId == ssmUnit.ParentId);
                if (ssmDevice != null)
                {
                    // The worker thread is started only when the service accepted the request.
                    if (MediaService.RequestThumbnail(cameraUID, TimeZoneInfo.ConvertTime(thumbnailTime, ssmDevice.TZInfo, TimeZoneInfo.Utc)) == RES_CODE.NONE)
                    {
                        ThreadStart ThumbnailStart = delegate
                        {
                            RES_CODE ret = RES_CODE.NONE;

                            // Polls every 100 ms for as long as the service answers BUSY, and any
                            // other code ends the loop. There is no retry limit, so this runs on
                            // its own thread to keep the form responsive.
                            while ((ret = MediaService.GetThumbnailImage(ref cameraUID, ref thumbnailTime, ref thumbnailImage)) == RES_CODE.BUSY) { /* wait for complete the thumbnail request */ Thread.Sleep(100); }

                            // cameraUID and thumbnailImage are passed by ref and may be rewritten
                            // by the service. The image is shown only if it is non-empty and came
                            // back for the camera that was selected.
                            if (ret == RES_CODE.NONE && thumbnailImage.Length > 0 && ssmUnit.UnitId == cameraUID)
                            {
                                // PictureBox may only be changed on the UI thread, so the update
                                // is queued there with BeginInvoke rather than set from the worker
                                // thread.
                                this.BeginInvoke(new Action(() => 
                                {
                                    MemoryStream ms = new MemoryStream();
                                    ms.Write(thumbnailImage, 0, thumbnailImage.Length);
                                    Image thumbnail = Image.FromStream(ms);
                                    // An Image from FromStream needs its stream to stay open.
                                    // Copying it into a new Bitmap lets both the decoded image and
                                    // the stream be disposed right after.
                                    this.PictureBoxForThumbnail.Image = new Bitmap(thumbnail);
                                    thumbnail.Dispose();
                                    ms.Dispose();
                                }));
                            }
                        };
                        // Each camera selection starts a separate thread. Their results may arrive
                        // in any order, and the last one to arrive stays in the picture box.
                        Thread thumbnailThread = new Thread(ThumbnailStart);
                        thumbnailThread.Start();
                    }
                }
            }
        }
    }
}
