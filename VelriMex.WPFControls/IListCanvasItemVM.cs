using System.Windows;

namespace VelriMex.WPFControls
{
    /// <summary>
    /// An item of a ListCanvas.
    /// ViewModelBoundary is the item's place in the ListCanvas' ViewModelBoundary;
    /// X, Y, Width and Height are that place on the items canvas, which the ListCanvas sets when it arranges.
    /// </summary>
    public interface IListCanvasItemVM
    {
        /// <summary>
        /// ListCanvas overwrites X, Y, Width and Height on every arrange; move or resize an item
        /// through ViewModelBoundary instead.
        /// </summary>
        double X { get; set; }
        double Y { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        Rect ViewModelBoundary { get; set; }
        /// <summary>
        /// When false, ListCanvas drops the item from any selection it enters.
        /// </summary>
        bool IsSelectable { get; }
    }
}
