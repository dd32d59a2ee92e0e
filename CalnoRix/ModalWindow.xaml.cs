/*
 * A modal window that covers its owner while showing an information message and an optional
 * progress bar and text, bound to its own notifying properties. Background threads report progress
 * through SetProgress, which queues the property changes onto the window's dispatcher.
 * ShowDialogUntilTimeout runs a thread-pool timer that fills the bar with elapsed time and closes
 * the window once the limit passes. Closing is refused unless AllowClose is true, so callers must
 * set it before calling Close. When the window closes, the wait cursor set on load is cleared and
 * the timer is disposed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
namespace CalnoRix
{
    public partial class ModalWindow : Window, INotifyPropertyChanged
    {
        private Timer timerUntilTimeout;
        int secondTimeout;
        DateTime startTime;
        bool exceededTimeout;

        /// <summary>
        /// Requires Application.Current.MainWindow to exist, since the window copies its owner's
        /// position and size to cover it exactly. A null or empty information falls back to the
        /// localized updating warning, and isAutoUpdate turns on both the progress bar and its
        /// text.
        /// </summary>
        public ModalWindow(bool isAutoUpdate = false, string information = null)
        {
            InitializeComponent();
            DataContext = this;
            Owner = Application.Current.MainWindow;
            this.Left = Owner.Left;
            this.Top = Owner.Top;
            this.Width = Owner.Width;
            this.Height = Owner.Height;

            if (String.IsNullOrEmpty(information))
                InformationText = Languages.Texts.UpdatingWarning;
            else
                InformationText = information;

            if (isAutoUpdate)
            {
                IsProgressEnabled = true;
                IsProgressTextEnabled = true;
            }
        }

        /// <summary>
        /// Checked in OnClosing; while it is false, every close request, including one from the
        /// user, is cancelled.
        /// </summary>
        public bool AllowClose { get; set; }

        /// <summary>
        /// Cross thread progress setting
        /// </summary>
        /// <param name="text"></param>
        /// <param name="percent"></param>
        public void SetProgress(string text, int percent)
        {
            // BeginInvoke queues the update and returns at once, so worker threads never wait on
            // the UI thread; updates apply in the order they were queued.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ProgressText = text;
                Progress = percent;
            }));
        }

        /// <summary>
        /// Cross thread progress setting
        /// </summary>
        /// <param name="percent"></param>
        public void SetProgress(int percent)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Progress = percent;
            }));
        }

        /// <summary>
        /// Shows the window modally for at most secondTimeout seconds and returns true only if the
        /// timer closed it; if a caller sets AllowClose and closes it first, the result is false.
        /// The timer fires first after 100 ms, then every second, and only the progress bar is
        /// enabled, not its text.
        /// </summary>
        public bool ShowDialogUntilTimeout(int secondTimeout)
        {
            this.IsProgressEnabled = true;
            timerUntilTimeout = new Timer(TimerCallback_UntilTimeout);
            timerUntilTimeout.Change(100, 1000);
            this.secondTimeout = secondTimeout;
            this.startTime = DateTime.Now;
            this.exceededTimeout = false;
            this.ShowDialog();
            return this.exceededTimeout;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Progress is elapsed time as a percent of the limit: with
        /// secondTimeout 5, a tick at 2.1 seconds sets 42.
        /// </summary>
        private void TimerCallback_UntilTimeout(object state)
        {
            var count = DateTime.Now - startTime;
            if (count.TotalSeconds >= secondTimeout)
            {
                this.exceededTimeout = true;
                // AllowClose is set before Close is queued, otherwise OnClosing would cancel this
                // close.
                this.AllowClose = true;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
            }
            SetProgress((int)(count.TotalSeconds * 100 / secondTimeout));
        }

        #region Properties

        string _informationText;
        public string InformationText
        {
            get { return _informationText; }
            set { _informationText = value; NotifyPropertyChanged("InformationText"); }
        }

        bool _isProgressEnabled;
        public bool IsProgressEnabled
        {
            get { return _isProgressEnabled; }
            set { _isProgressEnabled = value; NotifyPropertyChanged("IsProgressEnabled"); }
        }

        bool _isProgressTextEnabled;
        public bool IsProgressTextEnabled
        {
            get { return _isProgressTextEnabled; }
            set { _isProgressTextEnabled = value; NotifyPropertyChanged("IsProgressTextEnabled"); }
        }

        string _progressText;
        public string ProgressText
        {
            get { return _progressText; }
            set { _progressText = value; NotifyPropertyChanged("ProgressText"); }
        }

        double _progress;
        public double Progress
        {
            get { return _progress; }
            set { _progress = value; NotifyPropertyChanged("Progress"); }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Set after the base call, so AllowClose alone decides whether the close goes ahead.
            e.Cancel = !this.AllowClose;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Overrides the cursor for the whole application, not just this window, until
            // Window_Closed clears it.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = null;

            // Only ShowDialogUntilTimeout creates the timer; disposing it here stops further ticks
            // once the window is gone.
            if (timerUntilTimeout != null)
            {
                timerUntilTimeout.Dispose();
                timerUntilTimeout = null;
            }
        }
    }
}
