using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Org.Velvador.FileExtensions.ExtensionsInfo.Resources;
using Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo;

namespace Org.Velvador.FileExtensions.ExtensionsInfo
{
    interface IAppUpdater
    {
        /// <summary>
        /// When showMessageBox is true, the result is also reported to the user through a dialog.
        /// </summary>
        void GetNewServerAppVersion(bool showMessageBox);
    }

    /// <summary>
    /// Update check - the update file holds the newest version on its first line and the download
    /// page's URL on its second.
    /// </summary>
    class AppUpdater : IAppUpdater
    {
        /// <summary>
        /// URL of the update file
        /// </summary>
        private readonly string updateUrl;

        /// <summary>
        /// Opens the download page
        /// </summary>
        private readonly BrowserSupport browserSupport;

        /// <summary>
        /// Creates the update check.
        /// </summary>
        /// <param name="updateUrl">URL of the update file - App.config's UpdateUrl</param>
        /// <param name="browserSupport">Opens the download page</param>
        public AppUpdater(string updateUrl, BrowserSupport browserSupport)
        {
            this.updateUrl = updateUrl;
            this.browserSupport = browserSupport;
        }

        /// <summary>
        /// Offers the download page of a newer version. Errors are shown, never thrown.
        /// </summary>
        public void GetNewServerAppVersion(bool showMessageBox)
        {
            try
            {
                string downloadPage = GetNewVersionDownloadPage();
                if (downloadPage != null)
                {
                    if (MessageBox.Show(Resource.DownloadBox_Text, Resource.DownloadBox_Caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        browserSupport.OpenDownloadPage(downloadPage);
                    }
                }
                else if (showMessageBox)
                {
                    MessageBox.Show(Resource.NoUppdateMessage_Text, Resource.NoUppdateMessage_Title);
                }
            }
            catch (Exception e)
            {
                if (showMessageBox)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Downloads the update file and compares its version with the program's Major.Minor.
        /// </summary>
        /// <returns>Download page when the server's version is newer, else null</returns>
        internal string GetNewVersionDownloadPage()
        {
            string serverVersion;
            string downloadPage;
            using (WebClient webClient = new WebClient())
            using (StringReader updateFile = new StringReader(webClient.DownloadString(updateUrl)))
            {
                serverVersion = updateFile.ReadLine();
                downloadPage = updateFile.ReadLine();
            }

            Version appVersion = typeof(AppUpdater).Assembly.GetName().Version;
            if (Utils.ConvertToDouble(serverVersion) > Utils.ConvertToDouble(appVersion.Major + "." + appVersion.Minor))
            {
                return downloadPage;
            }

            return null;
        }
    }
}
