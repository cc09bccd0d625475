using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// A link drawn as a flat button showing its text, which opens its address in the browser.
    /// </summary>
    public class hyperlinkButtonUserControl : UserControl
    {
        public readonly Grid hyperlinkgrid = new Grid();
        public readonly Button hyperlinkButton = new Button();

        public hyperlinkButtonUserControl(string text, string address)
        {
            this.hyperlinkButton.Content = text;
            this.hyperlinkButton.ToolTip = address;
            this.hyperlinkButton.Cursor = System.Windows.Input.Cursors.Hand;
            this.hyperlinkButton.Click += delegate
            {
                System.Diagnostics.Process.Start(address.StartsWith("www.") ? "http://" + address : address);
            };
            this.hyperlinkgrid.Children.Add(this.hyperlinkButton);
            this.Content = this.hyperlinkgrid;
        }
    }
}
