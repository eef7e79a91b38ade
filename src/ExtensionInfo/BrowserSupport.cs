using System;
using System.Diagnostics;
using System.Windows.Forms;
using Org.Velvador.FileExtensions.ExtensionsInfo.Resources;


namespace Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo
{
    /// <summary>
    /// Web resource suppport - http://www.file-extensions.org
    /// </summary>
    public class BrowserSupport : IBrowserSupport
    {
        /// <summary>
        /// URI for url WEB - http://www.file-extensions.org
        /// </summary>
        private const string EXTENSION_INFO_WEB_URL = "http://www.file-extensions.org";

        /// <summary>
        /// Open default browser to url http://www.file-extensions.org with extension info for selected extension.
        /// </summary>
        /// <param name="fileExtension">Extension name</param>
        public void OpenBrowserExtension(string fileExtension)
        {
            // The placeholder shown in an empty input box is treated as no input, so the search
            // runs with an empty search string rather than the placeholder text.
            if(Resource.InputEnterText.Equals(fileExtension))
            {
                fileExtension = string.Empty;
            }

            // The %s token is replaced with the URL-encoded extension, so characters such as & or #
            // in the input stay in the search string.
            string webExtension = RegistryWorker.EXPLORER_ASSOCIATION_VALUE_NONXP.Replace("%s", Uri.EscapeDataString(fileExtension));

            // Insert locale info
            string url = webExtension.Replace("%l", RegistryWorker.GetApplicationLocale());

            // If no locale value is stored, GetApplicationLocale returns null and Replace removes
            // every %l, leaving lang= empty in the URL.
            OpenWebUrl(url);
        }

        public void OpenFileExtensionWeb()
        {
            OpenWebUrl(EXTENSION_INFO_WEB_URL);
        }

        public void OpenDownloadPage(string downloadPage)
        {        
            OpenWebUrl(downloadPage);
        }
        /// <summary>
        /// Every URL opens through the shell's default handler, and failures are shown to the user
        /// or swallowed rather than thrown to callers.
        /// </summary>
        private void OpenWebUrl(string url)
        {
            try
            {                
                // Process.Start with a URL relies on shell execution, which is the default on .NET
                // Framework.
                Process.Start(url);
            }
            catch(System.ComponentModel.Win32Exception e)
            {
                // ERROR_CODE: -2147467259
                if (e.ErrorCode == -2147467259)
                {
                    // Only this HRESULT (0x80004005, E_FAIL) is reported; any other Win32Exception
                    // from the launch is swallowed without a message.
                    MessageBox.Show(e.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
