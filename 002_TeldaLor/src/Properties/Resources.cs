using System.Drawing;

namespace TeldaLor.Properties
{
    /// <summary>
    /// The four tray icons: connected, missed calls, unread voicemail, and both. Each is read
    /// from the assembly's embedded Resources/*.ico on every use.
    /// </summary>
    public static class Resources
    {
        public static Icon ACAConnected
        {
            get { return GetIcon("ACAConnected"); }
        }

        public static Icon ACAMissedCall
        {
            get { return GetIcon("ACAMissedCall"); }
        }

        public static Icon ACAVM
        {
            get { return GetIcon("ACAVM"); }
        }

        public static Icon ACAMissedCallVM
        {
            get { return GetIcon("ACAMissedCallVM"); }
        }

        private static Icon GetIcon(string name)
        {
            return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("TeldaLor.Resources." + name + ".ico"));
        }
    }
}
