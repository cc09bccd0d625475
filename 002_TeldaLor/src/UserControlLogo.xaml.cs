/*
 * When the control loads with AllowRebrand true, which is its default, it replaces the ImageLogo
 * source with a logo image file found relative to the current working directory. If the file is
 * missing nothing changes, and any exception while loading is written to trace output, so the
 * existing logo stays.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TeldaLor
{
	public partial class UserControlLogo : UserControl
	{
		public static readonly DependencyProperty AllowRebrandProperty =
			DependencyProperty.Register(nameof(AllowRebrand), typeof(bool),
			typeof(UserControlLogo), new FrameworkPropertyMetadata(true, OnAllowRebrandChanged));

		public bool AllowRebrand
		{
			get => (bool)GetValue(AllowRebrandProperty);
			set => SetValue(AllowRebrandProperty, value);
		}

		public UserControlLogo()
		{
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (AllowRebrand)
			{
				try
				{
					var filePath = "Images\\logo.png";
					if (!filePath.Equals("", StringComparison.Ordinal) && File.Exists(filePath))
					{
						var bi = new BitmapImage();
						bi.BeginInit();
						bi.UriSource = new Uri(Path.GetFullPath(filePath));
						// Decodes the bitmap at 127 pixels wide, with the height scaled to keep
						// the aspect ratio, so the full-size image is not held in memory.
						bi.DecodePixelWidth = 127;
						bi.EndInit();
						ImageLogo.Source = bi;
					}
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(ex.ToString());
				}
			}
		}

		private static void OnAllowRebrandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
		}
	}
}
