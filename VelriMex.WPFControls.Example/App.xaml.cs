using System.Windows;

namespace VelriMex.WPFControls.Example
{
    public partial class App : Application
    {
    }
}
