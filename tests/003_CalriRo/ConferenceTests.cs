/*
 * Tests drive the add-in's conference code against an in-memory Outlook application. Each test
 * builds appointments and exposes them to the add-in through a selection, an inspector or the
 * active explorer, the contexts a ribbon call can carry. The dial-menu tests parse the XML that
 * GetConferenceNumber returns and compare the button tags. The ribbon-action tests check which
 * appointment GetAppointmentItem resolves. The invite tests reach the private body parser by
 * reflection. All helpers share the one explorer of the outlook field, so each Selected call
 * replaces the selection left by the previous one.
 */
namespace Clients.Tests.CalriRo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using global::CalriRo;
    using Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Xunit;

    /// <summary>
    /// The conference side of the add-in that runs without WPF: the dial menu built from a meeting's
    /// location, the appointment a ribbon action works on, the invitation read back from a meeting's
    /// body, and the invite rule. Outlook is the Office stand-in's in-memory one.
    /// </summary>
    public class ConferenceTests
    {
        private const string Header = "You have been invited to a Conference Call:";

        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own application,
        /// items and explorer selection.
        /// </summary>
        private readonly Outlook.Application outlook = new Outlook.Application();

        #region Dial menu of a meeting location

        [Fact]
        public void DialMenuOffersEachNumberOfTheSelectedMeetingsLocation()
        {
            // Both numbers are expected in the order they appear, and the international one keeps
            // its plus sign, brackets and spaces.
            Assert.Equal(new[] { "5551234", "+44 (20) 7946 0018" }, this.DialMenu(this.Selected(this.Appointment("Bridge 5551234, DID +44 (20) 7946 0018"))));
        }

        [Fact]
        public void DialMenuOfAMeetingRequestReadsItsAppointmentAndDropsRepeatedNumbers()
        {
            // The request wraps an appointment, so the menu has to reach the location through it;
            // 5551234 appears twice but is expected to give a single button.
            var request = new Outlook.MeetingItem(this.Appointment("Dial 5551234; from abroad 5551234"));
            Assert.Equal(new[] { "5551234" }, this.DialMenu(this.Selected(request)));
        }

        [Fact]
        public void DialMenuIsEmptyWithoutASingleMeetingWithNumbers()
        {
            // The three cases are a location without digits, two selected appointments that each
            // have a number, and an appointment passed directly instead of inside a selection.
            Assert.Empty(this.DialMenu(this.Selected(this.Appointment("Room 3"))));
            Assert.Empty(this.DialMenu(this.Selected(this.Appointment("5551234"), this.Appointment("5559876"))));
            Assert.Empty(this.DialMenu(this.Appointment("5551234")));
        }

        #endregion

        #region Appointment of a ribbon action

        [Fact]
        public void RibbonActionWorksOnTheAppointmentOfItsInspectorOrSelection()
        {
            var integration = new IPOConferenceIntegration();
            var appointment = this.Appointment("Room 3");

            Assert.Same(appointment, integration.GetAppointmentItem(appointment.GetInspector));
            Assert.Same(appointment, integration.GetAppointmentItem(this.Selected(appointment)));
            Assert.Same(appointment, integration.GetAppointmentItem(this.outlook.ActiveExplorer()));
        }

        [Fact]
        public void RibbonActionHasNoAppointmentForSeveralItemsOrAMail()
        {
            var integration = new IPOConferenceIntegration();

            // A null context is expected to give null rather than throw.
            Assert.Null(integration.GetAppointmentItem(this.Selected(this.Appointment("A"), this.Appointment("B"))));
            Assert.Null(integration.GetAppointmentItem(((Outlook.MailItem)this.outlook.CreateItem(Outlook.OlItemType.olMailItem)).GetInspector));
            Assert.Null(integration.GetAppointmentItem(null));
        }

        #endregion

        #region Invitation in a received meeting's body

        [Fact]
        public void ReadsParticipantCodeAndWebAddressFromAReceivedInvite()
        {
            // Between the label and 1234 there is an empty line and a spaces-only line, which must
            // be skipped; the text before the header and the Audio Bridge line are not part of the
            // result.
            var body = "Agenda first.\r\n" + Header + "\r\nAudio Bridge:\t5551234\r\nParticipant Code:\r\n\r\n  \r\n1234\r\nCollaboration Agent:\r\nhttps://conf.example/meet\r\n";
            Assert.Equal(Tuple.Create("1234", "https://conf.example/meet"), Parse(body));
        }

        [Fact]
        public void ParticipantCodeWithoutCollaborationAgentIsKept()
        {
            // Here the value follows the label on the same line after a tab, and lines end with a
            // bare \n; the missing web address is expected as an empty string, not null.
            Assert.Equal(Tuple.Create("1234", ""), Parse(Header + "\nParticipant Code:\t1234\nSee you."));
        }

        [Fact]
        public void BodyWithoutInviteHeaderOrValuesGivesNothing()
        {
            // Parse(null) passes a null body through Invoke; all three cases are expected to give
            // two empty strings.
            Assert.Equal(Tuple.Create("", ""), Parse(null));
            Assert.Equal(Tuple.Create("", ""), Parse("Participant Code:\r\n1234\r\nCollaboration Agent:\r\nhttps://conf.example/meet"));
            Assert.Equal(Tuple.Create("", ""), Parse(Header + "\r\nParticipant Code:\r\n"));
        }

        [Fact]
        public void InviteIsUsableWithAnAudioBridgeOrAWebAddress()
        {
            // Either an audio bridge or a web address alone is enough. The third case has a DID
            // and a participant code but a whitespace-only bridge, and it is expected to be
            // invalid.
            Assert.True(new GaldeviaInviteInfo { AudioBridge = "5551234" }.IsValid());
            Assert.True(new GaldeviaInviteInfo { ParticipantWebCollabUrl = "https://conf.example/meet" }.IsValid());
            Assert.False(new GaldeviaInviteInfo { AudioBridge = " ", DID = "5559876", ParticipantCode = "1234" }.IsValid());
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The private parser the add-in reads a non-tagged meeting's body with; its caller logs through the
        /// WPF panel, which Mono cannot load.
        /// </summary>
        private static Tuple<string, string> Parse(string body)
        {
            // GetMethod looks the method up by name, so after a rename it returns null and the
            // Invoke on the next line throws NullReferenceException.
            MethodInfo parse = typeof(IPOConferenceIntegration).GetMethod("ParseGaldeviaInvite", BindingFlags.NonPublic | BindingFlags.Instance);
            return (Tuple<string, string>)parse.Invoke(new IPOConferenceIntegration(), new object[] { body });
        }

        private Outlook.AppointmentItem Appointment(string location)
        {
            var item = (Outlook.AppointmentItem)this.outlook.CreateItem(Outlook.OlItemType.olAppointmentItem);
            item.Location = location;
            return item;
        }

        private Outlook.Selection Selected(params object[] items)
        {
            Outlook.Explorer explorer = this.outlook.ActiveExplorer();
            // Clearing first makes the selection exactly the given items rather than adding them
            // to an earlier selection.
            explorer.ClearSelection();
            foreach (object item in items)
            {
                explorer.AddToSelection(item);
            }
            return explorer.Selection;
        }

        /// <summary>
        /// The tags of the buttons the ribbon's dynamic menu gets; a button dials its tag.
        /// </summary>
        private IEnumerable<string> DialMenu(object context)
        {
            // The context is handed to the ribbon control as Outlook would hand it. The returned
            // XML is a root element whose child elements are the buttons, and trailing spaces are
            // trimmed from each tag before the tags are compared.
            string xml = new CustomContextMenu(this.outlook).GetConferenceNumber(new RibbonControl(null, context));
            return XElement.Parse(xml).Elements().Select(b => ((string)b.Attribute("tag")).TrimEnd(' '));
        }

        #endregion
    }
}
