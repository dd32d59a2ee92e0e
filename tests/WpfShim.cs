// Test-only stand-in for the few WPF names CalnoRix's protocol classes touch (WPF does not run here). No protocol logic.
using System;
using System.Collections.Generic;

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
    /// <summary>
    /// Hand and Error share the value 16, so they compare equal.
    /// </summary>
    public enum MessageBoxImage { None = 0, Hand = 16, Error = 16, Exclamation = 48 }
    public enum MessageBoxButton { OK = 0 }
    public enum MessageBoxResult { None = 0, OK = 1 }

    /// <summary>
    /// Current is one static instance, and its Dispatcher belongs to it for the whole test run.
    /// </summary>
    public class Application
    {
        public static Application Current { get; } = new Application();
        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>
        /// Always true, so callers that check for the UI thread never need to marshal.
        /// </summary>
        public bool CheckAccess() { return true; }
        /// <summary>
        /// Runs the action at once on the calling thread.
        /// </summary>
        public void Invoke(Action action) { action(); }
    }
}

namespace System.Windows.Media
{
    /// <summary>
    /// Only RGB, no alpha; the default struct equality compares these fields, which the PIP border
    /// assertion relies on.
    /// </summary>
    public struct Color
    {
        public byte R, G, B;
        public static Color FromRgb(byte r, byte g, byte b) { return new Color { R = r, G = g, B = b }; }
    }
}

namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static void InvalidateRequerySuggested() { }
    }
}

namespace CalnoRix
{
    public class MainWindow
    {
        /// <summary>
        /// Records each message box in place of showing one.
        /// </summary>
        public static readonly List<(string title, string message)> Messages = new List<(string, string)>();

        public static System.Windows.MessageBoxResult ShowMessageBox(string title, string message, System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.None, System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OK)
        {
            // Calls can come from more than one thread, so readers of Messages should take the
            // same lock.
            lock (Messages)
                Messages.Add((title, message));
            // Always OK, so code waiting for an answer carries on as if OK were clicked.
            return System.Windows.MessageBoxResult.OK;
        }
    }
}
