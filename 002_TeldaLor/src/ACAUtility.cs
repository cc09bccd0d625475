using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using DrasaVex;
using TeldaLor.Session; 
using TeldaLor.Properties; 
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using DesktopIntegration.Adapter;
using Exception = System.Exception;

namespace TeldaLor
{
    /// <summary>
    /// Class with common utility functions
    /// </summary>
    public static class ACAUtility
    {

               
        /// <summary>
        /// GetCursorPos function:Retrieves the cursor's position, in screen coordinates.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(ref POINT point);

        /// <summary>
        ///  POINT structure to capture mouse position from Unmanaged code to Managed code
        /// </summary>
        public struct POINT
        {
            public int x;
            public int y;
        }

        #region TTS

        private static ITTS galdeviaTTS;
        /// <summary>
        /// Gets Galdevia Audio API instance
        /// </summary>
        public static ITTS GaldeviaTTS
        {
            get
            {
                try
                {
                    // If the constructor throws, the error is logged and null is returned. The
                    // next access tries to create the instance again.
                    if (galdeviaTTS == null)
                    {
                        galdeviaTTS = new TTS();
                    }                
                }                
                catch (Exception ex)
                {
                    MainWindow.Instance.TeldaLorLogger.LogError("GaldeviaTTS", ex.Message);
                }
                return galdeviaTTS;
            }
        }

        /// <summary>
        /// Speaks message at High priority
        /// </summary>
        /// <param name="mesg">Message to speak</param>
        public static void PromptHigh(object mesg)
        {
            try
            {
                MessageTTS msg = (MessageTTS)mesg;
                // The Id selects the setting "Vocalize" + Id, which must exist and be a bool. A
                // missing setting throws SettingsPropertyNotFoundException and nothing is spoken.
                // The parameter is object so the method can be queued as a WaitCallback, but it
                // must be a MessageTTS or the cast throws.
                if ((bool)Properties.Settings.Default["Vocalize" + msg.Id] && GaldeviaTTS != null)
                {
                    GaldeviaTTS.PromptHigh(msg.Message);
                }
            }
            catch (System.Configuration.SettingsPropertyNotFoundException ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PromptHigh", ex.Message);
            }
            catch (Exception ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PromptHigh", ex.Message);
            }
        }

        /// <summary>Speaks message at Medium priority.</summary>
        /// <param name="mesg">Message to speak</param>
        public static void PromptMed(object mesg)
        {
            try
            {
                MessageTTS msg = (MessageTTS)mesg;
                // Same setting rule as PromptHigh.
                if ((bool)Properties.Settings.Default["Vocalize" + msg.Id] && GaldeviaTTS != null)
                {
                    GaldeviaTTS.PromptMedium(msg.Message);
                }
            }
            catch (System.Configuration.SettingsPropertyNotFoundException ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PromptMed", ex.Message);
            }
            catch (Exception ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PromptMed", ex.Message);
            }
        }

        /// <summary>Speaks message at Low priority.</summary>
        /// <param name="mesg">Message to speak</param>
        public static void PromptLow(object mesg)
        {
            try
            {
                MessageTTS msg = (MessageTTS)mesg;
                // Same setting rule as PromptHigh.
                if ((bool)Properties.Settings.Default["Vocalize" + msg.Id] && GaldeviaTTS != null)
                {
                    GaldeviaTTS.PromptLow(msg.Message);
                }
            }
            catch (System.Configuration.SettingsPropertyNotFoundException ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PromptLow", ex.Message);
            }
            catch (Exception ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PromptLow", ex.Message);
            }
        }

        /// <summary>
        /// Converts Numbers to corresponding strings, currently used for anouncing
        /// digits while speaking.
        /// Ex: Cut through digits.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string GetTranslatedNumber(string number)
        {
            string translated = number;
            // Only the single digits "0" to "9" are translated. Anything else, including "12", is
            // returned unchanged.
            switch (number)
            {
                case "0":
                    // The indexer returns null for a key missing from the dictionary, and the
                    // ToString call then throws.
                    translated = ResourceStrings["String_Zero"].ToString();
                    break;
                case "1":
                    translated = ResourceStrings["String_One"].ToString();
                    break;
                case "2":
                    translated = ResourceStrings["String_Two"].ToString();
                    break;
                case "3":
                    translated = ResourceStrings["String_Three"].ToString();
                    break;
                case "4":
                    translated = ResourceStrings["String_Four"].ToString();
                    break;
                case "5":
                    translated = ResourceStrings["String_Five"].ToString();
                    break;
                case "6":
                    translated = ResourceStrings["String_Six"].ToString();
                    break;
                case "7":
                    translated = ResourceStrings["String_Seven"].ToString();
                    break;
                case "8":
                    translated = ResourceStrings["String_Eight"].ToString();
                    break;
                case "9":
                    translated = ResourceStrings["String_Nine"].ToString();
                    break;
            }
            return translated;
        }

        #endregion TTS

        #region Localization

        private static ResourceDictionary resourceStrings;

        /// <summary>
        /// Get string Values from Resource dictionary.
        /// </summary>
        public static ResourceDictionary ResourceStrings
        {
            get
            {
                if (resourceStrings == null)
                {
                    resourceStrings = new ResourceDictionary();
                    // The dictionary is loaded once on first use and then cached for later calls.
                    resourceStrings.Source = new Uri("TeldaLor;component/ResourceDictionaryStrings.xaml", UriKind.RelativeOrAbsolute);
                }
                return resourceStrings;
            }
        }

        #endregion Localization

        #region Cut-Through

        /// <summary>
        /// Helper class to handle Windows Lifetime Management routines 
        /// Use an extension method/helper class to handle Windows Lifetime Management routines, 
        /// including Close, Show, Hide, and Dispose (ShowInTaskbar is managed in the type!). 
        /// Because Close/Dispose are separated, we get a replacement for the "IsDisposed" property as well.
        /// </summary>
        public class WindowHelper
        {
            static public bool IsDisposed(Window window)
            {
                // The handle is zero both before the window is first shown and after it is closed.
                return new WindowInteropHelper(window).Handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets the current mouse position in screen coordinates.
        /// </summary>
        /// <returns></returns>
        public static Point GetCurrentMousePosition()
        {
            POINT p = new POINT();

            // The return value is ignored, so on failure the point stays at (0,0).
            GetCursorPos(ref p);
            return new Point(p.x, p.y);
        }

        #region Call Client

        /// <summary>
        /// Helper for Cut through support. Which window is to be used for cut through.
        /// </summary>
        /// <param name="hWnd">Window Handle</param>
        public static void SendCtrlC(IntPtr hWnd)
        {
            const uint KEYEVENTF_KEYUP = 0x0002;
            byte VK_CTRL = 0x11;
            byte VK_KEY_C = 0x43;

            /// Set focus on the incoming call window.
            bool ret = NativeMethods.SetForegroundWindow(hWnd);
          
            if(!ret)
                 Trace.WriteLine("Could not set focus");

            // The key order is Ctrl down, C down, C up, Ctrl up, so the target sees Ctrl+C. The
            // keys go to whichever window has focus, even if SetForegroundWindow failed above.
            NativeMethods.keybd_event(VK_CTRL, 0, 0, 0);  // Press the "Ctrl" key
            NativeMethods.keybd_event(VK_KEY_C, 0, 0, 0);  // Press the "C" key
            NativeMethods.keybd_event(VK_KEY_C, 0, KEYEVENTF_KEYUP, 0);  // Release the "C" key
            NativeMethods.keybd_event(VK_CTRL, 0, KEYEVENTF_KEYUP, 0);  // Release the "Ctrl" key
            try
            {
                NativeMethods.CloseHandle(hWnd);
            }
            catch { }
            Trace.WriteLine("Exiting SendCtrlC...");
        }

        #endregion Call Client

        #endregion Cut-Through


        #region Outlook

        /// <summary>
        /// Get the outlook contact with corresponding number
        /// </summary>
        /// <param name="number">Corresponding number</param>
        /// <returns></returns>
        public static ContactItem GetContactByNumber(string number)
        {
            try
            {
                Items olContactItems = null;
                var app = new Microsoft.Office.Interop.Outlook.Application();
                MAPIFolder defaultFolder = app.Session.GetDefaultFolder(OlDefaultFolders
                  .olFolderContacts);

                var folderList = GetFolderList(defaultFolder);

                foreach (var olFolderContact in folderList.OfType<MAPIFolder>())
                {
                    // Only the contacts folder and those of its subfolders that hold the same item
                    // type are searched.
                    if (olFolderContact != null && olFolderContact.DefaultItemType == defaultFolder.DefaultItemType)
                    {
                        olContactItems = olFolderContact.Items;
                        foreach (ContactItem item in olContactItems.OfType<ContactItem>())
                        {
                            // The number must already be in stripped form, because each field goes
                            // through FormatNumber before comparing. Fields are checked in the
                            // order primary, home, mobile, business. The first contact that
                            // matches, in folder-walk order, wins.
                            if (FormatNumber(item.PrimaryTelephoneNumber) == number)
                            {
                                return item;
                            }
                            else if (FormatNumber(item.HomeTelephoneNumber) == number)
                            {
                                return item;
                            }
                            else if (FormatNumber(item.MobileTelephoneNumber) == number)
                            {
                                return item;
                            }
                            else if (FormatNumber(item.BusinessTelephoneNumber) == number)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Any COM or Outlook failure reads as "no contact found".
                return null;
            }
            return null;
        }

        /// <summary>
        /// remove unwanted characters from the phone numbers given
        /// </summary>
        /// <param name="number">Number to be formatted</param>
        /// <returns></returns>
        private static string FormatNumber(string number)
        {
            try
            {
                //// Replaces pattern occurences with empty string
                if (number != null)
                {
                    // Removes - ( ) + and spaces 
                    number = Regex.Replace(number, "[- ()+]", String.Empty);
                }
                else
                {
                    // A null field becomes empty, so an empty search number matches the first
                    // contact that lacks one of the four numbers.
                    number = String.Empty;
                }
                return number;
            }
            // In case of exceptions return received input and don't fail (leading to a missing pop into the opened contact)
            catch
            {
                return number;
            }
            
        }

        /// <summary>
        /// Gets the given folder together with all of its subfolders
        /// </summary>
        /// <param name="folder">Root folder</param>
        /// <returns></returns>
        public static List<MAPIFolder> GetFolderList(MAPIFolder folder)
        {
            var returnList = new List<MAPIFolder>();

            if (folder == null) return returnList;

            // This is a depth-first walk with the root first and each folder before its own
            // subfolders.
            returnList.Add(folder);

            // ToList takes the subfolders before recursing into them.
            foreach (var subFolder in folder.Folders.OfType<MAPIFolder>().ToList())
            {
                foreach (var subSubFolder in GetFolderList(subFolder))
                {
                    returnList.Add(subSubFolder);
                }
            }
            return returnList;
        }


        /// <summary>
        /// Open the selected Outlook contact
        /// </summary>
        /// <param name="number">number to search in the Outlook</param>
        public static void PopOutlookContact(string number)
        {
            try
            {
                ContactItem contact = GetContactByNumber(number);
                //// Check if the contact is saved in the Outlook 
                if (contact != null)
                {
                    contact.Display();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        #endregion Outlook

        /// <summary>
        /// Pop the 1XP web browser
        /// </summary>
        /// <param name="url">URL address</param>
        public static void PopWebBrowser(string url)
        {
            try
            {
                string oneXPIEversion = null;
                try
                {
                     oneXPIEversion = ReadRegistry("SOFTWARE\\Microsoft\\Internet Explorer");
                }
                catch
                {
                }

                // When an Internet Explorer version is found, any running host is closed and a new
                // one is started with the quoted URL. Otherwise the URL goes to the default shell
                // handler, and failures there are ignored.
                if (oneXPIEversion != null)
                {
                    FindAndCloseBrowserHost();

                    try
                    {
                        ////Check if browserhostapp exists
                        if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\CAWebBrowserHost.exe"))
                        {
                            Process _process = new Process();
                            _process.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\CAWebBrowserHost.exe";
                            _process.StartInfo.Arguments = string.Format("\"{0}\"", url);
                            _process.Start();

                            // Speaking runs on the thread pool so it does not block the caller.
                            // The "ScreenExit" id means the setting "VocalizeScreenExit" must
                            // exist, otherwise the error is only logged.
                            ThreadPool.QueueUserWorkItem(PromptLow, new MessageTTS(ResourceStrings["String_Onex_Portal_For_IPOffice"].ToString() + ResourceStrings["String_Opened"].ToString(), "ScreenExit"));
                        }
                        else
                        {
                            MessageBox.Show("CAWebBrowserHost.exe does not exist.");
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }
                else
                {
                    try
                    {
                        Process.Start(url);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Close the CAWebBrowser if its is already opened
        /// </summary>
        public static void FindAndCloseBrowserHost()
        {
            try
            {
                foreach (Process _process in Process.GetProcesses())
                {
                    // StartsWith matches every process whose name begins with this prefix, not
                    // only the exact name.
                    if (_process.ProcessName.StartsWith("CAWebBrowserHost"))
                    {
                        try
                        {
                            _process.CloseMainWindow();
                        }
                        catch
                        {
                            try
                            {
                                // Kill is reached only when CloseMainWindow throws, not when it
                                // returns false.
                                _process.Kill();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }   
        }

        /// <summary>
        /// genarically reads any reg key
        /// </summary>
        /// <param name="KeyName"></param>
        public static string ReadRegistry(string KeyName)
        {
            var masterKey = Registry.LocalMachine;
            var subKey = masterKey.OpenSubKey(KeyName); 

            // If the RegistrySubKey doesn't exist -> (null)
            if (subKey == null)
            {
                // This guard stops the recursion, because the fallback always asks for this same
                // key.
                if (KeyName == "SOFTWARE\\Wow6432Node\\Microsoft\\Internet Explorer")
                    return null;

                // Fall back to the 32 bit registry view on 64 bit systems
                return ReadRegistry("SOFTWARE\\Wow6432Node\\Microsoft\\Internet Explorer");
            }
            else
            {
                try
                {
                    // A missing "Version" value returns null. A value that is not a string throws
                    // InvalidCastException, which is logged here and turned into null.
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
        /// Checks whether Internet Explorer is the default browser
        /// </summary>
        /// <returns></returns>
        public static bool IsDefaultBrowserIE()
        {
            RegistryKey classesRoot = Registry.ClassesRoot;
            RegistryKey httpOpenCommandKey = classesRoot.OpenSubKey("HTTP\\shell\\open\\command");
            string openCommand = string.Empty;
            if (httpOpenCommandKey != null)
            {
                // Passing null to GetValue reads the key's default value.
                openCommand = httpOpenCommandKey.GetValue(null).ToString();
            }
            // ToLower makes the match case-insensitive, so "IEXPLORE.EXE" matches too.
            return openCommand.ToLower().Contains("iexplore");
        }

        #region Toast Windows UI Helpers
        /// <summary>
        /// Pops notification
        /// </summary>
        /// <param name="sData">Notification content</param>
        public static void Notification(string sData)
        {
            var toast = WindowCallToast.Instance;        
            toast.AddNotification(sData, false); 
            // Show is called after the content changes so the shared toast window becomes visible.
            toast.Show();
        }

        /// <summary>
        /// Pops call details window
        /// </summary>
        /// <param name="callData"></param>
        public static void ShowToast(CallSessionData callData)
        {
            var toast = WindowCallToast.Instance;
            toast.AddCallAppearance(callData);
            toast.Show();
        }

        /// <summary>
        /// Updates the call session details in popup when the call session is in connected state. 
        /// </summary>
        /// <param name="callData"></param>
        public static void UpdateToast(CallSessionData callData)
        {
            var toast = WindowCallToast.Instance;
            toast.UpdateCallSession(callData);
            toast.Show();
        }

        /// <summary>
        /// Removes call details window
        /// </summary>
        /// <param name="id">Id of corresponding call session</param>
        public static void RemoveToast(ConnectionID id)
        {
            var toast = WindowCallToast.Instance;
            // Unlike the other toast helpers, this one does not call Show.
            toast.RemoveCallAppearance(id);
        }

        #endregion Toast Windows UI Helpers

        #region Miscellaneous

        /// <summary>
        /// Adds padding of leading characters to a string
        /// </summary>
        /// <param name="input">string to add characters</param>
        /// <param name="character">character to add</param>
        /// <param name="requiredLength">Required length of the string</param>
        /// <returns></returns>
        public static string AddLeadingChar(string input, string character, int requiredLength)
        {
            string formattedString = input;
            if (input.Length < requiredLength)
            {
                formattedString = "";
                // For example, ("7", "0", 3) gives "007". A character string longer than one is
                // repeated whole, so ("7", "ab", 3) gives "abab7". Input that is already long
                // enough is returned unchanged.
                for (int i = 0; i < (requiredLength - input.Length); i++)
                {
                    formattedString += character;
                }
                formattedString += input;
            }
            return formattedString;
        }

        /// <summary>
        /// Removes the digits present in the key. 
        /// Ex: ABC123-->ABC
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>String with the Digits removed.</returns>
        public static string RemoveDigits(string key)
        {
            // \d matches Unicode decimal digits, not only 0-9.
            key = Regex.Replace(key, @"\d", "");
            return key;
        }

        #endregion Miscellaneous

        #region Localization

        /// <summary>
        /// Returns the local date and time from UNIX message time stamp value
        /// </summary>
        /// <param name="seconds">Unsigned integer value</param>
        /// <returns>Datetime value converted from UNIX timestamp value</returns>
        public static DateTime GetDateTime(ulong seconds)
        {
            try
            {
                // ToLocalTime treats the Unspecified base as UTC. For example, 86400 means one day
                // after the epoch in UTC before local conversion. A value too large for DateTime
                // throws and comes back as default(DateTime).
                return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(seconds).ToLocalTime();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return default(DateTime);
            }
        }

        #endregion
        /// <summary>
        /// This method takes the user name and password, encrypts the password 
        /// with the session based key and returns the 1XP URL with these parameters.
        /// </summary>
        /// <param name="username">client's username</param>
        /// <param name="password">client's password</param>
        /// <returns>1XP URL with parameters</returns>
        public static string GetOneXPUrl(string username, string password)
        {
            // An empty argument falls back to the stored setting, which is decrypted with the SID
            // key of the current Windows user.
            if (String.IsNullOrEmpty(username))
                username = DecryptText(Settings.Default.Username);

            if (String.IsNullOrEmpty(password))
                password = DecryptText(Settings.Default.Password);

            // Getting CA configuration properties
            string urlHttpMode = "http";
            string port;
            string server;

            port = Settings.Default.ApplicationServerPort.ToString();
            server = Settings.Default.ApplicationServerAddress.ToString();

            // Check for secure mode for communication
            if (MainWindow.Instance.Client != null &&
                  MainWindow.Instance.Client.Config != null &&
                    MainWindow.Instance.Client.Config.UseSecureModeforCommunication
                    && !string.IsNullOrEmpty(MainWindow.Instance.Client.Config.HTTPSPort) &&
                            MainWindow.Instance.Client.Config.HTTPSPort != "0")
            {
                // --> We will use HTTPS <--
                urlHttpMode = "https";
                port = MainWindow.Instance.Client.Config.HTTPSPort;
                server = MainWindow.Instance.Client.Config.server.ToString();
            }

            // Encrypting the password with the session based key
            password = EncryptText(password, true);

            // ushort.Parse throws for a port outside 0..65535 or a port that is not numeric.
            // Nothing here catches that, so the exception reaches the caller.
            string urlToLoad = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    urlHttpMode + "://{0}:{1}/inyama/inyama.html?userName={2}&userPassword={3}",
                                                            server, ushort.Parse(port), username, Uri.EscapeDataString(password));

            // Appending debug=true to the 1XP URL if DebugGadget is enabled, 
            // which enables the debug console in 1XP for analytics
            return (Settings.Default.EnableOneXDebugGadget) ? urlToLoad + "&debug=true" : urlToLoad;
        }

        /// <summary>
        /// This method takes the password as input, computes the HMACSHA1 hash value keyed with the password 
        /// over a zero filled buffer and returns the HEXstring
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string GetPasswordHash(string password)
        {
            // Add two null bytes at the end 
            byte[] passwordBytes;
            // The HMAC key is the UTF-16 big-endian password followed by two zero bytes. For
            // example, "ab" gives the key 00 61 00 62 00 00, and a null or empty password gives a
            // key of two zero bytes.
            if (string.IsNullOrEmpty(password))
            {
                passwordBytes = Encoding.BigEndianUnicode.GetBytes(string.Empty);
            }
            else
            {
                passwordBytes = Encoding.BigEndianUnicode.GetBytes(password);
            }
            byte[] hmacPassbytes = new byte[passwordBytes.Length + 2];
            passwordBytes.CopyTo(hmacPassbytes, 0);
            hmacPassbytes[passwordBytes.Length] = 0x00;
            hmacPassbytes[passwordBytes.Length + 1] = 0x00;

            byte[] Salamander = new byte[256];
            HMACSHA1 hmac = new HMACSHA1(hmacPassbytes);
            // The message is a fixed 256-byte buffer, so the hash depends only on the password.
            // SHA-1 gives 20 bytes, which become 40 uppercase hex characters.
            byte[] hashVal = hmac.ComputeHash(Salamander);

            StringBuilder hash = new StringBuilder(hashVal.Length * 2);
            foreach (byte b in hashVal)
            {
                hash.AppendFormat("{0:x2}", b);
            }
            hmac.Dispose();
            return hash.ToString().ToUpper(CultureInfo.InvariantCulture);
        }



        #region Encryption Methods


        


        /// <summary>
        /// Method to encrypt the text and return encrypted string.
        /// </summary>
        /// <param name="plainText">Plain text to be encrypted.</param>      
        /// <returns>Encrypted data in string.</returns>
        public static string EncryptText(string plainText, bool useDefaultEncrptionKey = false)
        {
            try
            {
                string encrptionKey = string.Empty;
                string encryptionIV = string.Empty;

                /////Step 1. Initialize Key. 
                try
                { 
                    if (useDefaultEncrptionKey)
                    {
                        // The session-id key is built by removing every dash and then keeping the
                        // characters at even positions (0, 2, 4, ...). For example, "ab-cd"
                        // becomes "abcd" and then "ac". A 32-character string left after the
                        // dashes are removed gives 16 characters, which as ASCII is the 16 bytes
                        // AES-128 needs.
                        string str = MainWindow.Instance.Adapter.ClientApplication.SessionId;
                        string strToRemove = "-";
                        str = Regex.Replace(str, strToRemove, "");
                        StringBuilder s = new StringBuilder();
                        // Character at varying odds is taken.
                        bool isOdd = false;
                        for (int i = 0; i < str.Length; i++)
                        {
                            if (isOdd == false)
                            {
                                s.Append(str[i]);
                                isOdd = true;
                            }
                            else
                            {
                                isOdd = false;
                            }
                        }
                        encrptionKey = s.ToString();
                    }
                    else
                    {
                        var user = WindowsIdentity.GetCurrent();
                        var sid = user.User;
                        // The SID key is the last 16 characters of the SID string, padded on the
                        // right with '0' when the SID is shorter. For example, a 10-character SID
                        // keeps all 10 characters and gains six '0's.
                        encrptionKey = GetLast(sid.Value, 16);

                        if (encrptionKey.Length < 16)
                        {
                            encrptionKey = encrptionKey.PadRight(16, '0');
                        }
                        user.Dispose(); 
                        user = null; 
                    }
                }
                        
                catch
                {
                    // This fallback is used whenever key setup throws, for example with no
                    // adapter, no session or no SID. DecryptText falls back the same way, so a
                    // value encrypted with this fallback key decrypts only if DecryptText also
                    // ends up on its fallback.
                    encrptionKey = "PLACEHOLDER_KEY0"; /// Default value. 
                }

                /////Step 2. Initialize Initialization Vector. We do it reverse to produce different IV. 

                encryptionIV = ReverseString(encrptionKey);

                //// Encrypt data
                var encKeyBytes = new AesCryptoServiceProvider
                {
                    BlockSize = 128,
                    KeySize = 128,
                    IV = Encoding.UTF8.GetBytes(encryptionIV),
                    Key = Encoding.UTF8.GetBytes(encrptionKey),
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7
                };
                byte[] data;
                
                // The session-key path encodes as UTF-8 and the SID-key path as UTF-16.
                // DecryptText only rebuilds the SID key and decodes UTF-16, so it can reverse only
                // output produced with useDefaultEncrptionKey false.
                if (useDefaultEncrptionKey)
                {
                    data = Encoding.UTF8.GetBytes(plainText);
                }
                else
                {
                    data = Encoding.Unicode.GetBytes(plainText);
                }
                

                /////Step 3. convert encrypted data to bytes and return as a string.
                using (var encryptor = encKeyBytes.CreateEncryptor())
                {
                    var encryptedBytes = encryptor.TransformFinalBlock(data, 0, data.Length);

                    return Convert.ToBase64String(encryptedBytes);
                }
            }
            catch
            {
                /////Return the same value if it could not be encrypted  
                return plainText;
            }
        }

        /// <summary>
        /// Decrypts the encrypted text and returns the decrpyted text value
        /// </summary>
        /// <param name="encryptedText">Encrypted text string</param>
        /// <returns>Decrypted text string</returns>
        public static string DecryptText(string encryptedText)
        {
            try
            {
                string encrptionKey = string.Empty;
                string encryptionIV = string.Empty;

                /////Step 1. Initialize Key. 
                try
                {
                    var user = WindowsIdentity.GetCurrent();
                    var sid = user.User;
                    encrptionKey = GetLast(sid.Value, 16);
                    if (encrptionKey.Length < 16)
                    {
                        encrptionKey = encrptionKey.PadRight(16, '0');
                    }
                    user.Dispose(); 
                    user = null; 
                }
                catch
                {
                    encrptionKey = "PLACEHOLDER_KEY0"; /// Default value. 
                }

                /////Step 2. Initialize Initialization Vector. We do it backward to produce different IV. 
                encryptionIV = ReverseString(encrptionKey);

                /////Decrypt data
                var encKeyBytes = new AesCryptoServiceProvider
                {
                    BlockSize = 128,
                    KeySize = 128,
                    IV = Encoding.UTF8.GetBytes(encryptionIV),
                    Key = Encoding.UTF8.GetBytes(encrptionKey),
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7
                };
                // Input that is not Base64 throws FormatException here. A wrong key fails on the
                // padding check. Both reach the catch, so a value that was never encrypted passes
                // through unchanged.
                var data = Convert.FromBase64String(encryptedText);

                /////Step 3. convert encrypted data to bytes and return as a decrypted string.
                using (var decryptor = encKeyBytes.CreateDecryptor())
                {
                    var rawBytes = decryptor.TransformFinalBlock(data, 0, data.Length);
                    return Encoding.Unicode.GetString(rawBytes);
                }
            }
            catch
            {
                /////Return the same value if it could not be decrypted  
                return encryptedText;
            }
        }

        /// <summary>
        /// reverses the string
        /// </summary>
        /// <param name="s">string to be reversed</param>
        /// <returns></returns>
        public static string ReverseString(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            // The IV is this reversal of the key, so it always has the same length. For example,
            // "abc" becomes "cba".
            return new string(charArray);
        }

        /// <summary>
        /// gets last x characters of the string
        /// </summary>
        /// <param name="source">stirng to be trimmed</param>
        /// <param name="tail_length">last x character to be retained</param>
        /// <returns></returns>
        public static string GetLast(string source, int tail_length)
        {
            // When tail_length is equal to or longer than the string, the whole string is
            // returned. For example, a 12-character SID with 16 stays as it is and is then padded
            // by the caller.
            if (tail_length >= source.Length)
                return source;
            return source.Substring(source.Length - tail_length);
        }
 
        #endregion Encryption
    }

    /// <summary>
    /// Helper class for TTS
    /// </summary>
    public class MessageTTS
    {
        public MessageTTS(string mesg, string id)
        {
            Message = mesg;
            Id = id;
        }
        /// <summary>
        /// Message is the text to speak. Id names the "Vocalize" + Id setting that turns speaking
        /// on or off for it.
        /// </summary>
        public string Message;
        public string Id;
    }

     
}
