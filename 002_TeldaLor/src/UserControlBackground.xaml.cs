/*
 * Loads its XAML-defined content through InitializeComponent and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace TeldaLor
{
    public partial class UserControlBackground : System.Windows.Controls.UserControl
    {
        // Constructors
        public UserControlBackground()
        {
            this.InitializeComponent();

        }



       
    }
}
