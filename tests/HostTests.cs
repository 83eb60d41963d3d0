using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Stw.Ssm.Host;
using Stw.Ssm.Sdk.Extension;
using Xunit;

namespace Stw.Ssm.Sdk.Samples.ThumbnailPlugin.Tests
{
    public class HostTests
    {
        // Shows the host with the plug-in and the shipped devices, closing the plug-in's message boxes as they open.
        private static HostForm Open()
        {
            HostForm host = new HostForm("ThumbnailPlugin.dll", "devices.txt");
            // A Windows Forms timer ticks only while messages are pumped, as they are in Pump.
            Timer closer = new Timer { Interval = 100 };
            // ToList copies the forms first, because closing a form removes it from OpenForms.
            closer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(_form => !(_form is HostForm)).ToList().ForEach(_form => _form.Close());
            closer.Start();
            bool started = false;
            // Subscribed before Show, because the host's Shown handler is what calls Plugin.Start.
            host.Plugin.PluginStarted += (sender, e) => started = true;
            host.Show();
            Pump(() => started);
            Assert.True(started);
            return host;
        }

        private static void Pump(Func<bool> until)
        {
            // Ends without throwing after 5 seconds, so each caller asserts the condition itself.
            for (Stopwatch watch = Stopwatch.StartNew(); !until() && watch.ElapsedMilliseconds < 5000; )
            {
                Application.DoEvents();
            }
        }

        [Fact]
        public void HostComposesStartsAndStopsPlugin()
        {
            HostForm host = Open();
            // Version 1.0 prints as two parts because System.Version shows only the components it
            // was built with.
            Assert.Equal("ThumbnailPlugin 1.0 - Example Vendor Co. - Thumbnail Sample Plugin For SSM Plugin SDK", host.Text);
            bool stopped = false;
            host.Plugin.PluginStopped += (sender, e) => stopped = true;
            EventHandler<PluginCancelEventArgs> cancel = (sender, e) => e.Cancel = true;
            host.Plugin.BeforePluginStop += cancel;
            // The cancelled Run skips StopPlugin and PluginStopped and returns false, so the
            // FormClosing handler keeps the form open.
            host.Close();
            Assert.False(stopped || host.IsDisposed);
            host.Plugin.BeforePluginStop -= cancel;
            host.Close();
            Assert.True(stopped && host.IsDisposed);
        }

        [Fact]
        public void SelectedCameraShowsThumbnailAtDeviceTimeInUtc()
        {
            HostForm host = Open();
            PictureBox picture = host.Plugin.Controls.OfType<PictureBox>().Single();
            // Expected below as 00:00 UTC, which needs the first device's time zone to be nine
            // hours ahead of UTC on that date.
            host.Plugin.Controls.OfType<DateTimePicker>().Single().Value = new DateTime(2020, 1, 2, 9, 0, 0);
            host.UnitTree.SelectedNode = host.UnitTree.Nodes[0].Nodes[0];
            Pump(() => picture.Image != null);
            Assert.NotNull(picture.Image);
            Assert.Equal(host.DataService.Cameras[0].UnitId, host.MediaService.CameraId);
            Assert.Equal(new DateTime(2020, 1, 2, 0, 0, 0), host.MediaService.Time);
            host.Close();
        }

        [Theory]
        [InlineData(true, -1)]
        [InlineData(false, 2)]
        public void DeviceNodeOrFutureTimeShowsNothing(bool deviceNode, int daysFromNow)
        {
            HostForm host = Open();
            // Two days ahead stays later than UtcNow under any UTC offset, so RequestThumbnail
            // would fail; one day back passes that check, leaving the node kind as the cause.
            host.Plugin.Controls.OfType<DateTimePicker>().Single().Value = DateTime.Now.AddDays(daysFromNow);
            TreeNode device = host.UnitTree.Nodes[0];
            host.UnitTree.SelectedNode = deviceNode ? device : device.Nodes[0];
            Assert.Equal(Guid.Empty, host.MediaService.CameraId);
            Assert.Null(host.Plugin.Controls.OfType<PictureBox>().Single().Image);
            host.Close();
        }
    }
}
