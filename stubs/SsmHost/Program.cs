// Stand-in for SSM: opens its window with the plug-in and devices file given.
using System;
using System.IO;
using System.Windows.Forms;

namespace Stw.Ssm.Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string devicesPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt");
            Application.Run(new HostForm(args[0], devicesPath));
        }
    }
}
