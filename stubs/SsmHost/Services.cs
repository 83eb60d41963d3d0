// Stand-in for SSM: its data service and its media service, for the recorders behind it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Stw.Ssm.Common.Types;
using Stw.Ssm.Common.Types.Units;
using Stw.Ssm.Sdk.Extension.Services;

namespace Stw.Ssm.Host
{
    public class HostDataService : ExtensionDataService
    {
        public readonly List<SsmCamera> Cameras = new List<SsmCamera>();
        private readonly List<SsmDevice> Devices = new List<SsmDevice>();

        // One device a line: its name, its time zone id and its cameras' names, separated by commas.
        public HostDataService(string devicesPath)
        {
            foreach (string line in File.ReadAllLines(devicesPath))
            {
                string[] fields = line.Split(',');
                if (fields.Length < 2)
                {
                    continue;
                }
                SsmDevice device = new SsmDevice { UnitId = Guid.NewGuid(), Name = fields[0].Trim(), TZInfo = TimeZoneInfo.FindSystemTimeZoneById(fields[1].Trim()) };
                this.Devices.Add(device);
                for (int i = 2; i < fields.Length; i++)
                {
                    this.Cameras.Add(new SsmCamera { UnitId = Guid.NewGuid(), ParentId = device.UnitId, Name = fields[i].Trim() });
                }
            }
        }

        public override CultureInfo GetCurrentLanguage()
        {
            return CultureInfo.CurrentUICulture;
        }

        public override List<SsmDevice> GetDevices()
        {
            return this.Devices;
        }
    }

    public class HostMediaService : ExtensionMediaService
    {
        private readonly HostDataService DataService;
        private Task<byte[]> Frame;

        public HostMediaService(HostDataService dataService)
        {
            this.DataService = dataService;
        }

        // The camera and UTC time of the last request that was taken.
        public Guid CameraId { get; private set; }
        public DateTime Time { get; private set; }

        public override RES_CODE RequestThumbnail(Guid cameraId, DateTime utcTime)
        {
            SsmCamera camera = this.DataService.Cameras.Find(_camera => _camera.UnitId == cameraId);
            if (camera == null || utcTime > DateTime.UtcNow)
            {
                return RES_CODE.FAIL;
            }
            lock (this)
            {
                this.CameraId = cameraId;
                this.Time = utcTime;
                this.Frame = Task.Run(() => Draw(camera.Name, utcTime));
            }
            return RES_CODE.NONE;
        }

        public override RES_CODE GetThumbnailImage(ref Guid cameraId, ref DateTime time, ref byte[] image)
        {
            lock (this)
            {
                if (!this.Frame.IsCompleted)
                {
                    return RES_CODE.BUSY;
                }
                cameraId = this.CameraId;
                time = this.Time;
                image = this.Frame.Result;
                return RES_CODE.NONE;
            }
        }

        // What the recorder would have seen: a frame with the camera's name and the UTC time on it.
        private static byte[] Draw(string cameraName, DateTime utcTime)
        {
            using (Bitmap bitmap = new Bitmap(320, 240))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 16))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.DarkSlateGray);
                graphics.DrawString(string.Format("{0}\n{1:yyyy-MM-dd HH:mm:ss} UTC", cameraName, utcTime), font, Brushes.White, 10, 10);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
