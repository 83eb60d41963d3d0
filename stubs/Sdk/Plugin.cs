// Stand-in for SSM's plug-in SDK: the base class of SSM's plug-ins and what describes them.
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Stw.Ssm.Common.Types.Events;
using Stw.Ssm.Common.Types.Media;
using Stw.Ssm.Common.Types.Units;

namespace Stw.Ssm.Sdk.Extension
{
    [InheritedExport(typeof(Plugin))]
    public abstract class Plugin : UserControl
    {
        public event EventHandler<PluginCancelEventArgs> BeforePluginStart;
        public event EventHandler<PluginEventArgs> PluginStarted;
        public event EventHandler<PluginCancelEventArgs> BeforePluginStop;
        public event EventHandler<PluginEventArgs> PluginStopped;

        public abstract PluginDescriptor Descriptor { get; }

        protected abstract void StartPlugin();
        protected abstract void StopPlugin();
        protected abstract void OnEventReceived(SsmEvent ssmEvent);
        public abstract void SetData(string id, string password, string ip, string port, string customizingText);
        protected abstract void OnMediaReceived(SsmMedia ssmMedia);
        protected abstract void OnSsmUnitSelected(SsmUnit ssmUnit);

        // The host's calls: Start and Stop answer false where a Before handler cancelled them.
        public bool Start()
        {
            return this.Run(this.BeforePluginStart, this.StartPlugin, this.PluginStarted);
        }

        public bool Stop()
        {
            return this.Run(this.BeforePluginStop, this.StopPlugin, this.PluginStopped);
        }

        public void SelectUnit(SsmUnit ssmUnit)
        {
            this.OnSsmUnitSelected(ssmUnit);
        }

        private bool Run(EventHandler<PluginCancelEventArgs> before, Action action, EventHandler<PluginEventArgs> after)
        {
            PluginCancelEventArgs e = new PluginCancelEventArgs();
            before?.Invoke(this, e);
            if (!e.Cancel)
            {
                action();
                after?.Invoke(this, new PluginEventArgs());
            }
            return !e.Cancel;
        }
    }

    public class PluginEventArgs : EventArgs
    {
    }

    public class PluginCancelEventArgs : CancelEventArgs
    {
    }

    public class PluginDescriptor
    {
        public PluginDescriptor(string name, Version version, PluginVendor vendor, string description)
        {
            this.Name = name;
            this.Version = version;
            this.Vendor = vendor;
            this.Description = description;
        }

        public string Name { get; }
        public Version Version { get; }
        public PluginVendor Vendor { get; }
        public string Description { get; }
    }

    public class PluginVendor
    {
        public string Name { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public string Contact { get; set; }
        public string Url { get; set; }
    }
}
