/*
 * Walks the user through fetching a stream key. One command opens the live dashboard in the
 * browser and marks the search as started. A second command reads the key the user copied to the
 * clipboard, validates it, stores it both here and on the shared WbRemote instance, then confirms
 * and closes the window. HasSearchStarted and HasStreamKeyFound are change-notified flags for the
 * bound UI.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using VelriMex.WPFControls.Core;

using CalnoRix.Languages;

namespace CalnoRix
{
    public partial class StreamKeySetupGuideWindow : System.Windows.Window, INotifyPropertyChanged
    {
        bool hasSearchStarted;
        bool hasStreamKeyFound;
        string streamKey;

        public StreamKeySetupGuideWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Exposes the shared remote instance as a plain object for XAML bindings.
        /// </summary>
        public object Remote
        {
            get { return WbRemote.Instance; }
        }

        public bool HasSearchStarted
        {
            get { return this.hasSearchStarted; }
            private set
            {
                if (this.hasSearchStarted == value)
                {
                    return;
                }

                this.hasSearchStarted = value;
                this.NotifyPropertyChanged(nameof(this.HasSearchStarted));
            }
        }

        public bool HasStreamKeyFound
        {
            get { return this.hasStreamKeyFound; }
            private set
            {
                if (this.hasStreamKeyFound == value)
                {
                    return;
                }

                this.hasStreamKeyFound = value;
                this.NotifyPropertyChanged(nameof(this.HasStreamKeyFound));
            }
        }

        public string StreamKey
        {
            get { return this.streamKey; }
            private set
            {
                if (this.streamKey == value)
                {
                    return;
                }

                this.streamKey = value;
                this.NotifyPropertyChanged(nameof(this.StreamKey));
                // HasStreamKeyFound is derived from the key, so clearing it to null or empty also
                // clears the flag.
                this.HasStreamKeyFound = !string.IsNullOrEmpty(value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always get the same command
        /// object.
        /// </summary>
        ICommand searchStreamKeyCommand;
        public ICommand SearchStreamKeyCommand
        {
            get
            {
                if (this.searchStreamKeyCommand == null)
                {
                    this.searchStreamKeyCommand = new DelegateCommand(new Action(SearchStreamKeyCmd_Execute));
                }

                return this.searchStreamKeyCommand;
            }
        }

        void SearchStreamKeyCmd_Execute()
        {
            // Clears any earlier key first, so HasStreamKeyFound is false while a new search runs.
            this.StreamKey = null;

            // If the browser cannot be opened, an error is shown and HasSearchStarted keeps its
            // previous value.
            if (!Utilities.OpenUrlInWebBrowser("https://www.youtube.com/live_dashboard"))
            {
                this.MessageBoxDisplay(Texts.Error, Texts.Failed, MessageBoxImage.Error);
                return;
            }

            this.HasSearchStarted = true;
        }

        ICommand finishSearchCommand;
        public ICommand FinishSearchCommand
        {
            get
            {
                if (this.finishSearchCommand == null)
                {
                    this.finishSearchCommand = new DelegateCommand(new Action(FinishSearchCmd_Execute));
                }

                return this.finishSearchCommand;
            }
        }

        void FinishSearchCmd_Execute()
        {
            // With no text on the clipboard this is empty and fails the validity check below.
            string text = Clipboard.GetText(TextDataFormat.Text);
            // The key is trimmed and lowercased before validation and storage, so surrounding
            // spaces from a copy do not matter.
            text = text?.Trim().ToLowerInvariant();

            if (!WbRemote.CheckIfYouTubeStreamKeyValid(text))
            {
                this.MessageBoxDisplay(Texts.Error, Texts.StreamKeyCopyFailed, MessageBoxImage.Error);
                return;
            }

            // The search flag is cleared before the key is set, so the bound UI leaves the
            // searching state as the key appears.
            this.HasSearchStarted = false;
            this.StreamKey = text;

            // Pushes the key to the shared remote instance, where it outlives this window.
            WbRemote.Instance.StreamKey = text;

            // 현재 실행중인 MessageBoxDispaly가 끝난 후(Close버튼이 클릭된 후) 실행됨.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.MessageBoxDisplay(Texts.Information, Texts.Finished);

                this.Close();
            }));
        }

        /// <summary>
        /// All dialogs in this window go through the messageBox element and return its result.
        /// </summary>
        private MessageBoxResult MessageBoxDisplay(string title, string message, MessageBoxImage icon = MessageBoxImage.None, MessageBoxButton button = MessageBoxButton.OK)
        {
            return messageBox.Show(title, message, icon, button);
        }
    }
}
