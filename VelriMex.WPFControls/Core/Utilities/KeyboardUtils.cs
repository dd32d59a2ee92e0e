/*
 * Checks a key event for Alt+Up or Alt+Down, read from SystemKey because Alt turns them into
 * system keys, or for F4.
 */
namespace VelriMex.WPFControls.Core.Utilities
{
    using System.Windows.Input;

    internal class KeyboardUtils
    {
        internal static bool IsKeyModifyingPopupState(KeyEventArgs e)
        {
            return (((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt) && ((e.SystemKey == Key.Down) || (e.SystemKey == Key.Up))) || (e.Key == Key.F4);
        }
    }
}
