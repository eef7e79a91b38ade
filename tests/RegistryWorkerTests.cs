using System;
using Microsoft.Win32;
using Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo;
using Xunit;

namespace Org.Velvador.FileExtensions.ExtensionsInfo.Tests
{
    public class RegistryWorkerTests
    {
        private const string ADVANCED_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";

        private static string DefaultValue(string classesRootKey)
        {
            return (string)Registry.ClassesRoot.OpenSubKey(classesRootKey).GetValue("");
        }

        [Fact]
        public void SetRegistryWritesMenusAndAssociation()
        {
            Shell.SetLocale("fr");
            RegistryKey associations = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Associations");

            new RegistryWorker().SetRegistry();

            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Mono keeps a key's values apart from those of the same key named with a trailing backslash
            // until they are saved, so the item is read under the name it is written with.
            Assert.Equal("Search File Extensions on file-extensions.org", DefaultValue(@"*\shell\FileExtension\"));
            Assert.Equal("\"" + baseDirectory + AppDomain.CurrentDomain.FriendlyName + "\" \"%1\"", DefaultValue(@"*\shell\FileExtension\command"));
            foreach (string folder in new[] { "Directory", "LibraryFolder" })
            {
                string shell = folder + @"\Background\shell\";
                Assert.Equal("Show known file extensions", DefaultValue(shell + "Show/Hide Known File Extensions"));
                Assert.Equal("cmd.exe /c start \"\" \"" + baseDirectory + "Toggle_Show_Hide_Known_Files_Extensions.vbs\"", DefaultValue(shell + @"Show/Hide Known File Extensions\command"));
                Assert.Equal("Show hidden files", DefaultValue(shell + "Show/Hide Hidden Files"));
                Assert.Equal("cmd.exe /c start \"\" \"" + baseDirectory + "Toggle_Show_Hide_Hidden_Files.vbs\"", DefaultValue(shell + @"Show/Hide Hidden Files\command"));
            }
            Assert.Equal("http://www.file-extensions.org/search/?directsearch2=true&searchtype=2&app=fe0&searchstring=%s&lang=fr", associations.GetValue("Application"));
        }

        [Fact]
        public void FileExtensionToggleWritesHideFileExtAndReadsItBack()
        {
            RegistryKey advanced = Registry.CurrentUser.CreateSubKey(ADVANCED_KEY);
            advanced.DeleteValue("HideFileExt", false);
            RegistryWorker registryWorker = new RegistryWorker();
            Assert.Equal(0, registryWorker.GetFileExtensionVisibility());

            registryWorker.SetFileExtensionVisibility(false);
            Assert.Equal(1, advanced.GetValue("HideFileExt"));
            Assert.Equal(1, registryWorker.GetFileExtensionVisibility());

            registryWorker.SetFileExtensionVisibility(true);
            Assert.Equal(0, advanced.GetValue("HideFileExt"));
            Assert.Equal(0, registryWorker.GetFileExtensionVisibility());
        }

        [Fact]
        public void HiddenFilesToggleWritesHiddenAndReadsItBack()
        {
            RegistryKey advanced = Registry.CurrentUser.CreateSubKey(ADVANCED_KEY);
            advanced.DeleteValue("Hidden", false);
            RegistryWorker registryWorker = new RegistryWorker();
            Assert.Equal(2, registryWorker.GetHiddenFileVisibility());

            registryWorker.SetHiddenFilesVisibility(true);
            Assert.Equal(1, advanced.GetValue("Hidden"));
            Assert.Equal(1, registryWorker.GetHiddenFileVisibility());

            registryWorker.SetHiddenFilesVisibility(false);
            Assert.Equal(2, advanced.GetValue("Hidden"));
            Assert.Equal(2, registryWorker.GetHiddenFileVisibility());
        }
    }
}
