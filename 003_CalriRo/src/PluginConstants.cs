namespace CalriRo
{
    /// <summary>
    /// Fixed values of the Outlook task pane.
    /// </summary>
    public static class PluginConstants
    {
        /// <summary>
        /// Narrowest task pane width, in pixels, that is saved as the user's pane width.
        /// </summary>
        public const int IPOTaskpaneMinWidth = 300;
    }
}
