/*
 * Tests cover two parts of the directory code. One is SortableObservableCollection.Sort, which is
 * checked through the final order and through the CollectionChanged actions it raises. The other
 * is the mapping from telephony flags to a TelehonyPresenceState. That mapping is called on a
 * Contact whose constructor never ran, so its result can depend only on the TelephonyPresence
 * passed in.
 */
namespace Clients.Tests.CalriRo
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using global::CalriRo;
    using DesktopIntegration.Adapter;
    using Xunit;

    /// <summary>
    /// The directory side that runs without WPF: the contact lists' in-place sort and the telephony presence
    /// shown for a contact.
    /// </summary>
    public class DirectoryTests
    {
        #region Sortable collection

        [Fact]
        public void SortReordersTheListInPlaceWithMoves()
        {
            // The key lowercases each name, so "alice" sorts first even though ordinal order would
            // put "Bob" and "Carol" before it.
            var list = new SortableObservableCollection<string>(new List<string> { "Carol", "alice", "Bob" });
            var changes = new List<NotifyCollectionChangedAction>();
            // The handler is attached after construction, so only changes made by the two Sort
            // calls are recorded.
            list.CollectionChanged += (s, e) => changes.Add(e.Action);

            list.Sort(n => n.ToLowerInvariant(), ListSortDirection.Ascending);
            Assert.Equal(new[] { "alice", "Bob", "Carol" }, list);
            list.Sort(n => n.ToLowerInvariant(), ListSortDirection.Descending);
            Assert.Equal(new[] { "Carol", "Bob", "alice" }, list);
            // Every recorded action must be Move, meaning the sort reorders the existing items
            // instead of resetting the list or removing and re-adding items.
            Assert.All(changes, a => Assert.Equal(NotifyCollectionChangedAction.Move, a));
        }

        [Fact]
        public void SortTakesTheOrderOfAGivenComparer()
        {
            var list = new SortableObservableCollection<string>(new[] { "b", "A", "c" });
            // With the identity key, the ordinal comparer alone sets the order: 'A' (65) comes
            // before 'b' (98) and 'c' (99).
            list.Sort(n => n, StringComparer.Ordinal);
            Assert.Equal(new[] { "A", "b", "c" }, list);
        }

        #endregion

        #region Telephony presence

        [Fact]
        public void IdlePhoneIsAvailableAndOffHookPhoneBusy()
        {
            // On hook and online gives AVAILABLE. Off hook gives BUSY even though do-not-disturb
            // is on.
            Assert.Equal(TelehonyPresenceState.AVAILABLE, Presence(new TelephonyPresence { inservice = true, onhook = true, online = true }));
            Assert.Equal(TelehonyPresenceState.BUSY, Presence(new TelephonyPresence { inservice = true, onhook = false, dndon = true }));
        }

        /// <summary>
        /// None of the rows sets online, so it stays false. Row 1 is on hook with DND and gives
        /// OFFLINE, row 2 adds ringing and gives RINGING, and rows 3 and 4 are out of service and
        /// give LOGGEDOFF whatever the ringing or forwarding.
        /// </summary>
        [Theory]
        [InlineData(true, true, false, true, null, TelehonyPresenceState.OFFLINE)]
        [InlineData(true, true, true, true, null, TelehonyPresenceState.RINGING)]
        [InlineData(false, true, true, false, null, TelehonyPresenceState.LOGGEDOFF)]
        [InlineData(false, true, false, false, "5559876", TelehonyPresenceState.LOGGEDOFF)]
        public void DoNotDisturbRingingAndOutOfServiceOverrideTheIdleState(bool inservice, bool onhook, bool ringing, bool dnd, string fwdTo, TelehonyPresenceState expected)
        {
            // fwdon is derived from fwdTo, so a row with a forward target always has forwarding
            // switched on.
            var presence = new TelephonyPresence { inservice = inservice, onhook = onhook, ringing = ringing, dndon = dnd, fwdon = fwdTo != null, fwdTo = fwdTo };
            Assert.Equal(expected, Presence(presence));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Contact's mapping of the telephony flags; Contact's constructor reaches the WPF panel, which Mono
        /// cannot load, and the mapping reads nothing it sets.
        /// </summary>
        private static TelehonyPresenceState Presence(TelephonyPresence presence)
        {
            // The object is allocated with every field at its default value and no constructor
            // code run.
            var contact = (Contact)FormatterServices.GetUninitializedObject(typeof(Contact));
            return contact.SetContactTelephonyPresence(presence);
        }

        #endregion
    }
}
