using System.Collections.Generic;
using System.Windows;

namespace VelriMex.WPFControls
{
    public static class ListCanvasItemVMExtensions
    {
        /// <summary>
        /// The rectangle around all items on the items canvas (X, Y, Width, Height); Rect.Empty for no items.
        /// </summary>
        public static Rect GetBoundary(this IEnumerable<IListCanvasItemVM> items)
        {
            // Union with Rect.Empty yields the other rect, so the first item sets the boundary.
            Rect boundary = Rect.Empty;
            foreach (var item in items)
                boundary.Union(new Rect(item.X, item.Y, item.Width, item.Height));
            return boundary;
        }

        /// <summary>
        /// The rectangle around all items' ViewModelBoundary; Rect.Empty for no items.
        /// </summary>
        public static Rect GetViewModelBoundary(this IEnumerable<IListCanvasItemVM> items)
        {
            Rect boundary = Rect.Empty;
            foreach (var item in items)
                boundary.Union(item.ViewModelBoundary);
            return boundary;
        }
    }
}
