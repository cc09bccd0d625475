// Stand-in for Word's document (Microsoft.Office.Interop.Word Document, Range): the Word editor of an Outlook
// inspector, whose content is the body of the item shown.
namespace Microsoft.Office.Interop.Word
{
    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The document an inspector edits.
    /// </summary>
    public class Document
    {
        internal Document(OutlookItem item)
        {
            this.Content = new Range(item);
        }

        /// <summary>
        /// Gets the whole text of the document.
        /// </summary>
        public Range Content { get; private set; }
    }

    /// <summary>
    /// A stretch of document text; here always the whole body of the item.
    /// </summary>
    public class Range
    {
        private readonly OutlookItem item;

        internal Range(OutlookItem item)
        {
            this.item = item;
        }

        public void InsertAfter(string text)
        {
            this.item.Body = this.item.Body + text;
        }
    }
}
