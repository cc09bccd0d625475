using System.Windows;
using System.Windows.Media;

namespace CalriRo
{
    /// <summary>
    /// The font of the IM conversation: family, size, weight and style, changed by the font
    /// dialog and applied to the message and history documents.
    /// </summary>
    public class CustomizedTypeFace
    {
        public CustomizedTypeFace(double size, FontWeight weight, FontStyle style, string family)
        {
            this.FontSize = size;
            this.FontWeight = weight;
            this.FontStyle = style;
            this.FontFamily = new FontFamily(family);
        }

        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontStyle FontStyle { get; set; }

        public FontWeight FontWeight { get; set; }
    }
}
