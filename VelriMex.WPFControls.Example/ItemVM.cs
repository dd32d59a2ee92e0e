/*
 * Holds a canvas item's name, fill and two placements. Every placement property goes through one
 * Set helper, which raises PropertyChanged only when the stored value actually changes, so bound
 * views update.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace VelriMex.WPFControls.Example
{
    /// <summary>
    /// One item on the ListCanvas: its place in the 400 x 300 view model area, and its place on the canvas.
    /// </summary>
    public class ItemVM : IListCanvasItemVM, INotifyPropertyChanged
    {
        private double x, y, width, height;
        private Rect viewModelBoundary;

        public ItemVM(string name, Brush brush, Rect viewModelBoundary)
        {
            Name = name;
            Brush = brush;
            // The boundary is stored straight into the field without raising PropertyChanged,
            // since nothing can have subscribed while the constructor runs.
            this.viewModelBoundary = viewModelBoundary;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }
        public Brush Brush { get; private set; }
        public bool IsSelectable { get { return true; } }

        public double X { get { return x; } set { Set(ref x, value, "X"); } }
        public double Y { get { return y; } set { Set(ref y, value, "Y"); } }
        public double Width { get { return width; } set { Set(ref width, value, "Width"); } }
        public double Height { get { return height; } set { Set(ref height, value, "Height"); } }
        public Rect ViewModelBoundary { get { return viewModelBoundary; } set { Set(ref viewModelBoundary, value, "ViewModelBoundary"); } }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // Equals boxes both values and compares doubles and Rects by value, so assigning the
            // same number again raises nothing; for example, setting X to 20 twice notifies once.
            if (Equals(field, value)) return;
            field = value;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
