namespace CalriRo
{
	using System.Windows;
	using System.Windows.Input;
	using System;
	using System.Media;
	using System.Reflection;

	public partial class WindowAboutDialog : Window
	{
		public WindowAboutDialog()
		{
			this.InitializeComponent();
			this.label5.Content = UserControlMain.GetInstance().GetProductVersion(Assembly.GetExecutingAssembly().GetName().Version.ToString());
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			try
			{
				label4.Content=UserControlMain.GetInstance().ResourceStrings["String_Copyright"].ToString();
			}
			catch(Exception ex)
			{
				UserControlMain.GetInstance().CalriRoLogger.LogError("WindowAboutDialog", "Exception occured in constructor", new object[]{"INNEREXCEPTION : " + ex.InnerException,"STACKTRACE : "+ex.StackTrace});
			}	
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
        }

		private void CustomBackground_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// DragMove needs the left button held, which this MouseLeftButtonDown handler ensures.
			this.DragMove();
		}
	}
}
