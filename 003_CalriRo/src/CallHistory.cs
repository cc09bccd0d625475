/*
 * Summarises one directory contact's recent activity: counts and latest times for incoming,
 * outgoing and missed calls and for voice messages. The constructor does all the work in one pass
 * over the shared call log and one pass over the voice message log, both read from the
 * UserControlMain singleton, so those logs must already be filled when it runs. A log entry counts
 * for the contact when its number ends with any non-empty work, home, mobile or other phone of the
 * contact. Latest times are turned into short culture-dependent labels by FormatDateTime. The
 * properties then just expose the stored results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace CalriRo
{
    public class CallHistory
    {
        /// <summary>
        /// The Last* fields stay null when no matching entry was found, while the matching count
        /// fields stay zero, so callers should expect null labels for contacts with no history.
        /// </summary>
        private string _lastIncomingCall;
        private int _incomingCalls;
        private int _outgoingCalls;
        private string _lastOutgoingCall;
        
        private string _lastMissedCall;
        private int _missedCalls;

        private string _lastVM;
        private int _VM;

        /// <summary>
        /// Results are a snapshot taken at construction: later changes to the logs are not seen
        /// unless a new instance is built, which Contact.RecentCommunication does on every read.
        /// </summary>
        public CallHistory(directoryContact contact)
        {
            List<callLogEntry> callLog = UserControlMain.GetInstance().callLog;
            List<DateTime> incoming = new List<DateTime>();
            List<DateTime> outgoing = new List<DateTime>();
            List<DateTime> missed = new List<DateTime>();

            int noOfIncomingCall = 0;
            int noOfOutgoingCall = 0;
            int noOfMissedCall = 0;

            foreach (callLogEntry entry in callLog)
            {
                // Each call type uses the same suffix test against the four phone fields, so a
                // stored extension of 1234 also matches a dialback number such as 5551234; empty
                // phone fields are skipped so an empty suffix cannot match every entry.
                if (entry.call_type == callType.INCOMING)
                {
                    if ((!string.IsNullOrEmpty(contact.workPhone) && entry.dialback_number.EndsWith(contact.workPhone)) ||
                        (!string.IsNullOrEmpty(contact.homePhone) && entry.dialback_number.EndsWith(contact.homePhone)) ||
                        (!string.IsNullOrEmpty(contact.mobilePhone) && entry.dialback_number.EndsWith(contact.mobilePhone)) ||
                        (!string.IsNullOrEmpty(contact.otherPhone) && entry.dialback_number.EndsWith(contact.otherPhone)))
                    {
                        incoming.Add(entry.call_timestamp);
                        // Counts add number_of_calls rather than one per entry, so a single log
                        // entry with number_of_calls 3 adds 3 to the total but only one timestamp
                        // to the list.
                        noOfIncomingCall += entry.number_of_calls;
                    }
                }
                else if (entry.call_type == callType.OUTGOING)
                {
                    if ((!string.IsNullOrEmpty(contact.workPhone) && entry.dialback_number.EndsWith(contact.workPhone)) ||
                       (!string.IsNullOrEmpty(contact.homePhone) && entry.dialback_number.EndsWith(contact.homePhone)) ||
                       (!string.IsNullOrEmpty(contact.mobilePhone) && entry.dialback_number.EndsWith(contact.mobilePhone)) ||
                       (!string.IsNullOrEmpty(contact.otherPhone) && entry.dialback_number.EndsWith(contact.otherPhone)))
                    {
                        outgoing.Add(entry.call_timestamp);
                        noOfOutgoingCall += entry.number_of_calls;
                    }
                }
                else if (entry.call_type == callType.MISSED || entry.call_type == callType.ABANDONED)
                {
                    if ((!string.IsNullOrEmpty(contact.workPhone) && entry.dialback_number.EndsWith(contact.workPhone)) ||
                       (!string.IsNullOrEmpty(contact.homePhone) && entry.dialback_number.EndsWith(contact.homePhone)) ||
                       (!string.IsNullOrEmpty(contact.mobilePhone) && entry.dialback_number.EndsWith(contact.mobilePhone)) ||
                       (!string.IsNullOrEmpty(contact.otherPhone) && entry.dialback_number.EndsWith(contact.otherPhone)))
                    {
                        missed.Add(entry.call_timestamp);
                        noOfMissedCall += entry.number_of_calls;
                    }
                }
            }

            // Max picks the most recent timestamp; the guard is needed because Max throws on an
            // empty list, and leaving the field unset is what makes the label null.
            if (incoming.Count > 0)
            {
                _lastIncomingCall = FormatDateTime(incoming.Max());
            }
            _incomingCalls = noOfIncomingCall;
            if (outgoing.Count > 0)
            {
                _lastOutgoingCall = FormatDateTime(outgoing.Max());
            }
            _outgoingCalls = noOfOutgoingCall;
            if (missed.Count > 0)
            {
                _lastMissedCall = FormatDateTime(missed.Max());
            }
            _missedCalls = noOfMissedCall;

            // VM Messsages
            List<DateTime> vm = new List<DateTime>();

            // Voice messages are matched with the same suffix rule but against the sender device
            // value, and their times arrive packed in an Int64 that must be unpacked first.
            foreach (AVMsnapshotData msgHdr in UserControlMain.GetInstance().voiceMessageLog)
            {
                if ((!string.IsNullOrEmpty(contact.workPhone) && msgHdr.senderDevice.Value.EndsWith(contact.workPhone)) ||
                    (!string.IsNullOrEmpty(contact.homePhone) && msgHdr.senderDevice.Value.EndsWith(contact.homePhone)) ||
                    (!string.IsNullOrEmpty(contact.mobilePhone) && msgHdr.senderDevice.Value.EndsWith(contact.mobilePhone)) ||
                    (!string.IsNullOrEmpty(contact.otherPhone) && msgHdr.senderDevice.Value.EndsWith(contact.otherPhone)))
                {
                    vm.Add(ConvertBinaryTimeToDateTime(msgHdr.dateTime));
                }
            }

            if (vm.Count > 0)
            {
                _lastVM = FormatDateTime(vm.Max());
            }
            // Unlike the call counts, the voice message count is one per matching message header,
            // not a sum of any per-entry count.
            _VM = vm.Count;
        }

        /// <summary>
        /// Unpacks a timestamp stored one field per byte: bits 32 to 39 hold the year as an offset
        /// from 2000, then month, day, hour and minute in the lower four bytes; the top three bytes
        /// are ignored and seconds are always zero. For example, a month byte of 0x03 and a minute
        /// byte of 0x1E give month 3 and minute 30.
        /// </summary>
        private DateTime ConvertBinaryTimeToDateTime(Int64 packedTime)
        {
            int year = (int)((packedTime & 0x000000FF00000000) >> 32) + 2000;
            int month = (int)((packedTime & 0x00000000FF000000) >> 24);
            int day = (int)((packedTime & 0x0000000000FF0000) >> 16);
            int hour = (int)((packedTime & 0x000000000000FF00) >> 8);
            int minute = (int)(packedTime & 0x00000000000000FF);
            // The DateTime constructor throws ArgumentOutOfRangeException if any byte is out of
            // range, such as a month byte of zero, and nothing in this class catches it, so the
            // exception leaves the CallHistory constructor.
            return new DateTime(year, month, day, hour, minute, 0);
        }

        public class VMObject
        {
            public DateTime stamp;
            public VMObject(DateTime time)
            {
                stamp = time;
            }
        }

        /// <summary>
        /// Builds a short "day month time" label for the current culture. On any exception it falls
        /// back to the plain DateTime.ToString() kept in formatted.
        /// </summary>
        private string FormatDateTime(DateTime time)
        {
            string formatted = time.ToString();
            try
            {
                string display = string.Empty;
                string dayPart = string.Empty;
                string monthPart = string.Empty;

                // The zh-CN branch assumes the month-day pattern starts with the month number plus
                // one character, followed by the day number plus one character; it slices those
                // pieces by the digit lengths of the month and day and puts the month first.
                if (Thread.CurrentThread.CurrentCulture.Name == "zh-CN")
                {
                    dayPart = time.ToString("M", CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentCulture.Name)).Substring(time.Month.ToString().Length + 1, time.Day.ToString().Length + 1);
                    monthPart = time.ToString("M", CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentCulture.Name)).Substring(0, time.Month.ToString().Length + 1);
                    display = monthPart + " " + dayPart;
                }
                else
                {
                    // Every other culture puts the day first, passing its text through
                    // Utility.AddLeadingChar with "0" and 2, and de-DE appends a dot to it.
                    dayPart = Utility.AddLeadingChar(time.Day.ToString(), "0", 2);
                    if (Thread.CurrentThread.CurrentCulture.Name == "de-DE")
                    {
                        dayPart += ".";
                    }
                    // The month name is taken from the culture's month-day pattern with digits
                    // removed, then the " de " separator and all spaces are stripped so only the
                    // month text remains.
                    monthPart = Utility.RemoveDigits(time.ToString("M", CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentCulture.Name))).Replace(" de ", "").Replace(" ", "");
                    if (Thread.CurrentThread.CurrentCulture.Name == "sv-SE")
                    {
                        // For sv-SE the first three characters of what is left are dropped; a
                        // remainder shorter than three characters makes Substring throw, which the
                        // catch below turns into the plain fallback text.
                        monthPart = monthPart.Substring(3, monthPart.Length - 3);
                    }
                    // Month text longer than three characters is cut to three; for de-DE a leading
                    // dot left from the pattern is skipped first, and Substring(1, 3) is in range
                    // because the length is at least four here.
                    if (monthPart.Length > 3)
                    {
                        if (Thread.CurrentThread.CurrentCulture.Name == "de-DE" && monthPart.StartsWith("."))
                        {
                            monthPart = monthPart.Substring(1, 3);
                        }
                        else
                        {
                            monthPart = monthPart.Substring(0, 3);
                        }
                    }
                    display = dayPart + " " + monthPart;
                }

                // The long time pattern of the current culture is appended, so the result reads as
                // day, month and then time, or month, day and then time for zh-CN.
                formatted = display + " " + time.ToString("T", CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentCulture.Name));
            }
            catch { }

            return formatted;
        }

        /// <summary>
        /// The property setters let callers overwrite the computed values; nothing here recomputes
        /// them or raises change notifications.
        /// </summary>
        public string LastIncomingCall
        {
            get { return _lastIncomingCall; }
            set { _lastIncomingCall = value; }
        }


        public int IncomingCalls
        {
            get { return _incomingCalls; }
            set { _incomingCalls = value; }
        }

        public int OutgoingCalls
        {
            get { return _outgoingCalls; }
            set { _outgoingCalls = value; }
        }

        public string LastOutgoingCall
        {
            get { return _lastOutgoingCall; }
            set { _lastOutgoingCall = value; }
        }

        public string LastMissedCall
        {
            get { return _lastMissedCall; }
            set { _lastMissedCall = value; }
        }

        public int MissedCalls
        {
            get { return _missedCalls; }
            set { _missedCalls = value; }
        }

        public string LastVM
        {
            get { return _lastVM; }
            set { _lastVM = value; }
        }

        public int VM
        {
            get { return _VM; }
            set { _VM = value; }
        }

    }
}
