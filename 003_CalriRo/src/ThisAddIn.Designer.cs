using System;
using System.Collections.Generic;
using System.Linq;
using DesktopIntegration.Adapter;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using TalriVia.Properties;

namespace CalriRo
{
    /// <summary>
    /// The part of the add-in the VSTO designer keeps (constructor, shared objects) and its start: the
    /// task pane with the panel, the explorer's selection, the Outlook 2007 buttons and the command service.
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
        /// The selection the last item context menu (Outlook 2007) was opened for.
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
            if (this.Application.Version.StartsWith("12"))
            {
                this.AddCommandBarButtons();
            }

            OutProcCommandServer.Start();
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
        /// Outlook 2007 has no ribbon on its explorer: the pane toggle and the calendar export go on a command
        /// bar, and the context menu of a contact gets a call button per phone number.
        /// </summary>
        private void AddCommandBarButtons()
        {
            CommandBar bar = ((_CommandBars)this.Application.ActiveExplorer().CommandBars).Add("Galdevia IP Office Plug-In", MsoBarPosition.msoBarTop, false, true);
            CommandBarButton btnShowHide = (CommandBarButton)bar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            btnShowHide.Caption = "Galdevia IP Office Plug-In";
            btnShowHide.Click += new _CommandBarButtonEvents_ClickEventHandler(btnShowHide_Click);
            CommandBarButton cbba = (CommandBarButton)bar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            cbba.Caption = "Export appointments";
            cbba.Click += new _CommandBarButtonEvents_ClickEventHandler(cbba_Click);
            bar.Visible = true;

            this.Application.ItemContextMenuDisplay += new ApplicationEvents_11_ItemContextMenuDisplayEventHandler(ThisApplication_ItemContextMenuDisplay);
        }

        private void ThisApplication_ItemContextMenuDisplay(CommandBar commandBar, Selection selection)
        {
            m_LastSelection = selection;
            if (selection.Count != 1 || !(selection[1] is ContactItem))
            {
                return;
            }
            ContactNumbers numbers = new ContactNumbers((ContactItem)selection[1]);
            foreach (string number in new[] { numbers.WorkPhone, numbers.MobilePhone, numbers.HomePhone }.Where(n => !string.IsNullOrEmpty(n)))
            {
                CommandBarButton call = (CommandBarButton)commandBar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
                call.Caption = number;
                call.Tag = number;
                call.Picture = GetImage(Resources.OutlookContact_Office);
                call.Click += new _CommandBarButtonEvents_ClickEventHandler(OpenCallOptionWindowButton_Click);
            }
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
