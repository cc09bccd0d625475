/*
 * A smiley picker window tied to one IM control. Clicking an image sends its Tag to that control
 * as an emoticon and closes the window. Losing focus or keyboard focus also closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CalriRo
{
    public partial class WindowIMSmileys : Window, IComponentConnector
    {
        /// <summary>
        /// Cleared by Window_Closed, so GetInstance returns null once the window has closed.
        /// </summary>
        private static WindowIMSmileys instance = null;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public static WindowIMSmileys GetInstance()
        {
            return instance;
        }

        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        private UserControlIM ownerControl = null;

        public WindowIMSmileys(UserControlIM parent)
        {
            this.InitializeComponent();
            try
            {
                ownerControl = parent;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            instance = null;
        }
        private void Control_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (ownerControl != null && img != null)
            {
                // The Tag is read with ToString, so every smiley image needs a non-null Tag
                // holding the emoticon code.
                ownerControl.addEmoticontoCurrentIM(img.Tag.ToString());
            }
            // The handler is removed before Close so that losing keyboard focus during closing
            // does not call Close a second time.
            this.LostKeyboardFocus -= Window_LostKeyboardFocus;
            this.Close();
        }

        private void Window_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            this.Close();
        }
    }
}
