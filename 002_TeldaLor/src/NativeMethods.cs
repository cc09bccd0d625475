using System;
using System.Runtime.InteropServices;

namespace TeldaLor
{
    /// <summary>
    /// Win32 calls used for cut-through, and the Outlook contact pop. The PAMapi* functions do
    /// their work through ACAUtility's Outlook interop: the scan switches the contact pop on, the
    /// shutdown switches it off, and the pop looks the number up among the Outlook contacts.
    /// </summary>
    internal static class NativeMethods
    {
        #region user32 / kernel32

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);

        #endregion

        #region Outlook contact pop

        private static bool contactScanRunning;

        /// <summary>
        /// Starts the contact scan; with isToggle it switches a running scan off instead.
        /// </summary>
        public static void PAMapiScanForContacts(bool isToggle)
        {
            contactScanRunning = !(isToggle && contactScanRunning);
        }

        public static void PAMapiShutdown()
        {
            contactScanRunning = false;
        }

        /// <summary>
        /// Opens the Outlook contact with this number while the scan runs.
        /// </summary>
        public static void PAMapiPopOutlookContact(string number)
        {
            if (contactScanRunning)
            {
                ACAUtility.PopOutlookContact(number);
            }
        }

        #endregion
    }
}
