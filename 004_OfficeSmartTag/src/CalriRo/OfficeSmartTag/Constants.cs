namespace CalriRo.OfficeSmartTag
{
    /// <summary>
    /// All constant settings for this project.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// ID of the (single, non-persona) call verb.
        /// </summary>
        internal const int VerbId = 1;

        /// <summary>
        /// Number of verbs on the own call tag type; must agree with get_VerbID numbering.
        /// </summary>
        internal const int VerbCount = 1;

        internal const int PersonaVerbIdBase = 10;

        /// <summary>
        /// Number of persona verbs.
        /// </summary>
        internal const int PersonaVerbCount = 13;

        /// <summary>
        /// Persona verb IDs run from 11 to 23; InvokeVerb2 and the caption check use this range.
        /// </summary>
        internal const int MinimumPersonaVerbId = PersonaVerbIdBase + 1;
        internal const int MaximumPersonaVerbId = PersonaVerbIdBase + PersonaVerbCount;

        internal const string PersonaSmartTagName = "urn:schemas-microsoft-com:office:smarttags#PersonName";

        internal const string CollaborationSmartTagName = "urn:schemas-galdevia-com:ace:dce#smarttag";

        /// <summary>
        /// Property-bag key the recognizer writes the cleaned number under and the action reads it
        /// back from.
        /// </summary>
        internal const string CallElement = "CalriRo.OfficeSmartTag.CallElement";

        internal const string OutlookApplication = "Microsoft Office Outlook";

        internal const string OutlookAssembly = "OUTLOOK";
    }
}
