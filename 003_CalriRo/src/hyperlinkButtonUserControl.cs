using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// A link drawn as a button showing its text, in a grid. The IM history builds one per link and
    /// takes the button out again; the history's own Hyperlink opens the address.
    /// </summary>
    public class hyperlinkButtonUserControl : UserControl
    {
        public readonly Grid hyperlinkgrid = new Grid();
        public readonly Button hyperlinkButton = new Button();

        public hyperlinkButtonUserControl(string text, string address)
        {
            this.hyperlinkButton.Content = text;
            this.hyperlinkgrid.Children.Add(this.hyperlinkButton);
            this.Content = this.hyperlinkgrid;
        }
    }
}
