using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// The hover card of a directory contact: avatar, presence text, status message and the
    /// contact's recent calls and voicemails (count and last time of each kind).
    /// </summary>
    public partial class UserControlPresencePop : UserControl
    {
        public UserControlPresencePop()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the contact's history again from the current call and voicemail logs.
        /// </summary>
        public void UpdateCommunicationHistory()
        {
            Contact contact = this.gridDetails.DataContext as Contact;
            if (contact == null)
            {
                return;
            }
            try
            {
                CallHistory history = contact.RecentCommunication;
                this.textIncoming.Text = Describe(history.IncomingCalls, history.LastIncomingCall);
                this.textOutgoing.Text = Describe(history.OutgoingCalls, history.LastOutgoingCall);
                this.textMissed.Text = Describe(history.MissedCalls, history.LastMissedCall);
                this.textVoicemail.Text = Describe(history.VM, history.LastVM);
            }
            catch (System.Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateCommunicationHistory", "Error while reading the communication history", new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }

        private static string Describe(int count, string last)
        {
            return string.IsNullOrEmpty(last) ? count.ToString() : count + " (" + last + ")";
        }
    }
}
