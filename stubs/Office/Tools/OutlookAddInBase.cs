// Stand-in for the VSTO Outlook add-in runtime (Microsoft.Office.Tools.Outlook OutlookAddInBase, Factory;
// Microsoft.Office.Tools.Ribbon RibbonCollectionBase, RibbonFactory;
// Microsoft.VisualStudio.Tools.Applications.Runtime StartupObjectAttribute).
namespace Microsoft.Office.Tools.Outlook
{
    using System;
    using Microsoft.Office.Tools.Ribbon;

    /// <summary>
    /// Base of an Outlook add-in; Application is the Outlook that loaded it.
    /// </summary>
    public class OutlookAddInBase : AddInBase
    {
        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
        }

        public Microsoft.Office.Interop.Outlook.Application Application { get; set; }
    }

    /// <summary>
    /// Creates the runtime objects of an add-in.
    /// </summary>
    public class Factory
    {
        public RibbonFactory GetRibbonFactory()
        {
            return new RibbonFactory();
        }

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object host, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>
    /// Creates ribbon objects.
    /// </summary>
    public class RibbonFactory
    {
        internal RibbonFactory()
        {
        }
    }

    /// <summary>
    /// Base of an add-in's ribbon collection; this host has one set of ribbons for every window.
    /// </summary>
    public class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
        }

        protected T GetRibbonContextCollection<T>(object context)
            where T : RibbonCollectionBase
        {
            return (T)this;
        }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    using System;

    /// <summary>
    /// Marks the class the runtime starts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order)
        {
        }
    }
}
