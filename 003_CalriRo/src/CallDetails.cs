using System;
using System.Windows;
using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// One row of the recent-calls list. Every property is a plain get/set with no validation and
    /// no change notification, so the list only reflects edits when it is rebuilt.
    /// </summary>
    public class CallDetails
    {
        callType type;
        /// <summary>
        /// Name, number and combined text start as null, not empty; bindings and comparisons must
        /// handle null.
        /// </summary>
        string name = null;
        string number = null;
        string nameAndNumber = null;
        /// <summary>
        /// Time holds display text separate from FullDateTime, and nothing here keeps the two in
        /// step; sort or compare on FullDateTime.
        /// </summary>
        string time;
        DateTime fullDateTime;
        int duration;
        int noOfCalls;
        /// <summary>
        /// Only meaningful when the entry is a voicemail call; for other entries it stays at the
        /// enum default.
        /// </summary>
        voicemailStates vmState;
        /// <summary>
        /// Defaults to 0 when no message is linked.
        /// </summary>
        long messageId;
        /// <summary>
        /// Selection state lives on the entry itself, so it survives only as long as this object is
        /// kept.
        /// </summary>
        bool isSelected;

        /// <summary>
        /// Get/Set the call type 
        /// <see cref="callType"/>
        /// </summary>
        public callType CallType
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Get/Set only if its a voice mail call 
        /// <see cref="voicemailStates"/>
        /// </summary>
        public voicemailStates VoiceMailState
        {
            get
            {
                return vmState;
            }

            set
            {
                vmState = value;
            }
        }

        /// <summary>
        /// Get/Set the name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Get/Set the number
        /// </summary>
        public string Number
        {
            get
            {
                return number;
            }

            set
            {
                number = value;
            }
        }

        /// <summary>
        /// Get/Set the name and number
        /// </summary>
        public string NameAndNumber
        {
            get
            {
                return nameAndNumber;
            }

            set
            {
                nameAndNumber = value;
            }
        }

        /// <summary>
        /// Get/Set the date time 
        /// </summary>
        public string Time
        {
            get
            {
                return time;
            }

            set
            {
                time = value;
            }
        }

        /// <summary>
        /// Get/Set the full date n time 
        /// </summary>
        /// <see cref="DateTime"/>
        public DateTime FullDateTime
        {
            get
            {
                return fullDateTime;
            }

            set
            {
                fullDateTime = value;
            }
        }

        /// <summary>
        /// Get/Set the duration time
        /// </summary>
        public int Duration
        {
            get
            {
                return duration;
            }

            set
            {
                duration = value;
            }
        }

        /// <summary>
        /// Get/Set the no.of calls 
        /// </summary>
        public int NumberOfCalls
        {
            get
            {
                return noOfCalls;
            }

            set
            {
                noOfCalls = value;
            }
        }

        /// <summary>
        /// Get/Set the Message id 
        /// </summary>
        public long MessageID
        {
            get
            {
                return messageId;
            }

            set
            {
                messageId = value;
            }
        }

        /// <summary>
        /// Get/Set the is selected-ness
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                isSelected = value;
            }
        }
    }
}
