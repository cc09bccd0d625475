namespace CalriRo
{
    /// <summary>
    /// One row of the profiles grid: a user profile of the server, its shown name and summary, and
    /// whether it is active, new or edited and may be edited or deleted.
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// The profile's name on the server.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name shown, translated for the built-in profiles.
        /// </summary>
        public string LocalizedName { get; set; }

        /// <summary>
        /// Summary of the profile's settings.
        /// </summary>
        public string Description { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// "new" for a profile not yet on the server, "edit" for a changed one, otherwise empty.
        /// </summary>
        public string Status { get; set; }

        public bool IsEditAllowed { get; set; }

        public bool IsDeleteAllowed { get; set; }

        /// <summary>
        /// The profile's settings as the server keeps them.
        /// </summary>
        public UserProfileSettings Settings { get; set; }
    }
}
