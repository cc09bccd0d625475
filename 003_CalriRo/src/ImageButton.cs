using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CalriRo
{
    /// <summary>
    /// A button drawn as an image, with one image address (a pack URI) for each state: normal, mouse
    /// over, pressed and disabled. A state without an image shows the normal one.
    /// </summary>
    public class ImageButton : Button
    {
        #region Private fields

        private readonly Image image = new Image();
        private string imageNormal, imageOver, imageDown, imageDisabled;
        private bool isDown;

        #endregion

        #region Constructor

        public ImageButton()
        {
            this.Content = this.image;
            // An image with no art still takes an icon's size, so the button can be seen and clicked.
            this.image.MinWidth = this.image.MinHeight = 16;
            this.IsEnabledChanged += delegate { this.ShowState(); };
            this.MouseEnter += delegate { this.ShowState(); };
            this.MouseLeave += delegate { this.isDown = false; this.ShowState(); };
            this.PreviewMouseLeftButtonDown += delegate { this.isDown = true; this.ShowState(); };
            this.PreviewMouseLeftButtonUp += delegate { this.isDown = false; this.ShowState(); };
        }

        #endregion

        #region Public members

        public string ImageNormal
        {
            get { return this.imageNormal; }
            set { this.imageNormal = value; this.ShowState(); }
        }

        public string ImageOver
        {
            get { return this.imageOver; }
            set { this.imageOver = value; this.ShowState(); }
        }

        public string ImageDown
        {
            get { return this.imageDown; }
            set { this.imageDown = value; this.ShowState(); }
        }

        public string ImageDisabled
        {
            get { return this.imageDisabled; }
            set { this.imageDisabled = value; this.ShowState(); }
        }

        /// <summary>
        /// Starts or stops fading the image in and out (one cycle a second).
        /// </summary>
        public void BlinkImage(bool blink)
        {
            DoubleAnimation fade = null;
            if (blink)
            {
                fade = new DoubleAnimation(1, 0.3, TimeSpan.FromSeconds(0.5)) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever };
            }
            // A null animation removes the running one and restores full opacity.
            this.image.BeginAnimation(UIElement.OpacityProperty, fade);
        }

        #endregion

        #region Private functions

        private void ShowState()
        {
            string path = !this.IsEnabled ? this.imageDisabled : this.isDown ? this.imageDown : this.IsMouseOver ? this.imageOver : this.imageNormal;
            if (string.IsNullOrEmpty(path))
            {
                path = this.imageNormal;
            }
            try
            {
                this.image.Source = string.IsNullOrEmpty(path) ? null : ImageFactory.Instance.Load(new Uri(path, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                this.image.Source = null;
            }
        }

        #endregion
    }
}
