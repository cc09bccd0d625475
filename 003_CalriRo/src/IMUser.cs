namespace CalriRo
{
    /// <summary>
    /// A user of an IM conversation, known by display name.
    /// </summary>
    public class IMUser
    {
        public string UName { get; set; }
    }
}
