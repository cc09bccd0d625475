/*
 * Mutable state of one call session as plain public fields: connection, contact, line-appearance
 * and conference ids, remote party name and address, direction, hold and video flags, focus, and
 * the visibility and tooltip of the answer, ignore and hold buttons.
 */
using System;
using System.Windows;
using DesktopIntegration.Adapter;
namespace TeldaLor.Session
{
    public class CallSessionData
    {
        /// <summary>
        /// Ids start at -1, and a new record describes an outgoing call that is not held and has no
        /// video.
        /// </summary>
        public int connectionId = -1;
        public int contactId = -1;
        public string name = "";
        public string address = "";
        public CallDirection direction = CallDirection.OUTGOING;
        public bool held = false;
        public bool remoteSession = false;
        public int lineAppearanceId = -1;
        public int conferenceId = -1;
        public string lineAppearanceOwner = "";
        public string lineAppearanceOwnerLabel = "";
        public bool video = false;
        public bool videoAccepted = false;
        public bool videoRestartable = false;
        public bool isFocus = false;
        public ConnectionID callId;
        public ConnectionID conferenceConnId;
        public Visibility answerbuttonvisibility;
        public Visibility ignorebuttonvisibility;
        public Visibility holdbuttonvisibility;
        public String ignorebuttontooltip = "ignore";
    }
    
}
