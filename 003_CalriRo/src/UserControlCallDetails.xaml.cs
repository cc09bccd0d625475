/*
 * An input panel for a call's subject and account code that reports to its host through two
 * events. OK raises CallDetailsUpdatedEvent with both text box values, and Close raises
 * CallDetailsCloseEvent. On load, keyboard focus goes to the subject box, and when the grid loses
 * focus it is dimmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlCallDetails.xaml
    /// </summary>

    #region delegates

    public partial class UserControlCallDetails : UserControl
    {
        public delegate void ButtonPressedEvent(String subjectOfCall, String accountCode);
        public event ButtonPressedEvent CallDetailsUpdatedEvent;

        public delegate void CloseEvent();
        public event CloseEvent CallDetailsCloseEvent;
        #endregion
        #region Constructors

        public UserControlCallDetails()
        {
            InitializeComponent();
        }
        #endregion

        #region Events

        private void Grid_LostFocus(object sender, RoutedEventArgs e)
        {
            // Dims the panel to 70% opacity; nothing in this class sets it back.
            CallDetails_Grid.Opacity = 0.7;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The event is invoked directly, so a host must subscribe before the buttons are used.
            this.CallDetailsUpdatedEvent(this.txtSubjectofCall.Text, this.txtAcctCode.Text);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CallDetailsCloseEvent();
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtSubjectofCall.Focus();

        }
        

    }
}
