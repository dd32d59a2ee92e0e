/*
 * Builds three sample items and a command that writes each item's name and ViewModelBoundary into
 * the status text. It then makes the window its own DataContext so the XAML can bind Items and
 * ItemsMovedCommand.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelriMex.WPFControls.Core;

namespace VelriMex.WPFControls.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            Items = new ObservableCollection<ItemVM>
            {
                new ItemVM("A", Brushes.LightSkyBlue, new Rect(20, 20, 120, 80)),
                new ItemVM("B", Brushes.LightGreen, new Rect(180, 60, 100, 100)),
                new ItemVM("C", Brushes.Orange, new Rect(60, 180, 160, 60))
            };
            // statusText is only read when the command runs, after InitializeComponent has created
            // it; the items are joined with three spaces.
            ItemsMovedCommand = new DelegateCommand(() =>
                statusText.Text = string.Join("   ", Items.Select(item => item.Name + ": " + item.ViewModelBoundary.ToString())));

            InitializeComponent();
            // The window raises no change notifications, so Items and the command must be assigned
            // before the DataContext that bindings read them through.
            DataContext = this;
        }

        public ObservableCollection<ItemVM> Items { get; private set; }

        public ICommand ItemsMovedCommand { get; private set; }
    }
}
