using System.Windows.Controls;

namespace CalriRo
{
    public partial class UserControlBackground : UserControl
    {
        public UserControlBackground()
        {
            // Loads the XAML, whose only content is the LayoutRoot grid with its plain fill.
            InitializeComponent();
        }
    }
}
