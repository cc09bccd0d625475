using System;
using System.Linq;

namespace CalriRo
{
    /// <summary>
    /// Container for objects information we extract from the conten
    /// </summary>
    public class GaldeviaInviteInfo
    {
        /// <summary>
        /// Id of the host
        /// </summary>
        public string HostID
        {
            get;
            set;
        }

        /// <summary>
        /// Url for the Collaboration Web Server for the host
        /// </summary>
        public string HostWebCollabUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Url for the Collaboration Web Server for the participant
        /// </summary>
        public string ParticipantWebCollabUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Number or the audio bridge
        /// </summary>
        public string AudioBridge
        {
            get;
            set;
        }

        /// <summary>
        /// DID of the audio bridge
        /// </summary>
        public string DID
        {
            get;
            set;
        }

        /// <summary>
        /// HostID and ParticipantCode are left null here, so callers must check them for null
        /// rather than for an empty string.
        /// </summary>
        public GaldeviaInviteInfo()
        {
            HostWebCollabUrl = String.Empty;
            ParticipantWebCollabUrl = String.Empty;
            AudioBridge = String.Empty;
            DID = String.Empty;
        }

        public string ParticipantCode
        {
            get;
            set;
        }

        /// <summary>
        /// Checks if we have enough information
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // One way to join is enough: a dial-in bridge number or a participant web link makes
            // the invite usable, and whitespace-only values count as missing.
            return (!String.IsNullOrWhiteSpace(AudioBridge) || !String.IsNullOrWhiteSpace(ParticipantWebCollabUrl));
        }
    }
}
