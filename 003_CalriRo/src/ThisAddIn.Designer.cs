using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace CalriRo
{
    /// <summary>
    /// The part of the add-in the VSTO designer keeps: the host's objects, the constructor, the form regions and Globals.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        #region fields

        /// <summary>
        /// The Outlook that loaded the add-in (set in Initialize), for code that has no reference to the add-in.
        /// </summary>
        internal static Microsoft.Office.Interop.Outlook.Application m_Application;

        internal static IRibbonUI m_Ribbon;

        #endregion

        #region constructor

        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

        #endregion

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
