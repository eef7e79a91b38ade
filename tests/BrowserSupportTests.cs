/*
 * Checks which URL reaches the shell through Shell.AssertOpens. A search appends the extension and
 * the locale as lang, and the prompt text becomes an empty search string. Starting Main with a
 * file path searches that file's extension.
 */
using Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo;
using Org.Velvador.FileExtensions.ExtensionsInfo.Resources;
using Xunit;

namespace Org.Velvador.FileExtensions.ExtensionsInfo.Tests
{
    public class BrowserSupportTests
    {
        private const string SEARCH_URL = "http://www.file-extensions.org/search/?directsearch2=true&searchtype=2&app=fe0&searchstring=";

        [Fact]
        public void SearchOpensExtensionWithLocaleAndPlaceholderAsEmpty()
        {
            // The locale written here appears as lang=de in the expected URL.
            Shell.SetLocale("de");
            BrowserSupport browserSupport = new BrowserSupport();

            Shell.AssertOpens(SEARCH_URL + "txt&lang=de", () => browserSupport.OpenBrowserExtension("txt"));
            Shell.AssertOpens(SEARCH_URL + "&lang=de", () => browserSupport.OpenBrowserExtension(Resource.InputEnterText));
        }

        [Fact]
        public void ContextMenuStartSearchesFileExtension()
        {
            Shell.SetLocale("en");

            // A path with spaces yields the extension without its dot, pdf, and Main returns
            // before any window is made.
            Shell.AssertOpens(SEARCH_URL + "pdf&lang=en", () => Program.Main(new[] { "/home/user/My Files/report.pdf" }));
        }

        [Fact]
        public void LinkOpensHomePage()
        {
            Shell.AssertOpens("http://www.file-extensions.org", () => new BrowserSupport().OpenFileExtensionWeb());
        }
    }
}
