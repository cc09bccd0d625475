/*
 * Defines a WPF control that draws an incoming or outgoing call icon with a badge. Apart from the
 * static constructor, the class only declares dependency properties and their CLR wrappers. It has
 * no drawing code of its own, so its appearance comes entirely from the default style that the
 * static constructor ties to this type. Because the values are dependency properties, a template
 * can bind to them and a style, binding or animation can set them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TeldaLor.Controls
{
    /// <summary>
    /// Control for incoming/outgoing call icons
    /// </summary>
    public class CallIcon : Control
    {
        #region constructors

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up a style keyed by typeof(CallIcon) rather
        /// than inheriting the Control style. Without this, the control would have no template and
        /// would render nothing.
        /// </summary>
        static CallIcon()
        {
            // overrides default style
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CallIcon), new FrameworkPropertyMetadata(typeof(CallIcon)));
        }

        #endregion

        /// <summary>
        /// Defaults to CallIconType.None, so a freshly created icon shows no particular call kind
        /// until a caller sets the type.
        /// </summary>
        public static readonly DependencyProperty CallIconTypeProperty =
            DependencyProperty.Register("CallIconType", typeof(CallIconType),
            typeof(CallIcon), new FrameworkPropertyMetadata(CallIconType.None));

        /// <summary>
        /// NaN is WPF's "auto" size, so by default the badge height is left to layout instead of
        /// being fixed.
        /// </summary>
        public static readonly DependencyProperty IconBadgeHeightProperty =
            DependencyProperty.Register("IconBadgeHeight", typeof(double),
            typeof(CallIcon), new FrameworkPropertyMetadata(Double.NaN));

        /// <summary>
        /// The badge sits at the left edge unless a caller sets another alignment.
        /// </summary>
        public static readonly DependencyProperty IconBadgeHorizontalAlignmentProperty =
            DependencyProperty.Register("IconBadgeHorizontalAlignment",
            typeof(HorizontalAlignment), typeof(CallIcon),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// The margin defaults to zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty IconBadgeMarginProperty =
            DependencyProperty.Register("IconBadgeMargin", typeof(Thickness),
            typeof(CallIcon), new FrameworkPropertyMetadata(new Thickness(0)));

        /// <summary>
        /// A Transparent default keeps the badge invisible until a caller supplies a fill brush.
        /// </summary>
        public static readonly DependencyProperty IconBadgeFillProperty =
            DependencyProperty.Register("IconBadgeFill", typeof(Brush),
            typeof(CallIcon), new FrameworkPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Like the badge fill, the icon fill is invisible until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty IconFillProperty =
            DependencyProperty.Register("IconFill", typeof(Brush),
            typeof(CallIcon), new FrameworkPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// The icon width is also NaN, so it follows layout unless a caller sets it.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(double),
            typeof(CallIcon), new FrameworkPropertyMetadata(Double.NaN));

        /// <summary>
        /// Gets or sets the call icon type to display
        /// </summary>
        public CallIconType CallIconType
        {
            get { return (CallIconType)GetValue(CallIconTypeProperty); }
            set { SetValue(CallIconTypeProperty, value); }
        }

        public double IconBadgeHeight
        {
            get { return (double)GetValue(IconBadgeHeightProperty); }
            set { SetValue(IconBadgeHeightProperty, value); }
        }

        public HorizontalAlignment IconBadgeHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(
                    IconBadgeHorizontalAlignmentProperty);
            }
            set { SetValue(IconBadgeHorizontalAlignmentProperty, value); }
        }

        public Thickness IconBadgeMargin
        {
            get { return (Thickness)GetValue(IconBadgeMarginProperty); }
            set { SetValue(IconBadgeMarginProperty, value); }
        }

        public Brush IconBadgeFill
        {
            get { return (Brush)GetValue(IconBadgeFillProperty); }
            set { SetValue(IconBadgeFillProperty, value); }
        }

        public Brush IconFill
        {
            get { return (Brush)GetValue(IconFillProperty); }
            set { SetValue(IconFillProperty, value); }
        }

        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }
    }
}
