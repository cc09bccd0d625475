// Stand-in for the Office side of smart tags (the host's recognizer site and property bags): what Office hands a
// recognizer to commit tags with, and keeps for each tag to hand the action later.
namespace Microsoft.Office.Interop.SmartTag
{
    using System.Collections.Generic;

    /// <summary>
    /// A property bag: the keys and values a recognizer wrote for one tag.
    /// </summary>
    public class SmartTagProperties : ISmartTagProperties
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key]
        {
            get
            {
                string value;
                return this.values.TryGetValue(key, out value) ? value : null;
            }
        }

        public void Write(string key, string value)
        {
            this.values[key] = value;
        }
    }

    /// <summary>
    /// A tag committed into the text.
    /// </summary>
    public class CommittedSmartTag
    {
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the 1-based position of the first tagged character.
        /// </summary>
        public int Start { get; set; }

        public int Length { get; set; }

        public ISmartTagProperties Properties { get; set; }
    }

    /// <summary>
    /// The site of one recognition pass: hands out property bags and keeps the committed tags.
    /// </summary>
    public class SmartTagRecognizerSite : ISmartTagRecognizerSite, ISmartTagRecognizerSite2
    {
        public SmartTagRecognizerSite()
        {
            this.Committed = new List<CommittedSmartTag>();
        }

        public List<CommittedSmartTag> Committed { get; private set; }

        public ISmartTagProperties GetNewPropertyBag()
        {
            return new SmartTagProperties();
        }

        public void CommitSmartTag2(string smartTagName, int start, int length, ISmartTagProperties properties)
        {
            this.Committed.Add(new CommittedSmartTag { Name = smartTagName, Start = start, Length = length, Properties = properties });
        }
    }
}
