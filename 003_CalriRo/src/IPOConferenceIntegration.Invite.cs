using System;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace CalriRo
{
    /// <summary>
    /// The invitation text of a conference meeting: written at the end of the meeting's body, in
    /// the form ParseGaldeviaInvite reads back, and taken out again on removal.
    /// </summary>
    public partial class IPOConferenceIntegration
    {
        /// <summary>
        /// Appends the invitation (audio numbers, participant code, web conference address) to the
        /// document. False when the details hold nothing to invite with, or there is no document.
        /// </summary>
        public bool ComposeInviteText(Word.Document document, ConferenceDetails conferenceDetails)
        {
            string inviteText = BuildInviteText(conferenceDetails);
            if (document == null || inviteText.Length == 0)
            {
                return false;
            }
            document.Content.InsertAfter(inviteText);
            return true;
        }

        /// <summary>
        /// Takes the conference tags off the appointment and the invitation its tags describe out of
        /// its body.
        /// </summary>
        public void RemoveGaldeviaAppointment(AppointmentItem appointmentItem)
        {
            if (appointmentItem == null)
            {
                return;
            }
            try
            {
                // The text is built again from the tagged values, so it is read before the tags go.
                string inviteText = BuildInviteText(new ConferenceDetails(GetGaldeviaInviteInfo(appointmentItem)));
                if (inviteText.Length > 0 && !string.IsNullOrEmpty(appointmentItem.Body) && appointmentItem.Body.Contains(inviteText))
                {
                    appointmentItem.Body = appointmentItem.Body.Replace(inviteText, string.Empty);
                }
                UnTagGaldeviaAppointment(appointmentItem);
            }
            catch (System.Exception exp)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("RemoveGaldeviaAppointment", "Exception occured while removing IPO Conference.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
            }
        }

        /// <summary>
        /// The invitation lines: the header, one "name: number" line per audio number, then the
        /// participant code and the web address each after its label. Empty without numbers and
        /// web address.
        /// </summary>
        private string BuildInviteText(ConferenceDetails conferenceDetails)
        {
            StringBuilder text = new StringBuilder();
            foreach (AudioAccessNumber number in conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers)
            {
                if (!string.IsNullOrEmpty(number.AudioNumber))
                {
                    text.Append(number.Name + ":" + TAB + number.AudioNumber + Environment.NewLine);
                }
            }
            if (!string.IsNullOrEmpty(conferenceDetails.ParticipantWebConferenceUrl))
            {
                text.Append("Participant Code:" + Environment.NewLine + conferenceDetails.ParticipantCode + Environment.NewLine);
                text.Append("Collaboration Agent:" + Environment.NewLine + conferenceDetails.ParticipantWebConferenceUrl + Environment.NewLine);
            }
            if (text.Length == 0)
            {
                return string.Empty;
            }
            return Environment.NewLine + "You have been invited to a Conference Call:" + Environment.NewLine + text;
        }
    }
}
