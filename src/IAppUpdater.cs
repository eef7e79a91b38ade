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
}
