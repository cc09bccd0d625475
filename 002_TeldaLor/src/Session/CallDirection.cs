namespace TeldaLor.Session
{
    /// <summary>
    /// Direction of a call leg on a toast card; CONFERENCE marks a card that stands for a
    /// conference.
    /// </summary>
    public enum CallDirection
    {
        INCOMING,
        OUTGOING,
        CONFERENCE
    }
}
