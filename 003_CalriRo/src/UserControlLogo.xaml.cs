using System.Windows;
using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlLogo.xaml
    /// </summary>
    public partial class UserControlLogo : UserControl
    {
        /// <summary>
        /// Set from code through this wrapper. XAML, bindings and styles call SetValue directly and
        /// bypass it, so reaction logic belongs in OnAllowRebrandChanged.
        /// </summary>
        public bool AllowRebrand
        {
            get { return (bool) GetValue(AllowRebrandProperty); }
            set { SetValue(AllowRebrandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AllowRebrand. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AllowRebrandProperty =
            DependencyProperty.Register("AllowRebrand", typeof (bool), typeof (UserControlLogo),
                new FrameworkPropertyMetadata(true, OnAllowRebrandChanged));

        public UserControlLogo()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// WPF invokes this only when the value actually changes, not for the registered default of
        /// true.
        /// </summary>
        private static void OnAllowRebrandChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
        }
    }
}
