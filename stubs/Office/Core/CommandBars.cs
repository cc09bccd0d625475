// Stand-in for Office command bars (Microsoft.Office.Core _CommandBars, CommandBar, CommandBarControls,
// CommandBarControl, CommandBarButton, MsoBarPosition, MsoControlType): plain objects; executing a control runs its
// command, a button raises Click first.
namespace Microsoft.Office.Core
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The command bar controls of an explorer.
    /// </summary>
    public class _CommandBars
    {
        /// <summary>
        /// The id of the built-in command that opens a new appointment.
        /// </summary>
        private const int NewAppointmentId = 1106;

        /// <summary>
        /// The built-in controls.
        /// </summary>
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        internal _CommandBars(NameSpace session)
        {
            this.controls.Add(new CommandBarControl(NewAppointmentId, () => new AppointmentItem(session).Display()));
        }

        /// <summary>
        /// Adds a command bar; position, menu bar and temporary make no difference here.
        /// </summary>
        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            return new CommandBar();
        }

        /// <summary>
        /// Finds a control by id or tag; null when none matches.
        /// </summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible)
        {
            return this.controls.Find(c => (Id is int && c.Id == (int)Id) || (Tag is string && c.Tag == (string)Tag));
        }
    }

    public enum MsoBarPosition
    {
        msoBarTop
    }

    public enum MsoControlType
    {
        msoControlButton
    }

    /// <summary>
    /// A toolbar or menu: a shown or hidden list of controls.
    /// </summary>
    public class CommandBar
    {
        internal CommandBar()
        {
        }

        public CommandBarControls Controls { get; } = new CommandBarControls();

        public bool Visible { get; set; }
    }

    /// <summary>
    /// The controls of a command bar.
    /// </summary>
    public class CommandBarControls : List<CommandBarControl>
    {
        internal CommandBarControls()
        {
        }

        /// <summary>
        /// Adds a custom button (id 1) without a command; the other arguments make no difference here.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarButton button = new CommandBarButton(1, null);
            this.Add(button);
            return button;
        }
    }

    /// <summary>
    /// A command bar control.
    /// </summary>
    public class CommandBarControl
    {
        private readonly Action command;

        public CommandBarControl(int id, Action command)
        {
            this.Id = id;
            this.command = command;
        }

        internal int Id { get; private set; }

        public string Tag { get; set; }

        public string Caption { get; set; }

        /// <summary>
        /// Runs the control's command.
        /// </summary>
        public virtual void Execute()
        {
            if (this.command != null)
            {
                this.command();
            }
        }
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    /// <summary>
    /// A button: executing it raises Click, then runs its command unless a handler cancelled it.
    /// </summary>
    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(int id, Action command)
            : base(id, command)
        {
        }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public stdole.IPictureDisp Picture { get; set; }

        public override void Execute()
        {
            bool cancelDefault = false;
            if (this.Click != null)
            {
                this.Click(this, ref cancelDefault);
            }
            if (!cancelDefault)
            {
                base.Execute();
            }
        }
    }
}
