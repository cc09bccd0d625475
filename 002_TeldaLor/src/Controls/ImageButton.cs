using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TeldaLor.Controls
{
    /// <summary>
    /// A button that shows an image for each state: normal, mouse over, pressed and disabled.
    /// The image paths are relative to the assembly (e.g. "Images\\callctrl_hold_BT.png") and are
    /// loaded as pack resources; a state without its own image shows the normal one.
    /// </summary>
    public class ImageButton : Button
    {
        #region Private fields

        private readonly Image image = new Image();
        private readonly DispatcherTimer blinkTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        private string imageNormal, imageOver, imageDown, imageDisabled;

        #endregion

        #region Constructor

        public ImageButton()
        {
            this.Content = this.image;
            // An image with no art still takes an icon's size, so the button can be seen and clicked.
            this.image.MinWidth = this.image.MinHeight = 16;
            this.IsEnabledChanged += (s, e) => this.UpdateImage();
            this.MouseEnter += (s, e) => this.UpdateImage();
            this.MouseLeave += (s, e) => this.UpdateImage();
            this.PreviewMouseLeftButtonDown += (s, e) => this.ShowImage(this.imageDown);
            this.PreviewMouseLeftButtonUp += (s, e) => this.UpdateImage();
            this.blinkTimer.Tick += (s, e) => this.image.Opacity = this.image.Opacity < 1 ? 1 : 0.3;
        }

        #endregion

        #region Public members

        public string ImageNormal
        {
            get { return this.imageNormal; }
            set { this.imageNormal = value; this.UpdateImage(); }
        }

        public string ImageOver
        {
            get { return this.imageOver; }
            set { this.imageOver = value; this.UpdateImage(); }
        }

        public string ImageDown
        {
            get { return this.imageDown; }
            set { this.imageDown = value; this.UpdateImage(); }
        }

        public string ImageDisabled
        {
            get { return this.imageDisabled; }
            set { this.imageDisabled = value; this.UpdateImage(); }
        }

        /// <summary>
        /// Starts or stops blinking the image (its opacity alternates every half second).
        /// </summary>
        public void BlinkImage(bool blink)
        {
            if (blink)
            {
                this.blinkTimer.Start();
            }
            else
            {
                this.blinkTimer.Stop();
                this.image.Opacity = 1;
            }
        }

        #endregion

        #region Private functions

        private void UpdateImage()
        {
            this.ShowImage(!this.IsEnabled ? this.imageDisabled : this.IsMouseOver ? this.imageOver : this.imageNormal);
        }

        private void ShowImage(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = this.imageNormal;
            }
            this.image.Source = string.IsNullOrEmpty(path) ? null : new BitmapImage(new Uri("pack://application:,,,/TeldaLor;component/" + path.Replace('\\', '/')));
        }

        #endregion
    }
}
