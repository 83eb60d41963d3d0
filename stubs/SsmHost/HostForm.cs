// Stand-in for SSM: its window, which loads, shows, starts and stops the plug-in.
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Stw.Ssm.Common.Types.Units;
using Stw.Ssm.Sdk.Extension;
using Stw.Ssm.Sdk.Extension.Services;

namespace Stw.Ssm.Host
{
    public class HostForm : Form
    {
        public readonly Plugin Plugin;
        public readonly HostDataService DataService;
        public readonly HostMediaService MediaService;
        public readonly TreeView UnitTree = new TreeView();

        public HostForm(string pluginPath, string devicesPath)
        {
            this.DataService = new HostDataService(devicesPath);
            this.MediaService = new HostMediaService(this.DataService);
            CompositionContainer container = new CompositionContainer(new AssemblyCatalog(Assembly.LoadFrom(pluginPath)));
            container.ComposeExportedValue<ExtensionDataService>(this.DataService);
            container.ComposeExportedValue<ExtensionMediaService>(this.MediaService);
            this.Plugin = container.GetExportedValue<Plugin>();

            PluginDescriptor desc = this.Plugin.Descriptor;
            this.Text = string.Format("{0} {1} - {2} - {3}", desc.Name, desc.Version, desc.Vendor.Name, desc.Description);
            this.Size = new Size(800, 600);

            foreach (SsmDevice device in this.DataService.GetDevices())
            {
                TreeNode deviceNode = this.UnitTree.Nodes.Add(device.Name);
                deviceNode.Tag = device;
                foreach (SsmCamera camera in this.DataService.Cameras.FindAll(_camera => _camera.ParentId == device.UnitId))
                {
                    deviceNode.Nodes.Add(camera.Name).Tag = camera;
                }
            }
            this.UnitTree.ExpandAll();
            this.UnitTree.Dock = DockStyle.Left;
            this.UnitTree.AfterSelect += (sender, e) => this.Plugin.SelectUnit((SsmUnit)e.Node.Tag);
            this.Plugin.Dock = DockStyle.Fill;
            this.Controls.Add(this.Plugin);
            this.Controls.Add(this.UnitTree);

            this.Shown += (sender, e) => this.Plugin.Start();
            this.FormClosing += (sender, e) => e.Cancel = !this.Plugin.Stop();
        }
    }
}
