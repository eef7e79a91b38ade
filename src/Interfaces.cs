namespace Org.Velvador.FileExtensions.ExtensionsInfo
{
    /// <summary>
    /// Interface for BrowserSupport methods.
    /// </summary>
    interface IBrowserSupport
    {
        /// <summary>
        /// An input equal to the placeholder text is searched as an empty string.
        /// </summary>
        void OpenBrowserExtension(string fileExtension);
        void OpenFileExtensionWeb();
    }

    /// <summary>
    /// Interface for RegistryWorker methods.
    /// </summary>
    interface IRegistryWorker
    {
        void SetRegistry();

        /// <summary>
        /// This returns the raw HideFileExt DWORD, where 0 means shown and 1 means hidden.
        /// </summary>
        int GetFileExtensionVisibility();

        void SetFileExtensionVisibility(bool visibility);

        void SetHiddenFilesVisibility(bool visibility);

        /// <summary>
        /// This returns the raw Hidden DWORD, where 1 means shown and 2 means hidden, with 2 as the
        /// default.
        /// </summary>
        int GetHiddenFileVisibility();
    }
}
