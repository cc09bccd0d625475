using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace CalriRo
{
    /// <summary>
    /// A progress indicator: a three-quarter ring that turns once a second while the control is
    /// visible.
    /// </summary>
    public class Spinner : UserControl
    {
        private readonly RotateTransform rotation = new RotateTransform();

        public Spinner()
        {
            Ellipse ring = new Ellipse
            {
                Stroke = Brushes.SteelBlue,
                StrokeThickness = 3,
                StrokeDashArray = new DoubleCollection { 6, 2 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = this.rotation
            };
            this.Content = ring;
            this.IsVisibleChanged += delegate { this.Turn(this.IsVisible); };
        }

        private void Turn(bool on)
        {
            // A null animation removes the running one, so a hidden spinner stops animating and
            // the angle falls back to its base value of 0.
            DoubleAnimation turn = on ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever } : null;
            this.rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        }
    }
}
