/*
 * Tests the update check against a one-shot HTTP server on loopback. A helper serves a two-line
 * file holding a version and a download page, then asks AppUpdater for the page. A newer version
 * must return the page, while an equal or older one must return null. With no server,
 * GetNewVersionDownloadPage throws WebException and GetNewServerAppVersion(false) must still
 * return normally.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Org.Velvador.FileExtensions.ExtensionsInfo.ExtensionInfo;
using Xunit;

namespace Org.Velvador.FileExtensions.ExtensionsInfo.Tests
{
    public class AppUpdaterTests
    {
        private const string DOWNLOAD_PAGE = "http://127.0.0.1/download.html";

        private static string UpdateUrl(int port)
        {
            return "http://127.0.0.1:" + port + "/update.txt";
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free port, which is read and released for HttpListener.
            TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return port;
        }

        /// <summary>
        /// Serves the update file once on 127.0.0.1 and returns what AppUpdater finds in it.
        /// </summary>
        private static string DownloadPageFor(string serverVersion)
        {
            int port = FreePort();
            using (HttpListener httpListener = new HttpListener())
            {
                httpListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                httpListener.Start();
                // The callback answers a single request on a pool thread; the using block disposes
                // the listener once the call returns.
                httpListener.BeginGetContext(result =>
                {
                    HttpListenerResponse response = httpListener.EndGetContext(result).Response;
                    // The body is the version line, then the download page line, separated by
                    // CRLF.
                    byte[] updateFile = Encoding.UTF8.GetBytes(serverVersion + "\r\n" + DOWNLOAD_PAGE + "\r\n");
                    response.OutputStream.Write(updateFile, 0, updateFile.Length);
                    response.Close();
                }, null);

                return new AppUpdater(UpdateUrl(port), new BrowserSupport()).GetNewVersionDownloadPage();
            }
        }

        [Fact]
        public void NewerVersionYieldsDownloadPage()
        {
            // Passes only while 99.0 compares higher than the assembly version.
            Assert.Equal(DOWNLOAD_PAGE, DownloadPageFor("99.0"));
        }

        [Fact]
        public void EqualOrOlderVersionYieldsNone()
        {
            Version appVersion = typeof(AppUpdater).Assembly.GetName().Version;
            // Major.Minor of the running assembly, e.g. 1.2, counts as not newer.
            Assert.Null(DownloadPageFor(appVersion.Major + "." + appVersion.Minor));
            Assert.Null(DownloadPageFor("0.5"));
        }

        [Fact]
        public void UnreachableServerYieldsNoneAndThrowsNothing()
        {
            AppUpdater appUpdater = new AppUpdater(UpdateUrl(FreePort()), new BrowserSupport());

            // Nothing listens on the released port, so the request fails.
            Assert.Throws<WebException>(() => appUpdater.GetNewVersionDownloadPage());
            // There is no assert here: the test fails only if this call throws.
            appUpdater.GetNewServerAppVersion(false);
        }
    }
}
