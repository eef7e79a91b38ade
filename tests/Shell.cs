using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Org.Velvador.FileExtensions.ExtensionsInfo.Tests
{
    /// <summary>
    /// Sees which URL the program hands to the shell. Mono runs the URL as a path relative to the
    /// current directory, so the expected URL is made a script there that records its start; any
    /// other URL is not found and BrowserSupport's error dialog fails the test, as there is no display.
    /// </summary>
    static class Shell
    {
        public const string LOCALE_KEY = @"Software\File-Extensions.org Search\Components";

        /// <summary>
        /// Sets the search locale under HKLM.
        /// </summary>
        public static void SetLocale(string locale)
        {
            Registry.LocalMachine.CreateSubKey(LOCALE_KEY).SetValue("Locale", locale);
        }

        /// <summary>
        /// Runs the action in a fresh current directory and asserts that it opens the URL.
        /// </summary>
        public static void AssertOpens(string url, Action action)
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string script = Path.Combine(directory, url.Replace("//", "/"));
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            File.WriteAllText(script, "#!/bin/sh\ntouch \"$0.opened\"\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();

            string oldDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = directory;
            try
            {
                action();
                for (int i = 0; i < 100 && !File.Exists(script + ".opened"); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.True(File.Exists(script + ".opened"), "not opened: " + url);
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
                Directory.Delete(directory, true);
            }
        }
    }
}
