/*
 * Holds one call-history or voicemail entry for display: call type, caller name and number, time,
 * duration, call count, voicemail state, message id and a selection flag, each behind a plain
 * get/set property with no checks.
 */
using System;
using DesktopIntegration.Adapter;
using InterfaceClassLibrary;
using System.Windows;

namespace TeldaLor
{
    /// <summary>
    /// NameAndNumber is stored on its own and is not built from Name and Number, so setting either
    /// of those leaves it unchanged; likewise Time is a separate string kept beside FullDateTime
    /// and is not derived from it.
    /// </summary>
    public class CallDetails
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
		public CallDetails()
        {
		}

		#endregion
		#region Private fields

		/// <summary>
		/// Until they are set, strings are null, counts and ids are zero, and the two enum fields
		/// hold their zero value.
		/// </summary>
		callType type;
		string name;
		string number;
		string nameAndNumber;
		string time;
		DateTime fullDateTime;
		int duration;
		int noOfCalls;
        voicemailStates vmState;
        long messageId;
        bool isSelected;

		#endregion

        #region Properties

        public callType CallType
        {
            get{return this.type;}
            set {this.type = value;}
        }

        public voicemailStates VoiceMailState
        {
            get { return this.vmState; }
            set { this.vmState = value;}
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Number
        {
            get { return number; }
            set { number = value; }
        }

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

        public string Time
        {
            get { return time; }
            set { time = value; }
        }

        public DateTime FullDateTime
        {
            get { return fullDateTime; }
            set { fullDateTime = value; }
        }

        public int Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public int NumberOfCalls
        {
            get { return noOfCalls; }
            set { noOfCalls = value; }
        }

        public long MessageID
        {
            get { return messageId; }
            set { messageId = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

		#endregion
    }
}
