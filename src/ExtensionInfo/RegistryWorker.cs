/*
 * Reads and writes the Windows registry for the program. SetRegistry first points the Explorer
 * association value under HKLM at a search URL built from the templates here, with the locale from
 * GetApplicationLocale put in place of %l. It then adds context menu entries under HKCR for files
 * and for folder and library backgrounds. BrowserSupport reuses the non-XP template and
 * GetApplicationLocale to build the same kind of URL. The get and set visibility methods read and
 * change HideFileExt and Hidden in the current user's Explorer Advanced key. The HKLM keys have
 * registry reflection turned off through RegDisableReflectionKey, reached by reading RegistryKey's
 * non-public hkey handle.
 */
using System;
using Microsoft.Win32;
using System.Text;
using System.Windows.Forms;
using Org.Velvador.FileExtensions.ExtensionsInfo.Resources;

namespace Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo
{
    /// <summary>
    /// OS Registry manipulation
    /// </summary>
    class RegistryWorker : IRegistryWorker
    {       
        /// <summary>
        /// Key - Explorer associations
        /// </summary>        
        private const string EXPLORER_ASSOCIATION_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Associations";
        /// <summary>
        /// Value for explorer association key
        /// </summary>
        public const string EXPLORER_ASSOCIATION_VALUE_NONXP = @"http://www.file-extensions.org/search/?directsearch2=true&searchtype=2&app=fe0&searchstring=%s&lang=%l";


        /// <summary>
        /// Directory file extensions and hidden files key - set context menu visibility for files and directories.
        /// </summary>
        private const string EXPLORER_DIRECTORY_HIDDENFILE_EXT = @"Directory\Background\shell\Show/Hide Known File Extensions";
        /// <summary>
        /// Sub key of EXPLORER_DIRECTORY_HIDDENFILE_EXT.
        /// </summary>        
        private const string EXPLORER_DIRECTORY_HIDDENFILE_EXT_COMMAND = @"Directory\Background\shell\Show/Hide Known File Extensions\command";
        
        /// <summary>
        /// Library file extensions  and hidden files key - set context menu visibility for files and directories.
        /// </summary>
        private const string EXPLORER_LIBRARY_HIDDENFILE_EXT = @"LibraryFolder\Background\shell\Show/Hide Known File Extensions";
        /// <summary>
        /// Sub key of EXPLORER_LIBRARY_HIDDENFILE_EXT.
        /// </summary>        
        private const string EXPLORER_LIBRARY_HIDDENFILE_EXT_COMMAND = @"LibraryFolder\Background\shell\Show/Hide Known File Extensions\command";


        /// <summary>
        /// Directory  hidden files key - set context menu visibility for files and directories.
        /// </summary>
        private const string EXPLORER_DIRECTORY_HIDDENFILE = @"Directory\Background\shell\Show/Hide Hidden Files";
        /// <summary>
        /// Sub key of EXPLORER_DIRECTORY_HIDDENFILE.
        /// </summary>        
        private const string EXPLORER_DIRECTORY_HIDDENFILE_COMMAND = @"Directory\Background\shell\Show/Hide Hidden Files\command";

        /// <summary>
        /// Library  hidden files key - set context menu visibility for files and directories.
        /// </summary>
        private const string EXPLORER_LIBRARY_HIDDENFILE = @"LibraryFolder\Background\shell\Show/Hide Hidden Files";
        /// <summary>
        /// Sub key of EXPLORER_LIBRARY_HIDDENFILE.
        /// </summary>        
        private const string EXPLORER_LIBRARY_HIDDENFILE_COMMAND = @"LibraryFolder\Background\shell\Show/Hide Hidden Files\command";


        /// <summary>
        /// Value for explorer association key for WINDOWS XP - OS_WIN_XP
        /// </summary>
        /// <remarks>
        /// Addition parameter %04x
        /// </remarks>
        private const string EXPLORER_ASSOCIATION_VALUE_XP = @"http://www.file-extensions.org/search/?LangID=%04x&directsearch2=true&searchstring=%s&searchtype=2&app=fe0&lang=%l";
         


        /// <summary>
        /// Context Menu Item - Key
        /// </summary>
        private const string FILEEXTENSION_CONTEXT_MENU_ITEM_KEY = @"*\shell\FileExtension\";
        /// <summary>
        /// Context Menu Item - Command Key
        /// </summary>
        private const string FILEEXTENSION_CONTEXT_MENU_COMMAND_KEY = @"*\shell\FileExtension\command";


        /// <summary>
        /// OS - Windows association - Explorer.Advanced settings key
        /// </summary>
        private const string FILEEXTENSION_VISIBILITY_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";

        /// <summary>
        /// Application locale key
        /// </summary>
        private const string APP_LOCALE_KEY = @"Software\File-Extensions.org Search\Components";

        /// <summary>
        /// Helper batch script - show hide known files extensions
        /// </summary>
        private const string TOGGLE_EXT_SCRIPT_FILE_NAME = "Toggle_Show_Hide_Known_Files_Extensions.vbs";

        /// <summary>
        /// Helper batch script - show hide hidden files
        /// </summary>
        private const string TOGGLE_HIDDEN_SCRIPT_FILE_NAME = "Toggle_Show_Hide_Hidden_Files.vbs";


        /// <summary>
        /// SetExplorerAssociationRegistry
        /// </summary>
        private static void SetExplorerAssociationRegistry()
        {
            // Only SecurityException and UnauthorizedAccessException are caught by this outer
            // block; any other failure leaves the method, and SetRegistry then never reaches
            // SetItemContextMenu.
            try
            {
                // Opened writable under HKLM, so without admin rights this throws and the catch
                // blocks below log it; a missing key gives null, which skips the whole update.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(EXPLORER_ASSOCIATION_KEY, true);
                
                try
                {
                    // Reads the RegistryKey's non-public hkey field by reflection to get the
                    // native handle that RegDisableReflectionKey needs. A null key, or a
                    // RegistryKey without that field, makes this throw; the inner catch logs it
                    // and the association update still goes on.
                    System.Reflection.FieldInfo fieldInfo = typeof(RegistryKey).GetField("hkey", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    System.Runtime.InteropServices.SafeHandle hKey = (System.Runtime.InteropServices.SafeHandle)fieldInfo.GetValue(registryKey);
                    hKey.DangerousGetHandle();

                    // Asks Windows to stop reflecting this key between the 32-bit and 64-bit
                    // registry views.
                    RegDisableReflectionKey(hKey.DangerousGetHandle());
                }
                catch (Exception err)
                {
                    Console.Out.WriteLine("Problem with disabling reflection " + err.Message);
                }            



                if (registryKey != null)
                {
                    // The current value is read first so each write below happens only when the
                    // text differs; a missing value reads as null and so is always written.
                    string oldValue = (string)registryKey.GetValue("Application");

                    OSType os = OSSupport.GetOSType();                    

                    // Windows XP (version 5.1 or 5.2) gets the XP template in both the Application
                    // and intl values; Vista, Windows 7 and UNKNOWN systems take the else branch,
                    // which writes only Application.
                    if (OSType.WINXP.Equals(os))
                    {
                        // Only %l is replaced; the %04x and %s tokens stay in the stored value.
                        // Example: locale en ends the value with &app=fe0&lang=en. A null locale
                        // makes Replace remove %l, leaving lang= empty.
                        string wowRegistryValue = EXPLORER_ASSOCIATION_VALUE_XP.Replace("%l", GetApplicationLocale());
                        if (!wowRegistryValue.Equals(oldValue))
                        {
                            // Application
                            registryKey.SetValue("Application", wowRegistryValue);                            
                        }

                        string oldIntlValue = (string)registryKey.GetValue("intl");

                        // intl is compared against the same string as Application, so after this
                        // both values hold the same text.
                        if (!wowRegistryValue.Equals(oldIntlValue))
                        {
                            // intl
                            registryKey.SetValue("intl", wowRegistryValue);
                        }
                    }
                    else
                    {
                        // Same %l substitution as the XP branch, but with the template
                        // BrowserSupport also uses, which has no %04x token.
                        string registryValue = EXPLORER_ASSOCIATION_VALUE_NONXP.Replace("%l", GetApplicationLocale());

                        if (!registryValue.Equals(oldValue))
                        {
                            registryKey.SetValue("Application", registryValue);
                        }
                    }

                    registryKey.Close();
                }
            }
            catch (System.Security.SecurityException err)
            {
                Console.Out.WriteLine("Cannot write to registry - user has not admin rules.");
            }
            catch (System.UnauthorizedAccessException err)
            {
                Console.Out.WriteLine("Cannot write to registry - user has not admin rules.");
            }
        }
        


        /// <summary>
        /// Set context menu item for file explorer
        /// </summary>
        private static void SetItemContextMenu()
        {
            // Each menu entry is a pair: a verb key whose default value is the menu text, then its
            // command subkey whose default value is the command line. CreateSubKey opens the key
            // or creates it, and each default value is set only while it is still unset, so a
            // value already there is kept even if the text built here changes.
            try
            {                
                // "*\shell\FileExtension"
                RegistryKey fileExtRegistryKey = Registry.ClassesRoot.CreateSubKey(FILEEXTENSION_CONTEXT_MENU_ITEM_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree);

                // Under the * class the entry appears for every file type.
                if (fileExtRegistryKey != null && fileExtRegistryKey.GetValue("") == null)
                {
                    fileExtRegistryKey.SetValue("", Resource.ExplorerShellItemText);
                }
                fileExtRegistryKey?.Close();

                // "*\shell\FileExtension\command"               
                RegistryKey fileExtCommandRegistryKey = Registry.ClassesRoot.CreateSubKey(FILEEXTENSION_CONTEXT_MENU_COMMAND_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (fileExtCommandRegistryKey != null && fileExtCommandRegistryKey.GetValue("") == null)
                {
                    StringBuilder commandRegStr = new StringBuilder();
                    // The command is the base directory plus the domain's friendly name, which is
                    // usually the exe file name, quoted, followed by the quoted path of the clicked file.
                    commandRegStr.AppendFormat(@"""{0}{1}"" ""%1""", AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);

                    fileExtCommandRegistryKey.SetValue("", commandRegStr.ToString());
                }
                fileExtCommandRegistryKey?.Close();



                // Directory - File extensions                
                RegistryKey fileExtDirHiddenFileRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_DIRECTORY_HIDDENFILE_EXT, RegistryKeyPermissionCheck.ReadWriteSubTree);

                // Directory\Background and LibraryFolder\Background entries show when
                // right-clicking empty space in a folder or library view, not on a file.
                if (fileExtDirHiddenFileRegistryKey != null && fileExtDirHiddenFileRegistryKey.GetValue("") == null)
                {
                    fileExtDirHiddenFileRegistryKey.SetValue("", Resource.ShowFileExtCommand);
                }
                fileExtDirHiddenFileRegistryKey?.Close();

                // Directory - File extensions - cmd script               
                RegistryKey fileExtDirHiddenFileCommandRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_DIRECTORY_HIDDENFILE_EXT_COMMAND, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (fileExtDirHiddenFileCommandRegistryKey != null && fileExtDirHiddenFileCommandRegistryKey.GetValue("") == null)
                {
                    StringBuilder commandRegStr = new StringBuilder();
                    // The script path is quoted, after an empty window title, so that start keeps a
                    // base directory that contains spaces whole.
                    commandRegStr.AppendFormat(@"cmd.exe /c start """" ""{0}{1}""", AppDomain.CurrentDomain.BaseDirectory, TOGGLE_EXT_SCRIPT_FILE_NAME);

                    fileExtDirHiddenFileCommandRegistryKey.SetValue("", commandRegStr.ToString());
                }
                fileExtDirHiddenFileCommandRegistryKey?.Close();



                // Library - File extensions                
                RegistryKey fileExtLibraryHiddenFileRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_LIBRARY_HIDDENFILE_EXT, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (fileExtLibraryHiddenFileRegistryKey != null && fileExtLibraryHiddenFileRegistryKey.GetValue("") == null)
                {
                    fileExtLibraryHiddenFileRegistryKey.SetValue("", Resource.ShowFileExtCommand);
                }
                fileExtLibraryHiddenFileRegistryKey?.Close();

                // Library - File extensions - cmd script               
                RegistryKey fileExtLibraryHiddenFileCommandRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_LIBRARY_HIDDENFILE_EXT_COMMAND, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (fileExtLibraryHiddenFileCommandRegistryKey != null && fileExtLibraryHiddenFileCommandRegistryKey.GetValue("") == null)
                {
                    StringBuilder commandRegStr = new StringBuilder();
                    // The library entry runs the same extensions toggle script as the folder
                    // entry.
                    commandRegStr.AppendFormat(@"cmd.exe /c start """" ""{0}{1}""", AppDomain.CurrentDomain.BaseDirectory, TOGGLE_EXT_SCRIPT_FILE_NAME);

                    fileExtLibraryHiddenFileCommandRegistryKey.SetValue("", commandRegStr.ToString());
                }
                fileExtLibraryHiddenFileCommandRegistryKey?.Close();


                // Directory - Show hidden file                
                RegistryKey commandHiddenFileDirRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_DIRECTORY_HIDDENFILE, RegistryKeyPermissionCheck.ReadWriteSubTree);

                // The hidden-files pairs mirror the extension pairs above but use their own menu
                // text and the hidden-files script.
                if (commandHiddenFileDirRegistryKey != null && commandHiddenFileDirRegistryKey.GetValue("") == null)
                {
                    commandHiddenFileDirRegistryKey.SetValue("", Resource.ShowHiddenFileExtCommand);
                }
                commandHiddenFileDirRegistryKey?.Close();

                // Directory - Show hidden file - cmd script               
                RegistryKey commandHiddenFileDirCommandRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_DIRECTORY_HIDDENFILE_COMMAND, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (commandHiddenFileDirCommandRegistryKey != null && commandHiddenFileDirCommandRegistryKey.GetValue("") == null)
                {
                    StringBuilder commandRegStr = new StringBuilder();
                    commandRegStr.AppendFormat(@"cmd.exe /c start """" ""{0}{1}""", AppDomain.CurrentDomain.BaseDirectory, TOGGLE_HIDDEN_SCRIPT_FILE_NAME);

                    commandHiddenFileDirCommandRegistryKey.SetValue("", commandRegStr.ToString());
                }
                commandHiddenFileDirCommandRegistryKey?.Close();



                // Library - Show hidden file                
                RegistryKey commandHiddenFileLibraryRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_LIBRARY_HIDDENFILE, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (commandHiddenFileLibraryRegistryKey != null && commandHiddenFileLibraryRegistryKey.GetValue("") == null)
                {
                    commandHiddenFileLibraryRegistryKey.SetValue("", Resource.ShowHiddenFileExtCommand);
                }
                commandHiddenFileLibraryRegistryKey?.Close();

                // Library - Show hidden file - cmd script               
                RegistryKey commandHiddenFileLibraryCommandRegistryKey = Registry.ClassesRoot.CreateSubKey(EXPLORER_LIBRARY_HIDDENFILE_COMMAND, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (commandHiddenFileLibraryCommandRegistryKey != null && commandHiddenFileLibraryCommandRegistryKey.GetValue("") == null)
                {
                    StringBuilder commandRegStr = new StringBuilder();
                    commandRegStr.AppendFormat(@"cmd.exe /c start """" ""{0}{1}""", AppDomain.CurrentDomain.BaseDirectory, TOGGLE_HIDDEN_SCRIPT_FILE_NAME);
                    commandHiddenFileLibraryCommandRegistryKey.SetValue("", commandRegStr.ToString());
                }
                commandHiddenFileLibraryCommandRegistryKey?.Close();
            }
            catch(Exception err)
            {
                // Every failure lands here with the same message, whatever its cause; keys written
                // before the failing step stay written and the later ones are skipped.
                Console.Out.WriteLine("Cannot write to registry - user has not admin rules.");
            }
        }

        /// <summary>
        /// Set registry
        /// </summary>
        public void SetRegistry()
        {
            // Repeated calls write only values that are missing or, for the association, different
            // from the built URL, so running this at each start leaves settled values alone.
            SetExplorerAssociationRegistry();
            SetItemContextMenu();
        }

        /// <summary>
        /// Current locale for used in web query
        /// </summary>
        /// <returns>Locale from registry</returns>        
        public static string GetApplicationLocale()
        {
            // Stays null when the key or its Locale value is absent, or when reading fails;
            // callers pass it to Replace, which then drops the %l token.
            string locale = null;
            try
            {
                // Opened read-only, so unlike SetExplorerAssociationRegistry this needs no write
                // access to HKLM.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(APP_LOCALE_KEY);

                // Same reflection step as in SetExplorerAssociationRegistry, applied to the locale
                // key; with a missing key it throws, is logged, and the null check below returns
                // null.
                try
                {
                    System.Reflection.FieldInfo fieldInfo = typeof(RegistryKey).GetField("hkey", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    System.Runtime.InteropServices.SafeHandle hKey = (System.Runtime.InteropServices.SafeHandle)fieldInfo.GetValue(registryKey);
                    hKey.DangerousGetHandle();

                    RegDisableReflectionKey(hKey.DangerousGetHandle());
                }
                catch (Exception err)
                {
                    Console.Out.WriteLine("Problem with disabling reflection " + err.Message);
                }    


                if (registryKey != null)
                {
                    // A Locale value of a type other than string makes this cast throw; the outer
                    // catch shows the message box and null is returned.
                    locale = (string)registryKey.GetValue("Locale");
                    registryKey.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return locale;
        }

        public int GetFileExtensionVisibility()
        {           
            // 0 is returned when the key or value is missing or unreadable; HideFileExt 0 means
            // extensions are shown and 1 that they are hidden, as SetFileExtensionVisibility
            // writes them.
            int visibility = 0;

            try
            {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(FILEEXTENSION_VISIBILITY_KEY);


                if (registryKey != null)
                {
                    // A missing HideFileExt makes GetValue return null, and unboxing null to int
                    // throws; the empty catch then keeps the 0 default. A DWORD value comes back
                    // boxed as int.
                    visibility = (int)registryKey.GetValue("HideFileExt");
                    registryKey.Close();
                }
            }
            catch (Exception ex)
            {
            }
            

            return visibility;
        }

        public int GetHiddenFileVisibility()
        {
            // 2	Don't show hidden files & folders.
            // 1	Show hidden files & folders.

            int visibility = 2;

            // Same pattern as GetFileExtensionVisibility, but the default when nothing can be read
            // is 2, hidden files not shown.
            try
            {         
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(FILEEXTENSION_VISIBILITY_KEY);
                if (registryKey != null)
                {
                    // A missing Hidden value throws on the int cast, so the default of 2 is
                    // returned.
                    visibility = (int)registryKey.GetValue("Hidden");
                    registryKey.Close();
                }
            }
            catch(Exception ex)
            {               
            }

            return visibility;
        }

        public void SetFileExtensionVisibility(bool visibility)
        {
            // Each file name extension has its own subkey underneath HKEY_CLASSES_ROOT. 
            // If the subkey is present, Windows will check for the HideFileExt value. 
            // If the value exists and is set to 1, the file will always have its extension hidden, regardless of the setting of this value.            
            try
            {
                // Opened writable under HKCU, so the current user's own rights suffice; a missing
                // key means nothing is written and no error is shown.
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(FILEEXTENSION_VISIBILITY_KEY, true);

                if (registryKey != null)
                {
                    // true means show extensions, stored as HideFileExt 0; false stores 1. An int
                    // is written as a DWORD value.
                    int hideFileExt = visibility ? 0 : 1;
                    registryKey.SetValue("HideFileExt", hideFileExt);
                    registryKey.Close();
                }
            }
            catch (System.UnauthorizedAccessException err)
            {
                // Only this exception type is handled here; any other exception reaches the
                // caller.
                Console.Out.WriteLine("Cannot write to registry - user has not admin rules.");
            }
        }


        public void SetHiddenFilesVisibility(bool visibility)
        {
            // 2	Don't show hidden files & folders.
            // 1	Show hidden files & folders.

            try
            {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(FILEEXTENSION_VISIBILITY_KEY, true);

                if (registryKey != null)
                {
                    // true stores 1 (show hidden files) and false stores 2 (don't show), the codes
                    // GetHiddenFileVisibility reads back.
                    int show = visibility ? 1 : 2;
                    registryKey.SetValue("Hidden", show);
                    registryKey.Close();
                }
            }
            catch (System.UnauthorizedAccessException err)
            {
                Console.Out.WriteLine("Cannot write to registry - user has not admin rules.");
            }
        }

        /// <summary>
        /// P/Invoke into advapi32; hBase is the native key handle and the int result is a Win32
        /// error code, 0 on success.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", SetLastError = true)]
        static extern private int RegDisableReflectionKey(IntPtr hBase);
    }
}
