// Stand-in for Office command bars (Microsoft.Office.Core _CommandBars, CommandBarControl, CommandBarButton):
// plain objects; executing a control runs its command, a button raises Click first.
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
        public const int NewAppointmentId = 1106;

        internal _CommandBars(NameSpace session)
        {
            this.Controls.Add(new CommandBarControl(NewAppointmentId, () => new AppointmentItem(session).Display()));
        }

        /// <summary>
        /// Gets the controls, built-in and added.
        /// </summary>
        public List<CommandBarControl> Controls { get; } = new List<CommandBarControl>();

        /// <summary>
        /// Finds a control by id or tag; null when none matches.
        /// </summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible)
        {
            return this.Controls.Find(c => (Id is int && c.Id == (int)Id) || (Tag is string && c.Tag == (string)Tag));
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

        public int Id { get; private set; }

        public string Tag { get; set; }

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
