/*
 * Declares the enumerations for window, login, drop-down, media, call, presence, number and resize
 * states in the CalriRo namespace.
 */
namespace CalriRo
{
    /// <summary>
    /// Numbering starts at 1, so a default or uninitialised WindowState holds 0, which matches no
    /// named member.
    /// </summary>
    public enum WindowState { Minimized=1, Maximized=2, Hidden=3, Closed=4 };
    public enum ActionType { Add, Update , View, Upload }
    /// <summary>
    /// Values count up from 0 in declaration order, so Initial is the default value.
    /// </summary>
    public enum LogInState { Initial, LoginReady, Idle, LoggingIn, LoginError, LoggedIn, LogoutReady, LoggingOut, LogoutFailed }
    public enum LoginDropDownState { ShowNone, ShowLogin, ShowLogout , ShowLoggingOut}
    public enum DropDownSlidingState {Initial,Up,Down}; 
    public enum MediaType { voice, data, image, audio, other, notKnown, chat, email, message, im, sms, mms }
    public enum CallDirection { INCOMING, OUTGOING }
    public enum TelehonyPresenceState { UNKNOWN, AVAILABLE, OFFLINE, BUSY, RINGING, LOGGEDOFF }
    public enum XMPPPresenceState { AVAILABLE, AWAY, DND, OFFLINE, UNKNOWN, NOTAVAILABLE }
    public enum NumberType { Bridge, DID }
    public enum ResizeDirection { eNORTH_EAST, eNORTH_WEST, eSOUTH_EAST, eSOUTH_WEST, eNORTH_SOUTH };

}
