namespace CalriRo {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using TalriVia.Properties;
    using Primitives = System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for UserControlSettingsOutlook.xaml
    /// </summary>

    public partial class UserControlSettingsOutlook : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public UserControlSettingsOutlook()
        {
            InitializeComponent();
        }

        #region methods

        /// <summary>
        /// Update all the bindings of all the controls in the form.
        /// </summary>
        public void Update()
        {
            // Bindings use UpdateSourceTrigger=Explicit, so checkbox changes reach
            // Settings.Default only through these UpdateSource calls; until then the stored values
            // stay untouched.
            var expression = chkAppointment.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();

            expression = chkWebConference.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();

            expression = chkAudioConference.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();

            expression = chkDialAudioConference.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();

            expression = chkLauchWebConference.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();
            
            // Must run after every UpdateSource above, otherwise the saved file misses the latest
            // checkbox states.
            Settings.Default.Save();
        }

        #endregion

        #region events and handlers

        /// <summary>
        /// (Un)Checked handler of the CheckBox chkAppointment.
        /// </summary>
        /// <param name="sender">The CheckBox control.</param>
        /// <param name="e">The arguments of the event.</param>
        private void chkAppointment_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while InitializeComponent is still loading, before gridConfDetails
            // exists, because chkAppointment comes first in the XAML.
            if (gridConfDetails != null) 
                gridConfDetails.IsEnabled = (bool) chkAppointment.IsChecked;
        }

        #endregion       
    }
}
