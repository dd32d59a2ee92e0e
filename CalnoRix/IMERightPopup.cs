/*
 * A Popup subclass that, when a text box inside it is about to get keyboard focus, makes the Win32
 * window hosting that text box the active window. One class handler, registered in the static
 * constructor, covers every instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace CalnoRix
{
    public class IMERightPopup : Popup
    {
        static IMERightPopup()
        {
            // The final true runs the handler even for events already marked handled.
            EventManager.RegisterClassHandler(
                typeof(IMERightPopup),
                UIElement.PreviewGotKeyboardFocusEvent,
                new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus),
                true);
        }

        static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus is TextBoxBase textBox)
            {
                if (PresentationSource.FromVisual(textBox) is HwndSource hwndSource)
                {
                    // Uses the window handle of the text box's presentation source, which is the
                    // popup's own window.
                    SetActiveWindow(hwndSource.Handle);
                }
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);
    }
}
