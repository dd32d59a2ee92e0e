/*
 * A button that carries twelve string image paths: a left, body and right piece for each of the
 * normal, hover, pressed and disabled looks. All twelve are dependency properties with an empty
 * default and AffectsRender. All share one change callback that, for a non-empty path, opens the
 * matching application resource stream and disposes it straight away. The class keeps Button as
 * its default style key, so the paths take effect only where a style or template applied to it
 * binds them.
 */
namespace VelriMex.WPFControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class SlicedImageButton : Button
    {
        #region Dependency Properties

        /// <summary>
        /// Normal set: left, body and right paths, each empty by default. An empty string means no
        /// image and skips the resource lookup in the change callback.
        /// </summary>
        public static readonly DependencyProperty NormalImageLeftProperty = DependencyProperty.Register(
            "NormalImageLeft", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty NormalImageBodyProperty = DependencyProperty.Register(
            "NormalImageBody", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty NormalImageRightProperty = DependencyProperty.Register(
            "NormalImageRight", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        /// <summary>
        /// Hover set, declared the same way as the normal set. Each registration name has to match
        /// its wrapper property below for XAML and bindings to resolve it.
        /// </summary>
        public static readonly DependencyProperty HoverImageLeftProperty = DependencyProperty.Register(
            "HoverImageLeft", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty HoverImageBodyProperty = DependencyProperty.Register(
            "HoverImageBody", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty HoverImageRightProperty = DependencyProperty.Register(
            "HoverImageRight", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        /// <summary>
        /// Pressed set: again three paths sharing the same metadata and callback.
        /// </summary>
        public static readonly DependencyProperty PressedImageLeftProperty = DependencyProperty.Register(
            "PressedImageLeft", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty PressedImageBodyProperty = DependencyProperty.Register(
            "PressedImageBody", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty PressedImageRightProperty = DependencyProperty.Register(
            "PressedImageRight", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        /// <summary>
        /// Disabled set. Like the others, each name is registered once for this type; registering a
        /// duplicate name here would throw when the type is initialized.
        /// </summary>
        public static readonly DependencyProperty DisabledImageLeftProperty = DependencyProperty.Register(
            "DisabledImageLeft", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty DisabledImageBodyProperty = DependencyProperty.Register(
            "DisabledImageBody", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        public static readonly DependencyProperty DisabledImageRightProperty = DependencyProperty.Register(
            "DisabledImageRight", typeof(string), typeof(SlicedImageButton),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

        #endregion

        #region Constructors

        static SlicedImageButton()
        {
            // Uses the stock Button style key, so the control looks like a plain Button until a
            // style keyed to this type, or set on the instance, supplies a sliced-image template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SlicedImageButton), new FrameworkPropertyMetadata(typeof(Button)));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. XAML and bindings set the
        /// dependency property directly, so logic added here would be skipped.
        /// </summary>
        public string NormalImageLeft
        {
            get { return (string)GetValue(NormalImageLeftProperty); }
            set { SetValue(NormalImageLeftProperty, value); }
        }

        public string NormalImageBody
        {
            get { return (string)GetValue(NormalImageBodyProperty); }
            set { SetValue(NormalImageBodyProperty, value); }
        }

        public string NormalImageRight
        {
            get { return (string)GetValue(NormalImageRightProperty); }
            set { SetValue(NormalImageRightProperty, value); }
        }

        /// <summary>
        /// Hover pieces. Each getter casts the stored value back to string, which holds because the
        /// property is registered with type string.
        /// </summary>
        public string HoverImageLeft
        {
            get { return (string)GetValue(HoverImageLeftProperty); }
            set { SetValue(HoverImageLeftProperty, value); }
        }

        public string HoverImageBody
        {
            get { return (string)GetValue(HoverImageBodyProperty); }
            set { SetValue(HoverImageBodyProperty, value); }
        }

        public string HoverImageRight
        {
            get { return (string)GetValue(HoverImageRightProperty); }
            set { SetValue(HoverImageRightProperty, value); }
        }

        /// <summary>
        /// Pressed pieces, following the same wrapper pattern as the sets above.
        /// </summary>
        public string PressedImageLeft
        {
            get { return (string)GetValue(PressedImageLeftProperty); }
            set { SetValue(PressedImageLeftProperty, value); }
        }

        public string PressedImageBody
        {
            get { return (string)GetValue(PressedImageBodyProperty); }
            set { SetValue(PressedImageBodyProperty, value); }
        }

        public string PressedImageRight
        {
            get { return (string)GetValue(PressedImageRightProperty); }
            set { SetValue(PressedImageRightProperty, value); }
        }

        /// <summary>
        /// Disabled pieces; they complete the four looks, each with its three slices.
        /// </summary>
        public string DisabledImageLeft
        {
            get { return (string)GetValue(DisabledImageLeftProperty); }
            set { SetValue(DisabledImageLeftProperty, value); }
        }

        public string DisabledImageBody
        {
            get { return (string)GetValue(DisabledImageBodyProperty); }
            set { SetValue(DisabledImageBodyProperty, value); }
        }

        public string DisabledImageRight
        {
            get { return (string)GetValue(DisabledImageRightProperty); }
            set { SetValue(DisabledImageRightProperty, value); }
        }

        #endregion

        /// <summary>
        /// Runs for all twelve properties, so it cannot tell which piece changed; it reads only the
        /// new value.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            string path = e.NewValue as string;
            // Null or empty values, including every default, return before any lookup, so clearing
            // a path does no resource work.
            if (string.IsNullOrEmpty(path)) return;
            // Builds a relative-or-absolute Uri, fetches its resource stream through Application
            // and disposes it immediately. The ?. skips Dispose when no result comes back. An
            // ill-formed path makes the Uri constructor throw during the property set.
            Application.GetResourceStream(new Uri(path, UriKind.RelativeOrAbsolute))?.Stream.Dispose();
        }
    }
}
