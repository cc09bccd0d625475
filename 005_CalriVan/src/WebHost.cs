/*
 * Hosts a web page in a form: the first argument is a URL, and an optional user name and password
 * are sent as an HTTP Basic Authorization header. The constructor reads the Internet Explorer
 * version from the local machine registry. For a value not starting with 6, it docks an embedded
 * WebBrowser that the Load handler navigates. Otherwise it starts the executable registered to
 * open http links and leaves the form empty. When embedded with credentials, a Navigating handler
 * re-attaches the header to later navigations on the same scheme and server. The window's normal
 * size is kept in application settings by the resize handler and saved when the form closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;

namespace CalriVan
{
    public class WebHost : Form
    {
        /// <summary>
        /// Mirrors the Shell ASSOCSTR values that AssocQueryString takes; only Executable is used
        /// here, to ask for the program path registered for a verb.
        /// </summary>
        public enum AssocStr
        {
            None = 0,
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
        }
        /// <summary>
        /// Bit flags for AssocQueryString; Init_ByExeName and Open_ByExeName share the value 2, and
        /// the calls here pass None.
        /// </summary>
        [Flags]
        public enum AssocF
        {
            None = 0,
            Init_NoRemapCLSID = 1,
            Init_ByExeName = 2,
            Open_ByExeName = 2,
            Init_DefaultToStar = 4,
            Init_DefaultToFolder = 8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,
            IgnoreUnknown = 0x400,
        }
        #region Data
        /// <summary>
        /// Set only when exactly three arguments are given; otherwise the user name stays null, and
        /// that switches off the auth header.
        /// </summary>
        private string strUserName;
        private string strPassword;
        private string strURL = "";
        private WebBrowser ieBrowser;
        /// <summary>
        /// True until Load finishes, so the Width, Height and WindowState set in the constructor
        /// don't reach the resize handler's settings write.
        /// </summary>
        private bool isUILoading = true;

        private Process procBrowser;

        private IContainer components;
        #endregion Data

        #region Methods
        // Dll interface to obtain the executable that opens a url
        [DllImport("Shlwapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In][Out] ref uint pcchOut);

        [DllImport("KERNEL32.DLL", EntryPoint = "SetProcessWorkingSetSize", SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        internal static extern bool SetProcessWorkingSetSize(IntPtr pProcess,
            int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

        [DllImport("KERNEL32.DLL", EntryPoint = "GetCurrentProcess", SetLastError = true,
       CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// Marks that the navigation about to reach browserNavigating already carries the header.
        /// It starts true because Load's first Navigate includes the header, so that first
        /// Navigating event only clears it.
        /// </summary>
        private bool AuthHeaderAdded = true;

        /// <summary>
        /// args[0] is required; with exactly three entries the second and third become the user
        /// name and password, and any other count leaves them null.
        /// </summary>
        public WebHost(string[] args)
        {
            strURL = args[0];
            if (args.Length == 3)
            {
                strUserName = args[1];
                strPassword = args[2];
            }

            InitializeComponent();

            // Restore the saved form size
            try
            {
                // A stored zero width or height means no size was saved yet, so the window opens
                // maximized instead; a settings failure is swallowed and the designer size stays.
                if (Properties.Settings.Default.Width != 0 &&
                    Properties.Settings.Default.Height != 0)
                {
                    Width = Properties.Settings.Default.Width;
                    Height = Properties.Settings.Default.Height;
                }
                else
                {
                    WindowState = FormWindowState.Maximized;
                }
            }
            catch{}
            string strIEVersion = ReadRegistry(@"SOFTWARE\Microsoft\Internet Explorer");
            // A missing Version value counts as old, so both null and any value beginning with the
            // character 6 take the external browser path; any other value embeds the control.
            bool bIsIEOlderVersion = true;           
            if(strIEVersion != null)
                bIsIEOlderVersion = strIEVersion.StartsWith("6");
            if (strIEVersion != null && !bIsIEOlderVersion)
            {
                ieBrowser = new WebBrowser();
                ieBrowser.Dock = DockStyle.Fill;
                Controls.Add(ieBrowser);
            }
            else
            {
                // No embedded control exists on this path, so Load skips navigation and the form
                // stays empty.
                LaunchOtherWebBrowser(strURL);
            }
        }

        /// <summary>
        /// Asks the shell for the executable registered for the http open verb and starts it with
        /// the URL as its argument line. If that path is empty or Start returns false, the URL
        /// itself goes to Process.Start, which opens it through the shell. Any exception from the
        /// lookup or that fallback is shown in a message box.
        /// </summary>
        private void LaunchOtherWebBrowser(string url)
        {
            try
            {
                UInt32 capacity = 0;
                // The first call passes a null buffer, so capacity receives the required length
                // in characters including the terminator; the second call fills a buffer of that
                // size.
                AssocQueryString(AssocF.None, AssocStr.Executable, "http", "open", null, ref capacity);
                StringBuilder rBuilder = new StringBuilder((int)capacity);
                AssocQueryString(AssocF.None, AssocStr.Executable, "http", "open", rBuilder, ref capacity);
                string executablePath = rBuilder.ToString();
                if (!String.IsNullOrEmpty(executablePath))
                {
                    bool returnStatus = false;
                    try
                    {
                        procBrowser = new Process();
                        procBrowser.StartInfo = new ProcessStartInfo();
                        procBrowser.StartInfo.Arguments = url;
                        procBrowser.StartInfo.FileName = executablePath;
                        procBrowser.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        procBrowser.StartInfo.CreateNoWindow = true;
                        // With UseShellExecute false, FileName must be the executable path itself
                        // and the URL travels only as the command-line arguments.
                        procBrowser.StartInfo.UseShellExecute = false;
                        returnStatus = procBrowser.Start();
                        // ProcessName is read from the started process; if it has already exited
                        // this throws, which the catch logs. Start has already returned true, so
                        // the URL is not opened a second time.
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: Launching browser \"{1}\".", DateTime.Now.ToString("HH:mm:ss.fff"), procBrowser.ProcessName));
                    }
                    catch(Exception e)
                    {
                        Trace.WriteLine("Exception: excetionInLaunchingDefaultBorwser: Launching using Process.Start(url)" + e.Message + e.StackTrace + e);
                    }
                    // returnStatus stays false if Start threw, so a failure before launch also
                    // falls back to opening the URL through the shell.
                    if (!returnStatus)
                    {
                        Process.Start(url);
                    }
                }
                else
                {

                    // just in case it doesn't find IE... 
                    // shouldn't happen since it should be default browswer... 
                    Process.Start(url);
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: Unable to locate default browser.", DateTime.Now.ToString("HH:mm:ss.fff")));
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
        }


        /// <summary>
        /// Returns the string Version value of an HKLM subkey, or null. A missing key is retried
        /// once under the Wow6432Node Internet Explorer key, whatever name was asked for; when that
        /// key is missing too, the case-insensitive name check stops the recursion. A Version value
        /// that is not a string throws on the cast and is reported as null.
        /// </summary>
        public string ReadRegistry(string KeyName)
        {
            // Open a subKey as read-only
            RegistryKey subKey = Registry.LocalMachine.OpenSubKey(KeyName);
            if (subKey == null)
            {
                const string wowKeyName = @"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer";
                if (string.Equals(KeyName, wowKeyName, StringComparison.OrdinalIgnoreCase))
                    return null;
                return ReadRegistry(wowKeyName);
            }
            else
            {
                try
                {
                    // If the RegistrySubKey doesn't exist -> (null)
                    return (string)subKey.GetValue("Version");
                }
                catch (Exception)
                {
                    Trace.WriteLine("Some error while reading registry value" + KeyName + "Version");
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds one header line for WebBrowser.Navigate: user "a" and password "b" give "a:b",
        /// which is UTF-8 encoded and Base64 encoded to "YTpi", so the result is "Authorization:
        /// Basic YTpi" plus a line break. A null user name returns null, which Load reads as no
        /// credentials.
        /// </summary>
        private string getAuthHeader()
        {
            if (strUserName == null) return null;
            string authInfo = strUserName + ":" + strPassword;
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));

            return "Authorization: Basic " + authInfo + Environment.NewLine;
        }

        private void WebHost_Load(Object sender, EventArgs e)
        {
            try
            {
                if (ieBrowser != null)
                {
                    ieBrowser.AllowNavigation = true;
                    string authHeader = getAuthHeader();
                    if (authHeader != null)
                    {
                        // The handler is attached before the first Navigate so its Navigating
                        // event is seen with AuthHeaderAdded still true.
                        ieBrowser.Navigating += new WebBrowserNavigatingEventHandler(browserNavigating);
                        ieBrowser.Navigate(strURL, "_top", null, getAuthHeader());
                    }
                    else
                    {
                        ieBrowser.Navigate(strURL);
                    }
                }
                // Set after navigation starts, and also when no control was embedded, so resize
                // events from here on are recorded.
                isUILoading = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Trace for a click to a page on the start server: AuthHeaderAdded is false, so the
        /// navigation is cancelled, the flag is set, and the same URL is requested again with the
        /// header. That second request raises Navigating with the flag true, which only clears it
        /// and lets it through. Navigations to other servers pass unchanged and without the header.
        /// </summary>
        private void browserNavigating(Object sender, WebBrowserNavigatingEventArgs e)
        {
            string url = e.Url.AbsoluteUri;
            if (AuthHeaderAdded == true)
            {
                AuthHeaderAdded = false;
            }
            else if (isStartServer(e.Url))
            {
                e.Cancel = true;
                AuthHeaderAdded = true;
                ieBrowser.Navigate(url, "_top", null, getAuthHeader());
            }
        }

        private bool isStartServer(Uri target)
        {
            Uri start;
            if (target == null || !target.IsAbsoluteUri || !Uri.TryCreate(strURL, UriKind.Absolute, out start))
                return false;
            return Uri.Compare(target, start, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
        
        private void ieBrowser_Navigating(Object sender,
          WebBrowserNavigatingEventArgs e)
        {
            try
            {
                SetProcessWorkingSetSize(GetCurrentProcess(), -1, -1);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private bool isApplicationInstalled(string initPath, string application)
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(initPath);
                string[] subKeyNames = rk.GetSubKeyNames();
                rk.Close();

                foreach (string s in subKeyNames)
                {
                    string subKeyPath = initPath + "\\" + s;
                    RegistryKey rkInner = Registry.LocalMachine.OpenSubKey(subKeyPath);
                    string[] strNames = rkInner.GetValueNames();

                    foreach (var item in strNames)
                    {
                        if (item == "DisplayName" && rkInner.GetValue("DisplayName") != null)
                        {
                            if (rkInner.GetValue("DisplayName").ToString().ToUpper().Trim().Contains(application))
                                return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return false;
        }

        private void WebHost_Resize(object sender, EventArgs e)
        {
            try
            {
                // Zero sizes are skipped so a stored size never turns into the maximized default
                // on the next start; only a normal window's size is kept, since a minimized or
                // maximized size would come back as a tiny or screen-sized normal window.
                if (!isUILoading &&
                    WindowState == FormWindowState.Normal &&
                    Width != 0 &&
                    Height != 0)
                {
                    Properties.Settings.Default.Width = Width;
                    Properties.Settings.Default.Height = Height;
                }
            }
            catch{}
        }

        /// <summary>
        /// Only here do the sizes recorded by the resize handler reach disk; a failed save is
        /// ignored and the window closes anyway.
        /// </summary>
        private void WebHost_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                Properties.Settings.Default.Save();
            }
            catch {}
        }

        /// <summary>
        /// Disposes the designer's component container, when there is one, before the base form's
        /// own disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalriVan.WebHost));
            this.SuspendLayout();
            // 
            // WebHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WebHost";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Galdevia";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WebHost_FormClosing);
            this.Load += new System.EventHandler(this.WebHost_Load);
            this.Resize += new System.EventHandler(this.WebHost_Resize);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion Methods
    }
}
