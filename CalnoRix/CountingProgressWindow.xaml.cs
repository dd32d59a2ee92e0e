/*
 * Runs a caller-supplied action on a BackgroundWorker while this window is shown as a modal
 * progress dialog. Start stores the work callback and the optional cancellation callback, launches
 * the worker, and then blocks in ShowDialog. The Set* methods queue progress updates onto the UI
 * thread for the bound properties. When the work ends, the completion handler tears down the
 * worker and closes the window; a close started by the user goes through OnClosing, which may ask
 * the cancellation callback first. An exception raised by either callback is kept in Result and
 * rethrown by Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelriMex.WPFControls.Core;

namespace CalnoRix
{
    public partial class CountingProgressWindow : Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Defaults to false, so a window with no cancellation callback refuses a user close until
        /// the work finishes or Dispose lifts it.
        /// </summary>
        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register(nameof(CanClose), typeof(bool), typeof(CountingProgressWindow), new UIPropertyMetadata(false, new PropertyChangedCallback(OnCanCloseChanged)));

        static void OnCanCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                // Makes WPF re-query CanExecute on its commands, so controls bound to them pick up
                // the new close permission.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public CountingProgressWindow()
        {
            InitializeComponent();
            // Binds the XAML to this instance's own properties, which is why the class raises
            // PropertyChanged itself.
            DataContext = this;
        }

        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        public void SetProgressText(string text)
        {
            // BeginInvoke queues the assignment on the UI thread and returns at once, so the
            // worker thread may call this; the text changes only when the dispatcher runs the
            // queued action.
            this.Dispatcher.BeginInvoke(new Action(() => { ProgressText = text; }));
        }

        public void SetProgress(int percent)
        {
            // The int percent is stored into the double Progress without any range check.
            this.Dispatcher.BeginInvoke(new Action(() => { Progress = percent; }));
        }

        public void SetProgressSub(int percent)
        {
            this.Dispatcher.BeginInvoke(new Action(() => { ProgressSub = percent; }));
        }
        
        public void SetProgressSubVisibility(Visibility visibility)
        {
            this.Dispatcher.BeginInvoke(new Action(() => { ProgressSubVisibility = visibility; }));
        }

        #region INotifyPropertyChanged members

        private string _informationText;
        public string InformationText
        {
            get { return _informationText;  }
            set { _informationText = value; NotifyPropertyChanged("InformationText"); }
        }

        private string _progressText;
        public string ProgressText
        {
            get { return _progressText; }
            set { _progressText = value; NotifyPropertyChanged("ProgressText"); }
        }

        private double _progress;
        public double Progress
        {
            get { return _progress; }
            set { _progress = value; NotifyPropertyChanged("Progress"); }
        }

        /// <summary>
        /// Starts Hidden, so the secondary bar stays out of view until SetProgressSubVisibility
        /// changes it.
        /// </summary>
        private Visibility _progressSubVisibility = Visibility.Hidden;
        public Visibility ProgressSubVisibility
        {
            get { return _progressSubVisibility; }
            set { _progressSubVisibility = value; NotifyPropertyChanged("ProgressSubVisibility"); }
        }

        private double _progressSub;
        public double ProgressSub
        {
            get { return _progressSub; }
            set { _progressSub = value; NotifyPropertyChanged("ProgressSub"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // Raised only when a handler is attached; the setters call this even when the new
            // value equals the old one.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Window events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        #endregion

        #region Worker

        /// <summary>
        /// Non-null only while a job is running; Start uses it as a busy flag and CleanupWorker
        /// resets it.
        /// </summary>
        BackgroundWorker worker;

        protected Action<object> DoWorkCallback { get; private set; }
        protected Func<object, bool> CancellationCallback { get; private set; }

        #endregion

        #region Public members

        /// <summary>
        /// Holds an exception thrown by the work or cancellation callback; Worker_DoWork writes it
        /// from the worker thread and Dispose rethrows it.
        /// </summary>
        protected Exception Result { get; private set; }
        protected object State { get; private set; }

        /// <summary>
        /// Forces the window closed by lifting CanClose, then rethrows any captured exception;
        /// Result is cleared before the throw, so a second Dispose does not throw it again.
        /// </summary>
        void IDisposable.Dispose()
        {
            CanClose = true;
            Close();

            GC.SuppressFinalize(this);

            if (Result != null)
            {
                var exception = Result;
                Result = null;
                if (exception != null)
                {
                    throw exception;
                }
            }
        }

        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            // With no cancellation callback the user cannot close a running window; the completion
            // handler sets CanClose first so that its own Close gets through.
            if (!this.CanClose && this.CancellationCallback == null)
            {
                e.Cancel = true;
                return;
            }

            // OnCancel returns false only when the cancellation callback declines, which keeps the
            // window open and the work running.
            if (!this.OnCancel(State))
            {
                e.Cancel = true;
                return;
            }

            // Unsubscribes the completion handler, so a worker that ends after a cancel does not
            // try to close the window a second time.
            CleanupWorker();

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        #region Command implementation

        ICommand closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    // Created on first access and cached, so every binding gets the same command
                    // instance.
                    closeCommand = new DelegateCommand(CloseCmd_Execute);
                }
                return closeCommand;
            }
        }

        void CloseCmd_Execute()
        {
            Close();
        }

        #endregion


        #region Helper methods

        public void Start(Action<object> action, Func<object, bool> cancellationCallback = null)
        {
            // A second call while a job is running is ignored.
            if (worker != null) return;

            this.DoWorkCallback = action;
            this.CancellationCallback = cancellationCallback;

            // Execute
            worker = new BackgroundWorker();

            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = true;

            worker.DoWork += Worker_DoWork;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            this.Result = null;
            this.State = null;
            // State was just set to null, so the work callback always receives null as its
            // argument.
            worker.RunWorkerAsync(State);

            // ShowDialog blocks the caller until the window closes, either after the work
            // completes or after a permitted user close.
            this.ShowDialog();
        }

        void CleanupWorker()
        {
            // Returns at once when there is no worker, because the completion handler and then
            // OnClosing both reach this method during one close.
            if (worker == null) return;

            worker.DoWork -= Worker_DoWork;
            worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;

            worker.Dispose();
            State = null;
            worker = null;
        }

        #endregion

        #region Worker event handler

        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Invoke runs the teardown on the UI thread. CanClose is set before Close so that
            // OnClosing lets the close through, and OnCancel then sees a null worker and returns
            // true.
            this.Dispatcher.Invoke(new Action(() =>
            {
                CleanupWorker();
                this.CanClose = true;
                this.Close();
            }));
        }

        /// <summary>
        /// Runs on a thread-pool thread; the exception is caught and stored, so RunWorkerCompleted
        /// still runs and closes the window.
        /// </summary>
        void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (DoWorkCallback != null)
            {
                try
                {
                    DoWorkCallback(e.Argument);
                }
                catch (Exception ex)
                {
                    this.Result = ex;
                }
            }
        }

        bool OnCancel(object state)
        {
            // The callback is asked only while a worker exists and no cancel is pending; otherwise
            // the close is allowed.
            if (CancellationCallback != null && worker != null && !worker.CancellationPending)
            {
                try
                {
                    if (!CancellationCallback(state))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the callback is stored for Dispose and still counts as
                    // consent to cancel.
                    this.Result = ex;
                }

                if (worker != null)
                {
                    // CancelAsync only raises the worker's CancellationPending flag; the work
                    // callback receives just the null argument, not the worker.
                    worker.CancelAsync();
                }
            }

            return true;
        }

        #endregion
    }
}
