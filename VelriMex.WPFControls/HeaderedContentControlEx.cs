/*
 * A headered content control that adds three header settings as dependency properties: visibility,
 * height and background brush. They default to visible, NaN and gray. The class adds no behavior
 * of its own, and OnApplyTemplate only defers to the base class. Its default style key points at
 * this type, so its look comes from a style keyed on HeaderedContentControlEx.
 */
namespace VelriMex.WPFControls
{
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Media;
    using System.Windows.Controls;

    public class HeaderedContentControlEx : HeaderedContentControl
    {
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(HeaderedContentControlEx),
            new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// NaN leaves the height unset; bound to a Height, WPF layout treats it as auto-sized.
        /// </summary>
        public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register("HeaderHeight", typeof(double), typeof(HeaderedContentControlEx),
            new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Brushes.Gray is one shared brush, so every instance starts out with the same brush
        /// object.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(HeaderedContentControlEx),
            new FrameworkPropertyMetadata(Brushes.Gray));

        static HeaderedContentControlEx()
        {
            // Makes the control look up a style keyed on HeaderedContentControlEx rather than the
            // base control's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedContentControlEx), new FrameworkPropertyMetadata(typeof(HeaderedContentControlEx)));
        }

        public HeaderedContentControlEx()
            : base()
        {
        }

        public Visibility HeaderVisibility
        {
            get
            {
                return (Visibility)GetValue(HeaderVisibilityProperty);
            }
            set
            {
                SetValue(HeaderVisibilityProperty, value);
            }
        }

        public double HeaderHeight
        {
            get
            {
                return (double)GetValue(HeaderHeightProperty);
            }
            set
            {
                SetValue(HeaderHeightProperty, value);
            }
        }

        /// <summary>
        /// 设置 Header 的底色画刷
        /// </summary>
        [Bindable(true)]
        public Brush HeaderBackground
        {
            get
            {
                return GetValue(HeaderBackgroundProperty) as Brush;
            }

            set
            {
                SetValue(HeaderBackgroundProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
