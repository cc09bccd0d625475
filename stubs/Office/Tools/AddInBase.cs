// Stand-in for the VSTO add-in runtime (Microsoft.Office.Tools AddInBase, ICachedDataProvider, CustomTaskPane,
// CustomTaskPaneCollection): the add-in base class the host starts and stops, raising Startup and Shutdown, and
// holding the add-in's custom task panes, each shown in a window of its own while visible.
namespace Microsoft.Office.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Microsoft.Office.Core;

    /// <summary>
    /// Base of an add-in; the host calls Initialize, CreateRibbonExtensibilityObject, InitializeDataBindings and
    /// FinishInitialization when it starts the add-in, and OnShutdown when it stops it.
    /// </summary>
    public class AddInBase
    {
        #region Events

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the host of cached data; this host keeps none, so it is null.
        /// </summary>
        public object DataHost
        {
            get { return null; }
        }

        public CustomTaskPaneCollection CustomTaskPanes { get; set; }

        /// <summary>
        /// Gets or sets the host application that loaded the add-in.
        /// </summary>
        internal object Host { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Marks the start of initialization; nothing is deferred here.
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// Marks the end of initialization.
        /// </summary>
        public void EndInit()
        {
        }

        /// <summary>
        /// Returns a host object by its cookie; the host offers "Application".
        /// </summary>
        public T GetHostItem<T>(Type type, string primaryCookie)
        {
            if (primaryCookie != "Application" || !type.IsInstanceOfType(this.Host))
            {
                throw new ArgumentException("No host item " + primaryCookie + " of type " + type);
            }
            return (T)this.Host;
        }

        /// <summary>
        /// Raises Startup.
        /// </summary>
        protected void OnStartup()
        {
            if (this.Startup != null)
            {
                this.Startup(this, EventArgs.Empty);
            }
        }

        protected internal virtual void Initialize()
        {
        }

        protected internal virtual void InitializeDataBindings()
        {
        }

        protected internal virtual void FinishInitialization()
        {
        }

        protected internal virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        /// <summary>
        /// Raises Shutdown.
        /// </summary>
        protected internal virtual void OnShutdown()
        {
            if (this.Shutdown != null)
            {
                this.Shutdown(this, EventArgs.Empty);
            }
        }

        #endregion
    }

    /// <summary>
    /// Cached data of a document-level host; never offered by this host.
    /// </summary>
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }

        void FillCachedData(object host);

        void StartCaching(object host, string memberName);

        void StopCaching(object host, string memberName);

        bool IsCached(object host, string memberName);

        bool NeedsFill(object host, string memberName);
    }

    /// <summary>
    /// The custom task panes of an add-in.
    /// </summary>
    public class CustomTaskPaneCollection : List<CustomTaskPane>, IDisposable
    {
        internal CustomTaskPaneCollection()
        {
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Creates a hidden pane showing the control.
        /// </summary>
        public CustomTaskPane Add(UserControl control, string title)
        {
            CustomTaskPane pane = new CustomTaskPane(control, title);
            this.Add(pane);
            return pane;
        }

        /// <summary>
        /// Disposes every pane and empties the collection.
        /// </summary>
        public void Dispose()
        {
            this.ForEach(p => p.Dispose());
            this.Clear();
        }
    }

    /// <summary>
    /// A task pane showing a control; here a window of the pane's width stands in for the docked pane, so the control
    /// is created and loads when the pane is first shown. Closing the window hides the pane.
    /// </summary>
    public class CustomTaskPane : IDisposable
    {
        private readonly UserControl control;

        private readonly string title;

        private bool visible;

        private Form window;

        internal CustomTaskPane(UserControl control, string title)
        {
            this.control = control;
            this.title = title;
            this.Width = control.Width;
        }

        public int Width { get; set; }

        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    this.ShowWindow(value);
                }
            }
        }

        /// <summary>
        /// Disposes the window, and with it the control.
        /// </summary>
        public void Dispose()
        {
            if (this.window != null)
            {
                this.window.Dispose();
            }
            this.control.Dispose();
        }

        private void ShowWindow(bool show)
        {
            if (this.window == null)
            {
                this.window = new Form();
                this.window.Text = this.title;
                this.control.Dock = DockStyle.Fill;
                this.window.Controls.Add(this.control);
                this.window.FormClosing += (sender, e) =>
                {
                    if (e.CloseReason == CloseReason.UserClosing)
                    {
                        e.Cancel = true;
                        this.Visible = false;
                    }
                };
            }
            this.window.Width = this.Width;
            this.window.Visible = show;
        }
    }
}
