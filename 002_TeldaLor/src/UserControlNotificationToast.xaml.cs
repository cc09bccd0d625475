/*
 * Shows a notice that, once loaded, fades from its current opacity to 0.7 over 3 seconds and
 * starts a 7.5-second timer. When the timer fires, the notice fades to zero over 3 seconds, and
 * the public BeginFade starts that same fade on demand. Any fade toward an opacity below 0.7 sets
 * the shared fadingOut flag. When such a fade completes, the notice either fades back in, if
 * RetryNotification is set, or closes by removing itself from its parent StackPanel. StopFade
 * cancels the animation and clears the flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Timers;

namespace TeldaLor
{
    public partial class UserControlNotificationToast : UserControl
    {
        private const double normalOpacity = 0.7;
        /// <summary>
        /// Milliseconds, used as the timer interval; the two fade times below are seconds.
        /// </summary>
        private const double normalTime = 7500;
        private const double startFadeTime = 3;
        private const double endFadeTime = 3;

        /// <summary>
        /// A single animation object is reused for every fade, and its Completed handler decides
        /// what follows a fade-out.
        /// </summary>
        DoubleAnimation animate;
        /// <summary>
        /// Started when the notice is loaded; when it elapses the notice fades out and closes.
        /// </summary>
        public System.Timers.Timer fadeOutTimer;
        bool fadingOut = false;
        bool retryNotification = false;

        public string Note
        {
            // Throws if the label has no content.
            get { return lblNote.Content.ToString(); }
            set { lblNote.Content = value; }
        }

        public bool RetryNotification
        {
            get { return retryNotification; }
            set { retryNotification = value; }
        }

        public UserControlNotificationToast()
        {
            InitializeComponent();
            Loaded += UserControlNotificationToast_Loaded;

            animate = new DoubleAnimation();
            animate.Completed += animate_Completed;

            fadeOutTimer = new System.Timers.Timer();
            fadeOutTimer.Interval = normalTime;
            fadeOutTimer.Elapsed += fadeOutTimer_Elapsed;
        }

        private void UserControlNotificationToast_Loaded(object sender, RoutedEventArgs e)
        {
            BeginFade(this.Opacity, normalOpacity, startFadeTime);
            // The timer keeps its default auto-reset, so it fires every 7.5 seconds until
            // CloseControl stops it.
            fadeOutTimer.Start();
        }

        private delegate void CloseControlHandler();

        void fadeOutTimer_Elapsed(object sender, ElapsedEventArgs args)
        {
            if (!this.CheckAccess())
            {
                // Elapsed runs on a thread-pool thread, so the handler requeues itself on the UI
                // dispatcher with the same arguments before it touches opacity.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ElapsedEventHandler(fadeOutTimer_Elapsed), sender, args);
                return;
            }

            BeginFade(this.Opacity, 0, endFadeTime);
        }

        void animate_Completed(object sender, EventArgs args)
        {
            if (fadingOut)
            {
                if (retryNotification)
                {
                    // With RetryNotification set, the notice fades back to normal opacity instead
                    // of closing.
                    BeginFade(this.Opacity, normalOpacity, startFadeTime);
                }
                else
                    CloseControl();
            }
        }

        public void BeginFade()
        {
            BeginFade(this.Opacity, 0, endFadeTime);
        }

        private void BeginFade(double from, double to, double time)
        {
            // Only a fall below the normal opacity counts as fading out (the fade from 1.0 to
            // normal on load does not), and fading in never clears the flag; StopFade does.
            if (to < normalOpacity)
                fadingOut = true;

            animate.From = from;
            animate.To = to;
            animate.Duration = new Duration(TimeSpan.FromSeconds(time));

            BeginAnimation(UserControlNotificationToast.OpacityProperty, animate);
        }

        public void StopFade()
        {
            // The animation must be cleared first, because otherwise the animated value would
            // override the local opacity set on the next line.
            this.BeginAnimation(UserControlNotificationToast.OpacityProperty, null);
            this.Opacity = normalOpacity;
            fadingOut = false;
        }

        public void CloseControl()
        {
            if (!this.CheckAccess())
            {
                // Runs synchronously on the UI thread, so the notice is removed before the call
                // returns.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new CloseControlHandler(CloseControl));
                return;
            }

            try
            {
                if (fadeOutTimer != null)
                {
                    fadeOutTimer.Stop();
                    fadeOutTimer.Dispose();
                }

                if (this.Parent != null)
                {
                    if (this.Parent is StackPanel parentStackPanel)
                    {
                        parentStackPanel.Children.Remove(this);
                        // Removing the last notice from the panel closes the shared toast window.
                        if (parentStackPanel.Children.Count == 0)
                        {
                            WindowCallToast.Instance.CloseWindow();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
    }
}
