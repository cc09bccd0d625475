/*
 * A dialog for placing a call to a number, with the number box prefilled from the constructor
 * argument when that argument is non-empty. The Call button's enabled state comes from the login
 * status of the adapter on the UserControlMain instance. Clicking Call with non-empty text passes
 * the number to UserControlMain.MakeCall, with two empty strings, and closes the window. Close and
 * Cancel both just close the window, and pressing on the background lets the user drag it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for WindowCallOptions.xaml
    /// </summary>
    public partial class WindowCallOptions : Window
    {
       

        public WindowCallOptions(string number)
        {
            InitializeComponent();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            
            
            if (!string.IsNullOrEmpty(number))
            {

                NumberTextBox.Text = number;

            }

            // The login status is read once, at construction, and nothing in this class updates
            // the button afterwards.
            ButtonCall.IsEnabled = UserControlMain.GetInstance().Adapter.IsUserLoggedIn;

          
        }
        


        


        #region Events


        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        private void Window_Closed(object sender, EventArgs e)
        {
            
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
           
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        #endregion





        private void CustomBackground_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
               
                default:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private void ButtonCall_Click(object sender, RoutedEventArgs e)
        {

            // Empty text leaves the window open and places no call.
            if (!string.IsNullOrEmpty(NumberTextBox.Text))
            {
                UserControlMain.GetInstance().MakeCall(NumberTextBox.Text, "", "");
                this.Close();
            }



        }

    

      
    }
}
