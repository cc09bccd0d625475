using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace CalriRo
{
    /// <summary>
    /// Small tool dialog that asks for the subject and account code of the next call: it
    /// hosts UserControlCallDetails and closes when OK or close is pressed.
    /// </summary>
    public class WindowCallDetails : Form
    {
        /// <summary>
        /// Handlers receive the subject first and the account code second.
        /// </summary>
        public delegate void ButtonPressedEvent(string subjectOfCall, string accountCode);
        public event ButtonPressedEvent CallDetailsUpdatedEvent;

        public WindowCallDetails(string subjectOfCall, string accountCode)
        {
            UserControlCallDetails details = new UserControlCallDetails();
            details.txtSubjectofCall.Text = subjectOfCall;
            details.txtAcctCode.Text = accountCode;
            details.CallDetailsUpdatedEvent += delegate(string subject, string code)
            {
                if (this.CallDetailsUpdatedEvent != null)
                {
                    this.CallDetailsUpdatedEvent(subject, code);
                }
                this.Close();
            };
            details.CallDetailsCloseEvent += this.Close;

            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.ClientSize = new System.Drawing.Size(260, 100);
            this.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = details });
        }
    }
}
