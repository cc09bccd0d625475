using System;
using System.Collections.Generic;
using DesktopIntegration.Adapter;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using TalriVia.Properties;

namespace CalriRo
{
    /// <summary>
    /// The part of the add-in the VSTO designer keeps (constructor, shared objects) and its start: the
    /// task pane with the panel, the explorer's selection, Outlook 2007's command bar buttons and the command service.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        #region fields

        /// <summary>
        /// The Outlook that loaded the add-in (set in Initialize), for code that has no reference to the add-in.
        /// </summary>
        internal static Microsoft.Office.Interop.Outlook.Application m_Application;

        internal static IRibbonUI m_Ribbon;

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

        #region constructor

        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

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

            CommandBarButton cbba = (CommandBarButton)commandBar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            cbba.Caption = "Export Appointments";
            cbba.Click += new _CommandBarButtonEvents_ClickEventHandler(cbba_Click);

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
        /// The add-in declares no form regions.
        /// </summary>
        internal IList<object> GetFormRegions()
        {
            return new List<object>();
        }
    }

    internal sealed partial class Globals
    {
        private static ThisAddIn _ThisAddIn;

        private static Microsoft.Office.Tools.Outlook.Factory _factory;

        private static ThisFormRegionCollection _ThisFormRegionCollection;

        /// <summary>
        /// Logs an error of the add-in's start, before the panel exists.
        /// </summary>
        internal static void ReportError(string message)
        {
            ThisAddIn.CalriRoLogger.LogError("ReportError", message);
        }
    }

    internal sealed partial class ThisRibbonCollection
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }
    }

    /// <summary>
    /// The add-in's form regions (none).
    /// </summary>
    internal sealed class ThisFormRegionCollection : System.Collections.ObjectModel.ReadOnlyCollection<object>
    {
        internal ThisFormRegionCollection(IList<object> formRegions)
            : base(formRegions)
        {
        }
    }
}
