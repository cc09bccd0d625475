/*
 * Collects conference details when constructed, reading the bridge, bridge DID and the client's
 * extension from the shared UserControlMain instance and the admin meeting URL from the adapter's
 * web conference settings. GetAppropriateWebConferenceURL later compares any URL against that
 * stored admin URL. Only a matching URL gets the decrypted login credentials, and for non-hosts
 * also a participant code, appended as query strings. Any other URL is returned unchanged.
 */
using System;
using System.Windows;
using OnexPAdapter;
namespace CalriRo
{
    public class IPOConference
    {
        private string confBridge;
        private string confBridgeDID;
        /// <summary>
        /// Stays null when the adapter returns no settings or an empty admin meeting URL.
        /// </summary>
        private string _webConfURL = null;
        private string _participantCode = null;
        public string ConferenceBridge
        {
            get
            {
                return confBridge;
            }
        }

        public string ConferenceBridgeDID
        {
            get
            {
                return confBridgeDID;
            }
        }

        public string WebConfURL
        {
            get
            {
                return _webConfURL;
            }
        }

        public string ParticipantCode
        {
            get
            {
                return _participantCode;
            }
        }

        public IPOConference()
        {
            WebConferenceConfigurationSettings webConfSettings = UserControlMain.GetInstance().Adapter.GetWebConfereceDetails();
            if (webConfSettings != null && !string.IsNullOrEmpty(webConfSettings.adminMeetingUrl))
            {
                _webConfURL = webConfSettings.adminMeetingUrl.TrimEnd(new char[] { '/' });
            }
            confBridge = UserControlMain.GetInstance().ConferenceBridge;
            confBridgeDID = UserControlMain.GetInstance().ConferenceBridgeDID;
            // The participant code defaults to the client's configured extension and is read only
            // once, here.
            _participantCode = UserControlMain.GetInstance().client.Config.extn;         
           
        }

        public string GetAppropriateWebConferenceURL(string webConferenceUrl,string participantCode,Boolean isHost)
        {
            string url;
            // This is an exact, case-sensitive match, so a URL that differs only by a trailing
            // slash or by letter case takes the unchanged branch.
            if (webConferenceUrl == _webConfURL)
            {
                // The login panel stores the credentials encrypted (Utility.EncryptText).
                string credentials = "?j_username=" + Uri.EscapeDataString(Utility.DecryptText(TalriVia.Properties.Settings.Default.Username)) + "&j_password=" + Uri.EscapeDataString(Utility.DecryptText(TalriVia.Properties.Settings.Default.Password));
                // Web conferencing server URL is of the server we manage. Add credentials & 
                // participant's code or other parameters, if needed, as query strings to the URL. 
                if (isHost)
                {
                    url = webConferenceUrl + credentials;
                }
                else
                {
                    // The participantCode argument is appended as given, without the escaping
                    // applied to the credentials.
                    url = webConferenceUrl + credentials + "&participantCode="+participantCode;
                }
            }
            else
            {
                // URLs for other servers are returned without credentials.
                return webConferenceUrl;
            }
            return url;
        }
      
    }
}
