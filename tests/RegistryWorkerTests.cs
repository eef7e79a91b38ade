/*
 * Tests RegistryWorker against real registry keys. SetRegistry must write the file context-menu
 * entry with its command, the background menus of Directory and LibraryFolder, and the search
 * association carrying the locale. The two toggle tests first delete a value and check what it
 * reads as. They then write both states and read each one back twice: through a freshly opened key
 * and through the worker.
 */
using System;
using Microsoft.Win32;
using Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo;
using Xunit;

namespace Org.Velvador.FileExtensions.ExtensionsInfo.Tests
{
    public class RegistryWorkerTests
    {
        private const string ADVANCED_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
        private const string ASSOCIATIONS_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Associations";

        private static string DefaultValue(string classesRootKey)
        {
            // Reads the unnamed default value; a missing key makes OpenSubKey return null, so the
            // call throws and the test fails.
            return (string)Registry.ClassesRoot.OpenSubKey(classesRootKey).GetValue("");
        }

        /// <summary>
        /// Reads a value through a key opened now: Mono drops the handles of a key that the program closes.
        /// </summary>
        private static object AdvancedValue(string name)
        {
            return Registry.CurrentUser.OpenSubKey(ADVANCED_KEY).GetValue(name);
        }

        [Fact]
        public void SetRegistryWritesMenusAndAssociation()
        {
            Shell.SetLocale("fr");
            // The Associations key is created before SetRegistry, and its Application value is
            // read afterward.
            Registry.LocalMachine.CreateSubKey(ASSOCIATIONS_KEY);

            new RegistryWorker().SetRegistry();

            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Mono keeps a key's values apart from those of the same key named with a trailing backslash
            // until they are saved, so the item is read under the name it is written with.
            Assert.Equal("Search File Extensions on file-extensions.org", DefaultValue(@"*\shell\FileExtension\"));
            // The quoted executable path is followed by a quoted %1, which Explorer fills with the
            // clicked file; Program.Main then receives that file as args[0].
            Assert.Equal("\"" + baseDirectory + AppDomain.CurrentDomain.FriendlyName + "\" \"%1\"", DefaultValue(@"*\shell\FileExtension\command"));
            // Both folder kinds must carry the same two background items.
            foreach (string folder in new[] { "Directory", "LibraryFolder" })
            {
                string shell = folder + @"\Background\shell\";
                Assert.Equal("Show known file extensions", DefaultValue(shell + "Show/Hide Known File Extensions"));
                // The empty quotes after start are the window title, so the quoted script path is
                // not taken as the title.
                Assert.Equal("cmd.exe /c start \"\" \"" + baseDirectory + "Toggle_Show_Hide_Known_Files_Extensions.vbs\"", DefaultValue(shell + @"Show/Hide Known File Extensions\command"));
                Assert.Equal("Show hidden files", DefaultValue(shell + "Show/Hide Hidden Files"));
                Assert.Equal("cmd.exe /c start \"\" \"" + baseDirectory + "Toggle_Show_Hide_Hidden_Files.vbs\"", DefaultValue(shell + @"Show/Hide Hidden Files\command"));
            }
            // %s marks where the extension goes, and lang=fr comes from the locale set at the
            // start of the test.
            Assert.Equal("http://www.file-extensions.org/search/?directsearch2=true&searchtype=2&app=fe0&searchstring=%s&lang=fr", Registry.LocalMachine.OpenSubKey(ASSOCIATIONS_KEY).GetValue("Application"));
        }

        [Fact]
        public void FileExtensionToggleWritesHideFileExtAndReadsItBack()
        {
            // Passing false to DeleteValue means an absent value raises no error; the missing
            // value must then read as 0, shown.
            Registry.CurrentUser.CreateSubKey(ADVANCED_KEY).DeleteValue("HideFileExt", false);
            RegistryWorker registryWorker = new RegistryWorker();
            Assert.Equal(0, registryWorker.GetFileExtensionVisibility());

            registryWorker.SetFileExtensionVisibility(false);
            // false hides extensions: HideFileExt becomes 1.
            Assert.Equal(1, AdvancedValue("HideFileExt"));
            Assert.Equal(1, registryWorker.GetFileExtensionVisibility());

            registryWorker.SetFileExtensionVisibility(true);
            Assert.Equal(0, AdvancedValue("HideFileExt"));
            Assert.Equal(0, registryWorker.GetFileExtensionVisibility());
        }

        [Fact]
        public void HiddenFilesToggleWritesHiddenAndReadsItBack()
        {
            // Without a Hidden value, the worker must report 2.
            Registry.CurrentUser.CreateSubKey(ADVANCED_KEY).DeleteValue("Hidden", false);
            RegistryWorker registryWorker = new RegistryWorker();
            Assert.Equal(2, registryWorker.GetHiddenFileVisibility());

            // true shows hidden files: Hidden becomes 1, and false sets it back to 2.
            registryWorker.SetHiddenFilesVisibility(true);
            Assert.Equal(1, AdvancedValue("Hidden"));
            Assert.Equal(1, registryWorker.GetHiddenFileVisibility());

            registryWorker.SetHiddenFilesVisibility(false);
            Assert.Equal(2, AdvancedValue("Hidden"));
            Assert.Equal(2, registryWorker.GetHiddenFileVisibility());
        }
    }
}
