/*
 * Hosts a shared WPF UserControlMain inside this WinForms control and keeps related state for it.
 * The designer-wired Load handler builds an ElementHost filling the control, sets the scroll
 * minimum from the hosted element's minimum size, and creates the contact list. It also binds to
 * the global catalog and takes its first child as the directory root. Separately, ConverttoName
 * turns "Last, First (...)" strings into "First Last", and OnResize stores the task pane width in
 * settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Windows.Forms;
using TalriVia.Properties;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace CalriRo
{
    /// <summary>
    /// Contact view showing the main plugin UI
    /// </summary>
    public partial class UserControlBase : UserControl
    {
        #region fields

        /// <summary>
        /// Stays null if the global catalog has no children or binding fails during Load.
        /// </summary>
        DirectoryEntry directoryRoot;

        /// <summary>
        /// UserControlMain hosting Contacts
        /// </summary>
        public UserControlMain ucm;

        /// <summary>
        /// List of Contacts supplied with the call
        /// </summary>
        List<UserControlContact> UserContactList;
        #endregion

        #region constructor
        /// <summary>
        /// Creates a new contact view
        /// </summary>
        public UserControlBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null argument is skipped; otherwise the string is split into entries on ';'.
        /// </summary>
        public void AddContacts(string StrContacts)
        {
            string[] StrFullContactList;
            if (StrContacts != null)
            {
                StrFullContactList = StrContacts.Split(';');

                foreach (string StrCurrentContact in StrFullContactList)
                {
                }
            }
        }

        /// <summary>
        /// Splits on ", " and " (": "Smith, John (Sales)" gives ["Smith", "John", "Sales)"] and
        /// returns "John Smith". When the first piece starts with a space, as in " Smith, John", no
        /// extra space is inserted, giving "John Smith".
        /// </summary>
        public string ConverttoName(string contact)
        {

            try
            {
                string fullname;
                string[] fullcontact = contact.Split(new string[] { ", ", " (" }, StringSplitOptions.None);
                if (fullcontact[0][0] == ' ')
                {
                    fullname = fullcontact[1] + fullcontact[0];
                }
                else
                {
                    fullname = fullcontact[1] + " " + fullcontact[0];
                }
                return fullname;
            }
            catch
            {
                // An empty input fails at [0][0], input without ", " fails at [1], and null fails
                // at Split; each returns "".
                return "";
            }
        }

        /// <summary>
        /// UserContactList is created only in PluginView_Load, so this must run after the control
        /// has loaded.
        /// </summary>
        public void ClearContacts()
        {
            UserContactList.Clear();
        }
        
        #endregion

        #region public methods
        /// <summary>
        /// Eventhandler on load of control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PluginView_Load(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Integration.ElementHost Userctrlhost = new System.Windows.Forms.Integration.ElementHost();
                Userctrlhost.Dock = System.Windows.Forms.DockStyle.Fill;
                Userctrlhost.Width = 299;
                // GetInstance supplies the one shared main view, so every host shows the same
                // element.
                ucm = UserControlMain.GetInstance();
                Userctrlhost.Child = ucm;
                // Convert.ToInt32 rounds the WPF double sizes; the width gets 6 extra pixels.
                AutoScrollMinSize = new System.Drawing.Size(Convert.ToInt32(ucm.MinWidth) + 6, Convert.ToInt32(ucm.MinHeight));
                Controls.Add(Userctrlhost);
                UserContactList = new List<UserControlContact>();

                // Takes the first child of the global catalog as the directory root. With no
                // children, reading Current throws; the inner catch logs it and leaves directoryRoot null.
                DirectoryEntry gc = new DirectoryEntry("GC:");
                IEnumerator it = gc.Children.GetEnumerator();
                it.MoveNext();
                try
                {
                    directoryRoot = (DirectoryEntry)it.Current;
                }
                catch (Exception ex)
                {
                    ucm.CalriRoLogger .LogError("PluginView_Load", "Exception occured in PluginView_Load while enumerating directoryentry", "MESSAGE" + ex.Message + "  INNEREXCEPTION : "+ ex.InnerException, "STACKTRACE : " + ex.StackTrace);
                };
            }

            catch (COMException ex)
            {
                // COMException from DirectoryEntry calls outside the inner try lands here, after
                // the hosting steps above have already run.
                ucm.CalriRoLogger.LogError("PluginView_Load", "COMException occured in PluginView_Load", "MESSAGE" + ex.Message + "  INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
            catch (Exception ex)
            {
                ucm.CalriRoLogger.LogError("PluginView_Load", "Exception occured while startup of plugin", "MESSAGE : " + ex.Message, "STACKTRACE : " +ex.StackTrace);
            }
        }
        #endregion

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            System.Drawing.Point cursorPos = PointToClient(Control.MousePosition);
        }

        protected override void OnResize(EventArgs e)
        {
            try
            {
                if (ThisAddIn.PluginPane != null)
                {
                    // Only widths above the minimum are saved, so a narrow pane never overwrites
                    // the stored width.
                    if (ThisAddIn.PluginPane.Width > PluginConstants.IPOTaskpaneMinWidth)
                    {
                        Settings.Default.TaskPaneWidth = ThisAddIn.PluginPane.Width;
                        // Save persists the width so it can be read back in a later session.
                        Settings.Default.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());

            }
            finally
            {
                // Running the base handler in finally keeps normal resize handling even when
                // saving the width throws.
                base.OnResize(new EventArgs()); 
            }

        }   
    }
}
