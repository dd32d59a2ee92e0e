/*
 * A toggle button that stores image paths for its normal, hover, pressed, disabled and checked
 * looks as string dependency properties. It keeps the plain ToggleButton default style, so the
 * paths change the visuals only where a style or template binds them. Each time a path is set to a
 * non-empty value, a shared change callback resolves it as an application resource and disposes
 * the stream it opens.
 */
namespace VelriMex.WPFControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    public class ImageToggleButton : ToggleButton
    {
        /// <summary>
        /// AffectsRender marks the button for re-rendering whenever this path changes. The other
        /// four paths are registered the same way, with the same callback.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register(
            "NormalImage", typeof(string), typeof(ImageToggleButton), 
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register(
            "HoverImage", typeof(string), typeof(ImageToggleButton), 
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register(
            "PressedImage", typeof(string), typeof(ImageToggleButton), 
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register(
            "DisabledImage", typeof(string), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.Register(
            "CheckedImage", typeof(string), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        static ImageToggleButton()
        {
            // Keeps ToggleButton as the default style key, so this subclass draws with the stock
            // toggle button style unless a style of its own is applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageToggleButton), new FrameworkPropertyMetadata(typeof(ToggleButton)));
        }

        public string NormalImage
        {
            get { return (string)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public string HoverImage
        {
            get { return (string)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public string PressedImage
        {
            get { return (string)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        public string DisabledImage
        {
            get { return (string)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        public string CheckedImage
        {
            get { return (string)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        /// <summary>
        /// Shared by all five paths, so it reads only the new value and cannot tell which look
        /// changed.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            string path = e.NewValue as string;
            // Null or empty values, including every default, return before any resource lookup.
            if (string.IsNullOrEmpty(path)) return;
            // Opens the resource for the new path and disposes its stream at once. The ?. skips
            // the dispose when no result comes back. A path that is not a valid URI makes the Uri
            // constructor throw from inside the property set.
            Application.GetResourceStream(new Uri(path, UriKind.RelativeOrAbsolute))?.Stream.Dispose();
        }
    }
}
