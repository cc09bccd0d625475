/*
 * A button that exposes LED state as dependency properties (three visibilities and an opacity) for
 * its template to bind to, and can make the LED flash by animating LedOpacity. FlashLed keeps a
 * flag so that a repeated request for the current state does nothing. Starting a flash runs an
 * endless fade loop on the opacity, and stopping replaces that loop and sets the opacity back to
 * full.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalriRo
{
    public class FeatureButton : System.Windows.Controls.Button
    {
        /// <summary>
        /// Upper bound on the frame rate for UI animations; FlashLed clamps its chosen rate to this
        /// value.
        /// </summary>
        public static readonly int MAX_UI_FRAMERATE = 10;
        /// <summary>
        /// True while the endless flash animation is running, so FlashLed can ignore a request that
        /// matches the current state.
        /// </summary>
        bool flashing;

        public static readonly DependencyProperty LedOffVisibilityProperty =
            DependencyProperty.Register("LedOffVisibility", typeof(Visibility), typeof(FeatureButton));
        public Visibility LedOffVisibility
        {
            get { return (Visibility)GetValue(LedOffVisibilityProperty); }
            set { SetValue(LedOffVisibilityProperty, value); }
        }

        public static readonly DependencyProperty LedGreenVisibilityProperty =
            DependencyProperty.Register("LedGreenVisibility", typeof(Visibility), typeof(FeatureButton));
        public Visibility LedGreenVisibility
        {
            get { return (Visibility)GetValue(LedGreenVisibilityProperty); }
            set { SetValue(LedGreenVisibilityProperty, value); }
        }

        public static readonly DependencyProperty LedRedVisibilityProperty =
            DependencyProperty.Register("LedRedVisibility", typeof(Visibility), typeof(FeatureButton));
        public Visibility LedRedVisibility
        {
            get { return (Visibility)GetValue(LedRedVisibilityProperty); }
            set { SetValue(LedRedVisibilityProperty, value); }
        }

        public static readonly DependencyProperty LedOpacityProperty =
            DependencyProperty.Register("LedOpacity", typeof(double), typeof(FeatureButton));
        public double LedOpacity
        {
            get { return (double)GetValue(LedOpacityProperty); }
            set { SetValue(LedOpacityProperty, value); }
        }

        public void FlashLed(bool flash)
        {
            if (flash == flashing)
                return;

            DoubleAnimation animation = new DoubleAnimation();
            if (flash)
            {
                flashing = true;
                animation.From = 1;
                animation.To = 0;
                // A 500 ms fade from 1 to 0 that auto-reverses gives one full off-and-on cycle
                // each second, repeated forever.
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                animation.AutoReverse = true;
                animation.RepeatBehavior = RepeatBehavior.Forever;
                // The requested 2 frames per second is below the cap of 10, so the clamp leaves it
                // at 2, keeping redraws for the flash low.
                int frameRate = 2;
                if (frameRate > FeatureButton.MAX_UI_FRAMERATE)
                    frameRate = FeatureButton.MAX_UI_FRAMERATE;
                Timeline.SetDesiredFrameRate(animation, frameRate);
                this.BeginAnimation(LedOpacityProperty, animation);
            }
            else
            {
                flashing = false;
                // Beginning a new one-shot animation on the same property replaces the endless
                // loop before the opacity is set back to 1.
                animation.RepeatBehavior = new RepeatBehavior(1);
                this.BeginAnimation(LedOpacityProperty, animation);
                this.LedOpacity = 1;
            }
        }
    }
}
