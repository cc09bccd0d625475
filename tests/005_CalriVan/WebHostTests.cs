/*
 * Tests create the WebHost form and check four things: its window size from saved settings, the
 * launch of the external browser program with the URL, the saving of its size on close, and the
 * Basic credentials header. The constructor writes a shell script that records its arguments and
 * points the BROWSER variable at it. Each test gets its own temporary folder, because xUnit builds
 * a new instance for each test, and Dispose removes that folder. Settings.Default is shared by all
 * tests, so each test that depends on size sets Width and Height before it creates a host.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalriVan;
using CalriVan.Properties;
using Xunit;

namespace Clients.Tests.CalriVan
{
    /// <summary>
    /// CAWebBrowserHost as it starts: window size, the hand-over of the URL to the browser program
    /// (BROWSER, answered through the Shlwapi stand-in) and the credentials header. Needs an X display (xvfb-run).
    /// </summary>
    public class WebHostTests : IDisposable
    {
        private const string Url = "http://localhost:8080/inyama/inyama.html?userName=a";
        /// <summary>
        /// A new GUID per instance gives each test its own folder and record file.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "webhost-" + Guid.NewGuid().ToString("N"));
        private readonly string record;

        public WebHostTests()
        {
            Directory.CreateDirectory(this.dir);
            this.record = Path.Combine(this.dir, "args.txt");
            string browser = Path.Combine(this.dir, "browser.sh");
            // The script writes each argument on its own line to a .tmp file and then renames it.
            // The record therefore appears only once complete, so the polling test never reads
            // half a file, and mv runs only if the write succeeded.
            File.WriteAllText(browser, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"" + this.record + ".tmp\" && mv \"" + this.record + ".tmp\" \"" + this.record + "\"\n");
            // The script must be executable before any host starts it; WaitForExit makes sure
            // chmod has finished.
            System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
            // This sets the variable for the whole process, where the host looks up the browser
            // program.
            Environment.SetEnvironmentVariable("BROWSER", browser);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(this.dir, true);
            }
            catch (IOException)
            {
                // a browser program started by the test may still be writing its record
            }
        }

        [Fact]
        public void OpensWithSavedSizeOrMaximizedWhenNoneSaved()
        {
            // A saved size of 0 × 0 counts as no saved size, and the host is expected to open
            // maximized.
            Settings.Default.Width = 0;
            Settings.Default.Height = 0;
            using (var host = new WebHost(new[] { Url }))
            {
                Assert.Equal(FormWindowState.Maximized, host.WindowState);
            }

            Settings.Default.Width = 640;
            Settings.Default.Height = 480;
            using (var host = new WebHost(new[] { Url }))
            {
                Assert.Equal(FormWindowState.Normal, host.WindowState);
                Assert.Equal(new Size(640, 480), host.Size);
            }
        }

        [Fact]
        public void StartsTheBrowserProgramWithTheUrl()
        {
            using (new WebHost(new[] { Url }))
            {
                // The browser program runs as its own process, so the test polls up to 100 × 50 ms
                // = 5 s for the record to appear.
                for (int i = 0; i < 100 && !File.Exists(this.record); i++)
                {
                    Thread.Sleep(50);
                }
                // A single argument is expected: the URL followed by the newline that printf adds.
                Assert.Equal(Url + "\n", File.ReadAllText(this.record));
            }
        }

        [Fact]
        public void SavesTheSizeOnClose()
        {
            Settings.Default.Width = 0;
            Settings.Default.Height = 0;
            // Saving the zeros first means that the Reload below can only bring back 500 × 400 if
            // closing the form saved them.
            Settings.Default.Save();
            var host = new WebHost(new[] { Url });
            host.Show();
            // With no saved size the form opens maximized, so it is set to Normal before the new
            // Size is applied.
            host.WindowState = FormWindowState.Normal;
            host.Size = new Size(500, 400);
            host.Close();

            Settings.Default.Reload();
            Assert.Equal(500, Settings.Default.Width);
            Assert.Equal(400, Settings.Default.Height);
        }

        [Fact]
        public void BuildsBasicHeaderOnlyFromTheThreeArgumentForm()
        {
            // getAuthHeader is private, so it is reached by reflection.
            MethodInfo getAuthHeader = typeof(WebHost).GetMethod("getAuthHeader", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var withCredentials = new WebHost(new[] { Url, "a", "b" }))
            using (var urlOnly = new WebHost(new[] { Url }))
            {
                // With the URL, user and password arguments the header is expected to use the
                // Basic scheme and end with Environment.NewLine; with only the URL it must be
                // null.
                Assert.Equal("Authorization: Basic YTpi" + Environment.NewLine, getAuthHeader.Invoke(withCredentials, null));
                Assert.Null(getAuthHeader.Invoke(urlOnly, null));
            }
        }
    }
}
