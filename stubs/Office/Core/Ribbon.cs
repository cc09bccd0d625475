// Stand-in for the Office ribbon (Microsoft.Office.Core IRibbonExtensibility, IRibbonUI, IRibbonControl): the
// interfaces an add-in implements and receives, and plain objects for the ribbon UI and its controls.
namespace Microsoft.Office.Core
{
    using System.Reflection;
    using System.Xml.Linq;

    /// <summary>
    /// Implemented by an add-in to hand its ribbon XML to the host.
    /// </summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>
    /// The loaded ribbon, handed to the add-in's onLoad callback.
    /// </summary>
    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
    }

    /// <summary>
    /// The control a ribbon callback is called for.
    /// </summary>
    public interface IRibbonControl
    {
        string Tag { get; }

        object Context { get; }
    }

    /// <summary>
    /// A loaded ribbon. Nothing is drawn here, so an invalidated control has nothing to draw again.
    /// </summary>
    public class RibbonUI : IRibbonUI
    {
        public void InvalidateControl(string ControlID)
        {
        }

        /// <summary>
        /// Asks the add-in for the XML of a ribbon and calls the onLoad callback the XML names.
        /// </summary>
        public static void Load(IRibbonExtensibility extensibility, string ribbonID)
        {
            string customUI = extensibility.GetCustomUI(ribbonID);
            if (!string.IsNullOrEmpty(customUI))
            {
                string onLoad = (string)XDocument.Parse(customUI).Root.Attribute("onLoad");
                if (onLoad != null)
                {
                    extensibility.GetType().InvokeMember(onLoad, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                        null, extensibility, new object[] { new RibbonUI() });
                }
            }
        }
    }

    /// <summary>
    /// A ribbon control as passed to callbacks.
    /// </summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string tag, object context)
        {
            this.Tag = tag;
            this.Context = context;
        }

        public string Tag { get; private set; }

        public object Context { get; private set; }
    }

    /// <summary>
    /// The contact card a context menu was opened on.
    /// </summary>
    public interface IMsoContactCard
    {
        MsoContactCardAddressType AddressType { get; }

        string Address { get; }
    }

    public enum MsoContactCardAddressType
    {
        msoContactCardAddressTypeOutlook = 1
    }
}
