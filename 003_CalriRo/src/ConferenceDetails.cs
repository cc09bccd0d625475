/*
 * Holds the data that goes into a conference invite: a participant code, a participant web URL and
 * a set of audio dial-in numbers. One constructor fills it from the add-in settings and the
 * current IP Office conference details held by the main user control. The other rebuilds it from a
 * GaldeviaInviteInfo read back from an appointment. Each audio number has a localized display name
 * and a type, Bridge or DID. Callers read the numbers through SortedAudioAccessNumbers, which
 * returns a copy ordered by name.
 */
using System;
using System.Collections.Generic;

namespace CalriRo
{
    public class ConferenceDetails
    {
        private string _ParticipantCode;
        private string _ParticipantWebConferenceUrl;
        private AudioAccessNumbers _AudioAccessNumbers;
        private int _MaxParticipants;

        public string ParticipantCode
        {
            get { return _ParticipantCode; }
            set { _ParticipantCode = value; }
        }

        public string ParticipantWebConferenceUrl
        {
            get { return _ParticipantWebConferenceUrl; }
            set { _ParticipantWebConferenceUrl = value; }
        }

        public AudioAccessNumbers AudioAccessNumbers
        {
            get { return _AudioAccessNumbers; }
            set { _AudioAccessNumbers = value; }
        }

        public int MaxParticipants
        {
            get { return _MaxParticipants; }
            set { _MaxParticipants = value; }
        }

        /// <summary>
        /// Builds the details for a new invite from the main user control's current conference
        /// data. The list starts empty and is wrapped even when nothing is added, so
        /// AudioAccessNumbers is never null after this constructor runs.
        /// </summary>
        public ConferenceDetails()
        {
            List<AudioAccessNumber> listAudioNumbers = new List<AudioAccessNumber>();
            

            // Audio numbers are added only when the AddAudioConference setting is on. Within that,
            // the bridge and the DID are each added only when their source string is non-empty, so
            // the list holds zero, one or two entries.
            if (TalriVia.Properties.Settings.Default.AddAudioConference)
            {
                // Add Audio Conf Numbers
                if (!string.IsNullOrEmpty(UserControlMain.GetInstance().IPOConferenceDetails.ConferenceBridge))
                {
                    AudioAccessNumber number = new AudioAccessNumber();
                    number.AudioNumber = UserControlMain.GetInstance().IPOConferenceDetails.ConferenceBridge;
                    number.Name = UserControlMain.GetInstance().ResourceStrings["String_Audio_Bridge"].ToString();
                    number.Type = NumberType.Bridge;
                    listAudioNumbers.Add(number);
                }

                if (!string.IsNullOrEmpty(UserControlMain.GetInstance().IPOConferenceDetails.ConferenceBridgeDID))
                {
                    AudioAccessNumber number = new AudioAccessNumber();
                    number.AudioNumber = UserControlMain.GetInstance().IPOConferenceDetails.ConferenceBridgeDID;
                    number.Name = UserControlMain.GetInstance().ResourceStrings["String_DID"].ToString();
                    number.Type = NumberType.DID;
                    listAudioNumbers.Add(number);
                }

            }

            _AudioAccessNumbers = new AudioAccessNumbers(listAudioNumbers);

            // The web URL and participant code stay null unless AddWebConference is on;
            // SetConferenceLocation then leaves the web part out of the location text.
            if (TalriVia.Properties.Settings.Default.AddWebConference)
            {
                _ParticipantWebConferenceUrl = UserControlMain.GetInstance().IPOConferenceDetails.WebConfURL;
                _ParticipantCode = UserControlMain.GetInstance().IPOConferenceDetails.ParticipantCode;
            }
        }

        /// <summary>
        /// Rebuilds details from the tag or body values of an existing appointment. No settings are
        /// consulted here. Audio entries follow only from which strings are non-empty, and the code
        /// and URL are copied as they are, possibly empty.
        /// </summary>
        public ConferenceDetails(GaldeviaInviteInfo info)
        {
            List<AudioAccessNumber> listAudioNumbers = new List<AudioAccessNumber>();


            // Add Audio Conf Numbers
            if (!string.IsNullOrEmpty(info.AudioBridge))
            {
                AudioAccessNumber number = new AudioAccessNumber();
                number.AudioNumber = info.AudioBridge;
                number.Name = UserControlMain.GetInstance().ResourceStrings["String_Audio_Bridge"].ToString();
                number.Type = NumberType.Bridge;
                listAudioNumbers.Add(number);
            }

            if (!string.IsNullOrEmpty(info.DID))
            {
                AudioAccessNumber number = new AudioAccessNumber();
                number.AudioNumber = info.DID;
                number.Name = UserControlMain.GetInstance().ResourceStrings["String_DID"].ToString();
                number.Type = NumberType.DID;
                listAudioNumbers.Add(number);
            }

            _AudioAccessNumbers = new AudioAccessNumbers(listAudioNumbers);
            _ParticipantWebConferenceUrl = info.ParticipantWebCollabUrl;
            _ParticipantCode = info.ParticipantCode;
        }

        /// <summary>
        /// Replaces the whole number set with the given object, whose entries are not filtered for
        /// empty numbers the way the constructors filter them.
        /// </summary>
        public void UpdateAudioNumbers(AudioAccessNumbers numbers)
        {
            _AudioAccessNumbers = numbers;
        }
    }

    public class AudioAccessNumbers
    {
        private List<AudioAccessNumber> _audioAccessNumbers;

        /// <summary>
        /// Keeps a reference to the caller's list, not a copy, so later changes to that list show
        /// up in SortedAudioAccessNumbers.
        /// </summary>
        public AudioAccessNumbers(List<AudioAccessNumber> numbers)
        {
            _audioAccessNumbers = numbers;
        }

        /// <summary>
        /// Each read copies the list and sorts the copy by Name with culture-aware string.Compare,
        /// so callers can change the result without touching the stored list. For example, names
        /// "DID" and "Audio Bridge" come back with Audio Bridge first. Callers that keep the last
        /// match of a type depend on this order.
        /// </summary>
        public List<AudioAccessNumber> SortedAudioAccessNumbers { get { List<AudioAccessNumber> listNumbers = new List<AudioAccessNumber>(_audioAccessNumbers); listNumbers.Sort((x,y)=>string.Compare(x.Name ,y.Name)); return listNumbers ; } }
    }

    public class AudioAccessNumber
    {
        private string _Name;
        private string _AudioNumber;
        private NumberType _type;
        public string Name { get { return _Name; } set { _Name = value; } }
        public string AudioNumber { get { return _AudioNumber; } set { _AudioNumber = value; } }
        public NumberType Type { get { return _type; } set { _type = value; } }
    }
}
