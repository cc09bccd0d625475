/*
 * Shows a chat conversation as a rich text history and keeps a plain-text copy of it alongside.
 * addIMHistory appends each message. When the sender differs from the previous one, it first adds
 * a bold header paragraph with the name, space padding and the time. It then adds the message
 * paragraph, turning emoticon codes into images and web addresses into clickable links.
 * prevUsername carries the last sender between calls, and clearIMHistory resets it together with
 * the document. Link clicks open the address on a separate thread, and SendIM hands outgoing text
 * to the main control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Linq.Expressions;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlIMHistory.xaml
    /// </summary>
    public partial class UserControlIMHistory : UserControl
    {
        /// <summary>
        /// Holds the moment of the most recent timestamp; each call to getTimeinRequiredFormat
        /// rewrites it.
        /// </summary>
        private DateTime dt;
        /// <summary>
        /// Plain-text copy of the conversation, grown by addIMHistory and returned by getHistory;
        /// it has no formatting, emoticon images or links.
        /// </summary>
        private string IMHistory;
        /// <summary>
        /// Timestamp text for the message being added; addIMHistory returns it, blanked when the
        /// sender repeats.
        /// </summary>
        private string time;
        /// <summary>
        /// Sender of the last appended message; when the next sender equals it, no header is
        /// written.
        /// </summary>
        private string prevUsername;
        public UserControlIMHistory()
        {
            InitializeComponent();
            IMHistory = string.Empty;
            // Lets the embedded Hyperlink elements respond to clicks while they sit inside the
            // RichTextBox.
            this.rtbIMHistory.IsDocumentEnabled = true;
        }

        public void SendIM(Contact contact, string im_string, string LoggedinUser)
        {
            // Removes every carriage return and line feed, so a message of only "\r\n" becomes
            // empty and nothing is sent.
            im_string = System.Text.RegularExpressions.Regex.Replace(im_string, "\r|\n", "");
            if (!String.IsNullOrEmpty(im_string))
            {
                UserControlMain.GetInstance().SendIM(contact.DirectoryContact.sysJID, LoggedinUser, im_string);
                
            }
        }

        public void clearIMHistory()
        {
            rtbIMHistory.Document.Blocks.Clear();
            IMHistory = string.Empty;
            // Clearing the last sender makes the next appended message start with a fresh header.
            prevUsername = string.Empty;
        }

        //To get time in required format for appending to IM History
        private String getTimeinRequiredFormat()
        {
            dt = DateTime.Now;
            // Format "t" is the short time pattern of the current culture.
            return String.Format("{0:t}", dt);
        }
        /// <summary>
        /// Builds a string of count spaces; a zero or negative count gives an empty string.
        /// </summary>
        private string getPreciseBlankString(int count)
        {
            string returnString = string.Empty;

            for (var i = 0; i < count; i++)
            {
                returnString = returnString + " ";
            }

            return returnString;
            
        }
        /// <summary>
        /// Returns the spaces that push the time toward the right edge. It measures the text in 12
        /// point bold Tahoma, in points, with trailing spaces counted. It adds one leading space
        /// while the text plus one more space still fits within 287 points. If the text with one
        /// space already exceeds 287 points, the result is empty. Only the padding is returned, not
        /// the text.
        /// </summary>
        private string AdjustSpace(string text)
        {
            System.Drawing.StringFormat stringFormatObject = System.Drawing.StringFormat.GenericDefault;
            stringFormatObject.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces;

            System.Drawing.Font fontObject = new System.Drawing.Font(new System.Drawing.FontFamily("Tahoma"), 12, System.Drawing.FontStyle.Bold);
            StringBuilder sb = new StringBuilder(text);
            System.Windows.Forms.TextBox tBox = new System.Windows.Forms.TextBox();
            // A throwaway WinForms TextBox supplies a Graphics to measure with; the font, graphics
            // and text box are disposed before returning.
            System.Drawing.Graphics graphicsObj = tBox.CreateGraphics();
            graphicsObj.PageUnit = System.Drawing.GraphicsUnit.Point;

            string returnText = string.Empty;
            while (graphicsObj.MeasureString(" " + sb.ToString(), fontObject, 0, stringFormatObject).Width <= 287)
            {
                sb.Insert(0, ' ');
                returnText = returnText + ' ';
            }

            fontObject.Dispose();
            graphicsObj.Dispose();
            tBox.Dispose();


            return returnText;
        }

        //Append User name, current time and message in IM History textbox
        public string addIMHistory(String message,String Username, CustomizedTypeFace typeface)
        {

            // Message paragraphs set no font of their own, so they inherit these document-level
            // values, earlier ones included.
            rtbIMHistory.Document.FontFamily = typeface.FontFamily;
            rtbIMHistory.Document.FontSize = typeface.FontSize;
            rtbIMHistory.Document.FontStyle = typeface.FontStyle;
            rtbIMHistory.Document.FontWeight = typeface.FontWeight;

            time = getTimeinRequiredFormat();

            // The plain-text history gets a name-and-time line only when the sender changes;
            // otherwise only the message is added.
            if (prevUsername != Username)
            {
                IMHistory = IMHistory + Username + AdjustSpace(Username + time) + time + Environment.NewLine + message + Environment.NewLine;
                
            }
            else
            {
                IMHistory = IMHistory + message + Environment.NewLine;
                
            }
            
            Paragraph p = new Paragraph();
            p.MinOrphanLines = 0;
            p.MinWidowLines = 0;

            int index = 0;
            string preMatch = "";
            Regex regex = new Regex(@"(:\)|;\)|:D|:P|:\$|\(6\)|:S|:-o|:'\(|:@|:\(|https?:\/\/\S*|www\.\S*)");

            // The header paragraph holds the bold name, the AdjustSpace padding and the bold time.
            // KeepWithNext holds it with the message that follows, and the local user's lines get
            // a lavender background.
            if (prevUsername != Username)
            {
                p.Inlines.Add(new Bold(new Run(Username)));
                p.Inlines.Add(AdjustSpace(Username + time));
                p.Inlines.Add(new Bold(new Run(time)));
                p.KeepWithNext = true;
                p.Background = (UserControlMain.GetInstance().Me.FullName == Username) ? Brushes.Lavender : Brushes.White;
                p.FontFamily = new FontFamily("Segoe Roman");
                p.FontSize = 12;
                p.FontStyle = FontStyles.Normal;
                p.FontWeight = FontWeights.Bold;
                this.fdIMHistory.Blocks.Add(p);
            }
           p = new Paragraph();
            p.MinOrphanLines = 0;
            p.MinWidowLines = 0;
            p.TextIndent = 10;
            if (!regex.IsMatch(message))
            {
                p.Inlines.Add(message);
            }
            else
            {
                foreach (Match match in regex.Matches(message))
                {
                    preMatch = message.Substring(index, match.Index - index);
                    p.Inlines.Add(preMatch);
                    if (match.Value.StartsWith("http:") || match.Value.StartsWith("https:") || match.Value.StartsWith("www."))
                    {
                        hyperlinkButtonUserControl btnhyperlink = new hyperlinkButtonUserControl(match.Value, match.Value);
                        btnhyperlink.hyperlinkgrid.Children.Remove(btnhyperlink.hyperlinkButton);
                        System.Windows.Documents.Hyperlink link = new System.Windows.Documents.Hyperlink();
                        link.IsEnabled = true;
                        link.Inlines.Add(match.Value);
                        link.Tag = match.Value;
                        link.NavigateUri = new Uri(match.Value, UriKind.RelativeOrAbsolute);
                        link.Click += new RoutedEventHandler(link_Click);
                        p.Inlines.Add(link);
                        
                    }
                    else
                    {
                        p.Inlines.Add(new System.Windows.Documents.InlineUIContainer(UserControlIM.getImagefromEmoticon(match.Value)));

                    }


                    index = match.Index + match.Length;
                }

                if (index < message.Length)
                {
                    p.Inlines.Add(message.Substring(index));
                }

            }
            p.KeepWithNext = true;
            p.Background = (UserControlMain.GetInstance().Me.FullName == Username) ? Brushes.Lavender : Brushes.White;
            this.fdIMHistory.Blocks.Add(p);
            
            rtbIMHistory.ScrollToEnd();
            // An empty return tells the caller that no header was written for this message.
            if (prevUsername == Username)
            {
                time = String.Empty;
            }
            prevUsername = Username;
            return time;
        }
        void link_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Threading.Thread urlNavigatingTh = new System.Threading.Thread(Navigate);
                // Tag holds the matched text; launching the address runs on its own thread rather
                // than the UI thread.
                urlNavigatingTh.Start((sender as System.Windows.Documents.Hyperlink).Tag.ToString());
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogDebug("link_Click", "Error in opening hyperlink - " + ex.ToString());
            }
        }

        private void Navigate(object uri)
        {
            string target = uri.ToString();
            if (target.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            {
                target = "http://" + target;
            }
            Uri address;
            if (Uri.TryCreate(target, UriKind.Absolute, out address)
                && (address.Scheme == Uri.UriSchemeHttp || address.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(address.AbsoluteUri);
            }
        }

        //To handle font changes
        public void addIMHistory(FlowDocument from)
        {
        	// Copies another document to the end of this one by saving its whole content as RTF
        	// into memory, then loading that into the empty range at the end.
        	FlowDocument to = rtbIMHistory.Document;
            TextPointer toEnd = to.ContentEnd;
            TextRange source = new TextRange(from.ContentStart, from.ContentEnd);
            System.IO.MemoryStream memorystream = new System.IO.MemoryStream();
            source.Save(memorystream, DataFormats.Rtf);
            // Save leaves the stream at its end; without rewinding it, Load would read nothing.
            memorystream.Position = 0;
            TextRange target = new TextRange(toEnd, toEnd);
            target.Load(memorystream, DataFormats.Rtf);
            rtbIMHistory.ScrollToEnd();
        }

        /// <summary>
        /// Returns the plain-text copy, not the rich document.
        /// </summary>
        public string getHistory()
        {
            return IMHistory;
        }

        public FlowDocument getDocument()
        {
            return rtbIMHistory.Document;
        }
    }
}
