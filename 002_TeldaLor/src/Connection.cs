namespace TeldaLor
{
    /// <summary>
    /// Result codes of a password change, compared as ints with the server's response
    /// (UserPasswordChangeResponse.StatusCode and PasswordChangeInfo.code).
    /// </summary>
    public class Connection
    {
        public enum STATUSCODES
        {
            SUCCESS
        }

        public enum PASSWORDCODES
        {
            SUCCESS,
            INCORRECT_CURRENT_PWD,
            SAME_AS_OLD_PWD,
            REQ_COMPLEXITY_MISMATCH,
            EXCEED_MAX_LENGTH,
            REPEATED_CHARACTERS,
            CONTAINS_NAME_EXTN,
            INCORRECT_MODE,
            INTERVAL_FAIL,
            INSUFFICIENT_RIGHTS,
            GENERAL_FAILURE
        }
    }
}
