// Stand-in for the Office smart tag interop (Microsoft.Office.Interop.SmartTag): the action interfaces Office calls
// to list the verbs of a tag, caption them and invoke one.
namespace Microsoft.Office.Interop.SmartTag
{
    /// <summary>
    /// An action as Office first knew it.
    /// </summary>
    public interface ISmartTagAction
    {
        string ProgId { get; }

        int SmartTagCount { get; }

        string get_Desc(int localeID);

        string get_Name(int localeID);

        string get_SmartTagCaption(int smartTagID, int localeID);

        string get_SmartTagName(int smartTagID);

        string get_VerbCaptionFromID(int verbID, string applicationName, int localeID);

        int get_VerbCount(string smartTagName);

        /// <summary>
        /// Gets the ID of the verb at the 1-based verbIndex.
        /// </summary>
        int get_VerbID(string smartTagName, int verbIndex);

        string get_VerbNameFromID(int verbID);

        void InvokeVerb(int verbID, string applicationName, object target, ISmartTagProperties properties, string text, string xml);
    }

    /// <summary>
    /// An action that is initialised and captions its verbs per tag.
    /// </summary>
    public interface ISmartTagAction2
    {
        void SmartTagInitialize(string applicationName);

        bool get_IsCaptionDynamic(int verbID, string applicationName, int localeID);

        bool get_ShowSmartTagIndicator(int verbID, string applicationName, int localeID);

        string get_VerbCaptionFromID2(int verbID, string applicationName, int localeID, ISmartTagProperties properties, string text, string xml, object target);

        void InvokeVerb2(int verbID, string applicationName, object target, ISmartTagProperties properties, string text, string xml, int localeID);
    }
}
