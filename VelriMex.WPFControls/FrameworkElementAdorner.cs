/*
 * Shows one framework element in another element's adorner layer. The child is registered as both
 * logical and visual child, measured to the adorned element's render size, and arranged at that
 * size shifted by OffsetX and OffsetY. Changing an offset invalidates arrange, so the child moves
 * on the next layout pass.
 */
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace VelriMex.WPFControls
{
    /// <summary>
    /// The adorner of an AdornedControl: hosts one element, sized like the adorned element
    /// and shifted by OffsetX / OffsetY.
    /// </summary>
    public class FrameworkElementAdorner : Adorner
    {
        private readonly FrameworkElement child;
        private double offsetX;
        private double offsetY;

        public FrameworkElementAdorner(FrameworkElement adornerChildElement, FrameworkElement adornedElement)
            : base(adornedElement)
        {
            this.child = adornerChildElement;

            // As logical child the element takes part in logical-tree lookups; as visual child it
            // is rendered and hit-tested, matching the count of one and GetVisualChild.
            AddLogicalChild(adornerChildElement);
            AddVisualChild(adornerChildElement);
        }

        public double OffsetX
        {
            get { return offsetX; }
            set
            {
                offsetX = value;
                // Only arrange is invalidated, because the measured size never depends on the
                // offsets.
                InvalidateArrange();
            }
        }

        public double OffsetY
        {
            get { return offsetY; }
            set
            {
                offsetY = value;
                InvalidateArrange();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return child;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { child }.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is ignored, so the child always gets the adorned element's size: a
            // 120 x 80 element gives a 120 x 80 child whatever room the layer offers.
            child.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Offsets move the child but don't resize it: with OffsetX 10 and a 120-wide element,
            // the child spans 10 to 130 horizontally.
            child.Arrange(new Rect(new Point(offsetX, offsetY), AdornedElement.RenderSize));
            return finalSize;
        }
    }
}
