namespace TeldaLor.Controls
{
    /// <summary>
    /// Which call icon a CallIcon shows; None shows no icon.
    /// </summary>
    public enum CallIconType
    {
        None,
        Incoming,
        Outgoing
    }
}
