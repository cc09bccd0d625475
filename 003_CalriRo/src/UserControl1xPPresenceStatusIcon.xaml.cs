/*
 * Code-behind for a presence status icon control; the constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Galdevia.OnexPAdapter;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControl1xPPresenceStatusIcon.xaml
    /// </summary>
    public partial class UserControl1xPPresenceStatusIcon : UserControl 
    {
        public UserControl1xPPresenceStatusIcon()
        {
            InitializeComponent();
        }
    }
}
