using System;
using System.Configuration;
using System.Windows.Forms;
using Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo;

namespace Org.Velvador.FileExtensions.ExtensionsInfo
{
    /// <summary>
    /// Application start.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Sets the Explorer registry entries, then searches the extension of the file given by the
        /// Explorer context-menu command, or runs the main window when no file is given.
        /// </summary>
        /// <param name="args">Path of the file clicked in Explorer, or none</param>
        [STAThread]
        public static void Main(string[] args)
        {
            RegistryWorker registryWorker = new RegistryWorker();
            registryWorker.SetRegistry();

            BrowserSupport browserSupport = new BrowserSupport();
            if (args.Length > 0)
            {
                browserSupport.OpenBrowserExtension(Utils.GetFileExtension(args[0]));
                return;
            }

            AppUpdater appUpdater = new AppUpdater(ConfigurationManager.AppSettings["UpdateUrl"], browserSupport);

            Application.EnableVisualStyles();
            Application.Run(new MainForm(browserSupport, registryWorker, appUpdater));
        }
    }
}
