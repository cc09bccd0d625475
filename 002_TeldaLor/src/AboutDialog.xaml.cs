using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Reflection;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            // The assembly version string is formatted by the main window's singleton, so
            // MainWindow.Instance must already exist when this dialog is built.
            label3.Text = MainWindow.Instance.GetProductVersion(Assembly.GetExecutingAssembly().GetName().Version.ToString());

            try
            {
                label4.Text = ACAUtility.ResourceStrings["String_Galdevia_Copyright"].ToString();
            }
            catch { }

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Speech runs on a pool thread, so the dialog appears without waiting for the prompt
            // to finish.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                new MessageTTS(ACAUtility.ResourceStrings["String_About"].ToString() + ACAUtility.ResourceStrings["String_Opened"].ToString(), "ScreenExit"));                         

            this.btnOK.GotFocus += new RoutedEventHandler(btnOK_GotFocus);
		}

		void btnOK_GotFocus(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                new MessageTTS(ACAUtility.ResourceStrings["String_Okay"].ToString(), "ScreenExit"));
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {

            ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                new MessageTTS(ACAUtility.ResourceStrings["String_About"].ToString() + ACAUtility.ResourceStrings["String_Closed"].ToString(), "ScreenExit"));

            Close();
        }

        private void CustomBackground_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
