using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace VelriMex.WPFControls
{
    /// <summary>
    /// A ContentControl that shows AdornerContent in the adorner layer over itself while IsAdornerVisible is true.
    /// The adorner content has the control's size and is shifted by Adorner.OffsetX / OffsetY.
    /// </summary>
    public class AdornedControl : ContentControl
    {
        public static readonly DependencyProperty AdornerContentProperty = DependencyProperty.Register("AdornerContent", typeof(FrameworkElement), typeof(AdornedControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsAdornerVisibleProperty = DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl), new FrameworkPropertyMetadata(false, OnIsAdornerVisibleChanged));

        /// <summary>
        /// The element shown in the adorner layer.
        /// </summary>
        public FrameworkElement AdornerContent
        {
            get { return (FrameworkElement)GetValue(AdornerContentProperty); }
            set { SetValue(AdornerContentProperty, value); }
        }

        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        /// <summary>
        /// The adorner that hosts AdornerContent; null until it is first shown.
        /// </summary>
        public FrameworkElementAdorner Adorner { get; private set; }

        private static void OnIsAdornerVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on AdornedControl, so sender is always one.
            var adornedControl = sender as AdornedControl;

            if ((bool)e.NewValue)
                adornedControl.ShowAdorner();
            else
                adornedControl.HideAdorner();
        }

        private void ShowAdorner()
        {
            // With no content, or no adorner layer yet (not in a visual tree), nothing is shown.
            // The adorner then appears only after IsAdornerVisible is set to true again.
            if (AdornerContent == null) return;

            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer == null) return;

            // The adorner is created once and reused, so later changes to AdornerContent do not
            // replace it.
            if (Adorner == null)
                Adorner = new FrameworkElementAdorner(AdornerContent, this);
            // A parent means it is already in a layer; this avoids adding it twice.
            if (VisualTreeHelper.GetParent(Adorner) == null)
                adornerLayer.Add(Adorner);
        }

        private void HideAdorner()
        {
            if (Adorner == null) return;

            // The adorner is removed from whatever layer holds it but kept for the next show.
            var adornerLayer = VisualTreeHelper.GetParent(Adorner) as AdornerLayer;
            if (adornerLayer != null)
                adornerLayer.Remove(Adorner);
        }
    }
}
