using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Office.Tools;
using TalriVia.Properties;

namespace CalriRo
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #region fields

        /// <summary>
        /// The task pane holding the panel.
        /// </summary>
        internal static CustomTaskPane PluginPane;

        /// <summary>
        /// The selection the last Outlook 2007 item context menu was opened for.
        /// </summary>
        internal static Selection m_LastSelection;

        /// <summary>
        /// The add-in's log, set up from the logging settings.
        /// </summary>
        internal static readonly ILogger CalriRoLogger = CreateLogger();

        #endregion

        /// <summary>
        /// The adapter's logging service gives the log; its switches and limits come from the logging settings.
        /// </summary>
        private static ILogger CreateLogger()
        {
            ILogger logger = LoggingService.GetLogger(typeof(ThisAddIn), "CalriRo");
            logger.DebugloggingEnabled = Settings.Default.EnableLogging;
            logger.EventLoggingEnabled = Settings.Default.EnableEventLogging;
            logger.MaxLogSize = Settings.Default.MaxLogSize;
            logger.MaxLogDuration = Settings.Default.MaxLogDuration;
            return logger;
        }

        /// <summary>
        /// Startup handler: shows the panel in a task pane, follows the explorer's selection and starts the
        /// command service the smart tag (004) calls.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            CalriRoLogger.LogDebug("ThisAddIn_Startup", "Started");
            this.AddPluginPane();

            this.Application.ActiveExplorer().SelectionChange += new ExplorerEvents_10_SelectionChangeEventHandler(ThisApplication_SelectionChange);

            // Outlook 2007 has no ribbon for the explorer (CreateRibbonExtensibilityObject): command bar buttons instead.
            if (this.Application.Version.StartsWith("12"))
            {
                this.AddCommandBar();
                this.Application.ItemContextMenuDisplay += new ApplicationEvents_11_ItemContextMenuDisplayEventHandler(Application_ItemContextMenuDisplay);
            }
            OutProcCommandServer.Start();
        }

        /// <summary>
        /// Adds the explorer toolbar with the buttons that show or hide the pane and export the calendar.
        /// </summary>
        private void AddCommandBar()
        {
            CommandBar commandBar = ((_CommandBars)this.Application.ActiveExplorer().CommandBars).Add("Galdevia IP Office Plug-In", MsoBarPosition.msoBarTop, false, true);

            CommandBarButton btnShowHide = (CommandBarButton)commandBar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            btnShowHide.Caption = "Show/Hide Plug-In";
            btnShowHide.Click += new _CommandBarButtonEvents_ClickEventHandler(btnShowHide_Click);

            CommandBarButton btnExportAppointments = (CommandBarButton)commandBar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            btnExportAppointments.Caption = "Export Appointments";
            btnExportAppointments.Click += new _CommandBarButtonEvents_ClickEventHandler(btnExportAppointments_Click);

            commandBar.Visible = true;
        }

        /// <summary>
        /// Keeps the selection the item context menu opens for and, for one contact, adds a call button per
        /// phone number; the button's tag is the number the call options window opens with.
        /// </summary>
        private void Application_ItemContextMenuDisplay(CommandBar CommandBar, Selection Selection)
        {
            m_LastSelection = Selection;
            if (Selection.Count != 1)
            {
                return;
            }
            ContactItem contact = Selection[1] as ContactItem;
            if (contact != null)
            {
                ContactNumbers numbers = new ContactNumbers(contact);
                this.AddCallButton(CommandBar, "String_lblContactWorkPhone", numbers.WorkPhone, Resources.OutlookContact_Office);
                this.AddCallButton(CommandBar, "String_lblContactMobilePhone", numbers.MobilePhone, Resources.OutlookContact_Mobile);
                this.AddCallButton(CommandBar, "String_lblContactHomePhone", numbers.HomePhone, Resources.home_phone);
            }
        }

        /// <summary>
        /// Adds a button that opens the call options window for the number, labelled as the ribbon's call menu
        /// labels it; none for an empty number.
        /// </summary>
        private void AddCallButton(CommandBar menu, string labelKey, string number, System.Drawing.Image image)
        {
            if (String.IsNullOrEmpty(number))
            {
                return;
            }
            CommandBarButton button = (CommandBarButton)menu.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Caption = string.Format("{0} ({1})", UserControlMain.GetInstance().ResourceStrings[labelKey], number);
            button.Tag = number;
            button.Picture = this.GetImage(image);
            button.Click += new _CommandBarButtonEvents_ClickEventHandler(OpenCallOptionWindowButton_Click);
        }

        /// <summary>
        /// Adds the task pane with UserControlBase, which hosts the panel (UserControlMain) once it loads.
        /// </summary>
        private void AddPluginPane()
        {
            PluginPane = this.CustomTaskPanes.Add(new UserControlBase(), "Galdevia IP Office Plug-In");
            PluginPane.Width = Settings.Default.TaskPaneWidth;
            PluginPane.Visible = true;
        }

        /// <summary>
        /// Exit handler of the Outlook plug-in
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisAddIn_Shutdown(Object sender, System.EventArgs e)
        {
            //Dispose off the COM objects
            m_Ribbon = null;
            m_Application = null;
            m_LastSelection = null;

            OutProcCommandServer.Stop();

            // Perform application Logout on application shutdown
            try
            {
                if (UserControlMain.GetInstance().Adapter.IsUserLoggedIn)
                {
                    UserControlMain.GetInstance().Adapter.Logout();
                }

                CalriRoLogger.LogDebug("ThisAddIn_Shutdown",
                    "Galdevia IP Office Plug-In being shutdown");
            }
            catch { }
        }

        /// <summary>
        /// Constructs custom context menu for Outlook 2010 and 2013
        /// </summary>
        /// <returns></returns>
        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            try
            {
                //Check for Outlook version 2010 or 2013 (the versions GetCustomUI serves) and avoid loading plug-in on other versions
                if (this.Application != null && !string.IsNullOrEmpty(this.Application.Version) &&
                    (this.Application.Version.StartsWith("14") || this.Application.Version.StartsWith("15")))
                {
                    return new CustomContextMenu(m_Application);
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception e)
            {
                CalriRoLogger.LogError("CreateRibbonExtensibilityObject",
                    "Exception occured while constructing custom context menu extensibility object.",
                    "INNEREXCEPTION : " + e.InnerException,
                    "STACKTRACE : " + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Handler to addin selection change event
        /// </summary>
        private void ThisApplication_SelectionChange()
        {
            try
            {
                CalriRoLogger.LogDebug("ThisApplication_SelectionChange",
                    "Outlook Integration : Entering ThisApplication_SelectionChange...");
                
                UserControlMain mainUserControl = UserControlMain.GetInstance();
                if (mainUserControl != null && UserControlMain.isLoggedIn)
                {
                    List<string> emailIDs = new List<string>();

                    Explorer objExplorer = Globals.ThisAddIn.Application.ActiveExplorer();

                    Selection selection = objExplorer.Selection;

                    if (selection.Count == 0)
                    {
                        return;
                    }
                    if (selection.Count == 1)
                    {
                        IEnumerator eenum = objExplorer.Selection.GetEnumerator();
                        while (eenum.MoveNext())
                        {
                            if (eenum.Current != null && eenum.Current is MailItem)
                            {
                                MailItem objMailItem = eenum.Current as MailItem;

                                string emailAddress = "";

                                try
                                {
                                    if (objMailItem.SenderEmailType == "EX")
                                    {
                                        MailItem item = objMailItem.Reply();
                                        // To holds the display name; the SMTP address is read off the reply's recipient, as below.
                                        foreach (Recipient replyRecipient in item.Recipients)
                                            emailAddress = replyRecipient.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();

                                        //Avoid replying to the mail
                                        item.Delete();
                                    }
                                    else
                                    {
                                        emailAddress = objMailItem.SenderEmailAddress;
                                    }

                                    if (!String.IsNullOrEmpty(emailAddress) && !emailIDs.Contains(emailAddress))
                                    {
                                        emailIDs.Add(emailAddress);
                                    }

                                    foreach (Recipient recipient in objMailItem.Recipients)
                                    {
                                        emailAddress = recipient.PropertyAccessor.GetProperty
                                            ("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString(); 

                                        if (!String.IsNullOrEmpty(emailAddress) && !emailIDs.Contains(emailAddress))
                                            emailIDs.Add(emailAddress);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    CalriRoLogger.LogError("ThisApplication_SelectionChange", "Exception Details:",
                                        "EXCEPTION : " + ex.ToString(),
                                        "STACKTRACE : " + ex.StackTrace);
                                }
                            }
                            break;
                        }

                        try
                        {
                            //Call Directory Service to update Participant List
                            if (emailIDs.Count > 0 && mainUserControl != null && mainUserControl.DirectoryService != null)
                            {
                                //Async call to fetch participant information
                                ThreadStart job = new ThreadStart(() =>
                                    {
                                        try
                                        {
                                            UserControlMain.GetInstance().DirectoryService.UpdateEmailParticipantList(emailIDs);
                                        }
                                        catch (System.Exception e)
                                        {
                                            CalriRoLogger.LogError("ThisApplication_SelectionChange",
                                                "Exception while calling UpdateEmailParticipantList",
                                                "EXCEPTION : " + e.ToString(),
                                                "STACKTRACE : " + e.StackTrace);
                                        }
                                    });

                                Thread thread = new Thread(job);
                                thread.SetApartmentState(ApartmentState.STA);
                                thread.Start();
                            }
                        }
                        catch (System.Exception e)
                        {
                            CalriRoLogger.LogError("ThisApplication_SelectionChange",
                                "Exception occured while Updating email participant list",
                                "EXCEPTION : " + e.ToString(),
                                "STACKTRACE : " + e.StackTrace);
                        }
                    }
                }
                CalriRoLogger.LogDebug("ThisApplication_SelectionChange",
                    "Outlook Integration : Exiting ThisApplication_SelectionChange...");
            }
            catch (System.Exception ex)
            {
                CalriRoLogger.LogError("ThisApplication_SelectionChange",
                    "Exception occured in ThisApplication_SelectionChange",
                    "EXCEPTION : " + ex.ToString(),
                    "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Show/Hide Plug-In Pane
        /// </summary>
        /// <param name="Ctrl"></param>
        /// <param name="CancelDefault"></param>
        private void btnShowHide_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            PluginPane.Visible = !PluginPane.Visible;
        }

        private void btnExportAppointments_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            CalriRo.Export.ExportAppointments();
        }
        
        /// <summary>
        /// Call common call options window (ShowOptionWindow Event Handler)
        /// </summary>
        private void OpenCallOptionWindowButton_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                if (m_LastSelection == null)
                {
                    return;
                }

                if (m_LastSelection.Count != 1)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(Ctrl.Tag))
                {
                    WindowCallOptions dlg = new WindowCallOptions(Ctrl.Tag.TrimEnd(' '));
                    dlg.ShowDialog();
                }
            }
            catch (System.Exception ex)
            {
                CalriRoLogger.LogError("OpenCallOptionWindowButton_Click",
                    "Exception occured while showing call option window",
                    "INNEREXCEPTION : " + ex.InnerException,
                    "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Get Command Bar Button support interface for an image
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private stdole.IPictureDisp GetImage(System.Drawing.Image image)
        {
            stdole.IPictureDisp returnValue = null;
            try
            {
                returnValue = CalriRo.ConvertImage.Convert(image);
            }
            catch (System.Exception) { }
            return returnValue;
        }

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
                return;
            if (((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).IsCacheInitialized)
            {
                ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).FillCachedData(this);
            }
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        private void InitializeData()
        {
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        private void BindToData()
        {
        }
        /// <summary>
        /// Used by data binding to activate caching and updates of its value.
        /// </summary>
        /// <param name="MemberName">Object property.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void StartCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).StartCaching(this, MemberName);
        }
        /// <summary>
        /// Used by data binding to disable caching and updates of its value.
        /// </summary>
        /// <param name="MemberName">Object property.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void StopCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).StopCaching(this, MemberName);
        }
        /// <summary>
        /// Used by data binding to read whether a value exists in the cache.
        /// </summary>
        /// <param name="MemberName">Object property.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private bool IsCached(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).IsCached(this, MemberName);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        private void InitializeComponents()
        {
        }
        /// <summary>
        /// Used by the ThisAddIn_Startup method to start cached data.
        /// </summary>
        /// <param name="MemberName">Object property.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private bool NeedsFill(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).NeedsFill(this, MemberName);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            // The ribbon (CreateRibbonExtensibilityObject, GetCustomUI) reads it before Startup runs.
            m_Application = this.Application;
            Globals.ThisAddIn = this;
            try
            {
                UtilityFunctions.InstallOutlookIntegrationComponents();
            }
            catch (System.Exception e)
            {
                Globals.ReportError(e.ToString() + " Stack Trace : " + e.StackTrace);
            }

            //Enable visual style for the application
            System.Windows.Forms.Application.EnableVisualStyles();

            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion
    }
}
