/*
 * A ComboBox subclass that keeps the plain ComboBox default style instead of looking up its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelriMex.WPFControls
{
    public class FontComboBox : ComboBox
    {
        static FontComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (FontComboBox), new FrameworkPropertyMetadata(typeof (ComboBox)));
        }
    }
}
