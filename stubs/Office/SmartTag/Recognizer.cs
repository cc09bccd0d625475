// Stand-in for the Office smart tag interop (Microsoft.Office.Interop.SmartTag): the recognizer interfaces Office
// calls, the interfaces of the site and property bag it hands a recognizer (Office's own are in Host.cs), the token
// list and the text type.
namespace Microsoft.Office.Interop.SmartTag
{
    /// <summary>
    /// The kind of text handed to a recognizer.
    /// </summary>
    public enum IF_TYPE
    {
    }

    /// <summary>
    /// A recognizer as Office first knew it.
    /// </summary>
    public interface ISmartTagRecognizer
    {
        string ProgId { get; }

        int SmartTagCount { get; }

        string get_Desc(int localeID);

        string get_Name(int localeID);

        string get_SmartTagDownloadURL(int smartTagID);

        string get_SmartTagName(int smartTagID);

        void Recognize(string text, IF_TYPE dataType, int localeID, ISmartTagRecognizerSite recognizerSite);
    }

    /// <summary>
    /// A recognizer that is initialised and gets a site with property bags.
    /// </summary>
    public interface ISmartTagRecognizer2
    {
        void SmartTagInitialize(string applicationName);

        void Recognize2(string text, IF_TYPE dataType, int localeID, ISmartTagRecognizerSite2 site, string applicationName, ISmartTagTokenList tokenList);

        void DisplayPropertyPage(int smartTagID, int localeID);

        bool get_PropertyPage(int smartTagID, int localeID);
    }

    /// <summary>
    /// The site of the first recognizer interface.
    /// </summary>
    public interface ISmartTagRecognizerSite
    {
    }

    /// <summary>
    /// Where a recognizer commits the tags it finds.
    /// </summary>
    public interface ISmartTagRecognizerSite2
    {
        ISmartTagProperties GetNewPropertyBag();

        /// <summary>
        /// Tags the text from the 1-based position start, length characters long.
        /// </summary>
        void CommitSmartTag2(string smartTagName, int start, int length, ISmartTagProperties properties);
    }

    /// <summary>
    /// Key/value pairs kept with a tag, handed back to the action.
    /// </summary>
    public interface ISmartTagProperties
    {
        /// <summary>
        /// Gets the value written under key, or null.
        /// </summary>
        string this[string key] { get; }

        void Write(string key, string value);
    }

    /// <summary>
    /// The words of the text handed to Recognize2.
    /// </summary>
    public interface ISmartTagTokenList
    {
    }
}
