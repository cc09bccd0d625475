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
    /// task pane with the panel, the explorer's selection and the command service.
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
        /// The selection an Outlook 2007 item context menu was opened for; the command bar buttons that
        /// would set it are not added (see the README).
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
