/*
 * Modal progress dialog that runs a delegate on a BackgroundWorker while blocking the caller in
 * ShowDialog. Every Start overload funnels into the four-argument one, which stores the callbacks,
 * starts the worker and then shows the dialog. When the work ends, the completion handler releases
 * the worker, allows closing and closes the window. A user's close is refused unless closing is
 * allowed or a cancellation callback agrees, and exceptions thrown by the work are kept in Result
 * and rethrown by Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalnoRix.Languages;
using VelriMex.WPFControls.Core;

namespace CalnoRix
{
	/// <summary>
    /// ProgressWindow.xaml の相互作用ロジック
    /// </summary>
	public partial class ProgressWindow : Window, IDisposable
	{
		public static readonly DependencyProperty ProgressTextProperty =
			DependencyProperty.Register("ProgressText", typeof(string), typeof(ProgressWindow),
								new UIPropertyMetadata(Texts.PleaseWaitForCompletion)
							);
		public static readonly DependencyProperty CanCloseProperty =
			DependencyProperty.Register("CanClose", typeof(bool), typeof(ProgressWindow),
								new UIPropertyMetadata(false, OnCanCloseChanged)
							);
		public static readonly DependencyProperty IsIndeterminateProperty =
			DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressWindow),
								new UIPropertyMetadata(true)
							);
		public static readonly DependencyProperty MinProgressProperty =
			DependencyProperty.Register("MinProgress", typeof(double), typeof(ProgressWindow),
								new UIPropertyMetadata(0.0)
							);
		public static readonly DependencyProperty MaxProgressProperty =
			DependencyProperty.Register("MaxProgress", typeof(double), typeof(ProgressWindow),
								new UIPropertyMetadata(100.0)
							);
		public static readonly DependencyProperty ProgressProperty =
			DependencyProperty.Register("Progress", typeof(double), typeof(ProgressWindow),
								new UIPropertyMetadata(0.0)
							);

		private BackgroundWorker worker = null;
		private ICommand closeCommand = null;

        public ProgressWindow()
        {
			InitializeComponent();
		}

		#region Properties

		public string ProgressText
		{
			get { return (string)GetValue(ProgressTextProperty); }
			set { SetValue(ProgressTextProperty, value); }
		}

		public bool CanClose
		{
			get { return (bool)GetValue(CanCloseProperty); }
			set { SetValue(CanCloseProperty, value); }
		}
		/// <summary>
		/// Asks WPF to re-query CanExecute, so controls bound to commands refresh when closing
		/// becomes allowed or disallowed.
		/// </summary>
		private static void OnCanCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue != e.NewValue)
				CommandManager.InvalidateRequerySuggested();
		}

		public bool IsIndeterminate
		{
			get { return (bool)GetValue(IsIndeterminateProperty); }
			set { SetValue(IsIndeterminateProperty, value); }
		}

		public double MinProgress
		{
			get { return (double)GetValue(MinProgressProperty); }
			set { SetValue(MinProgressProperty, value); }
		}

		public double MaxProgress
		{
			get { return (double)GetValue(MaxProgressProperty); }
			set { SetValue(MaxProgressProperty, value); }
		}

		public double Progress
		{
			get { return (double)GetValue(ProgressProperty); }
			set { SetValue(ProgressProperty, value); }
		}

		protected Action<object> DoWorkCallback
		{
			get;
			private set;
		}

		protected Func<object, bool> CancellationCallback
		{
			get;
			private set;
		}

		protected Exception Result
		{
			get;
			private set;
		}

		protected object State
		{
			get;
			private set;
		}
		#endregion Properties

		#region IDisposable

		/// <summary>
		/// CanClose is set first so that OnClosing does not refuse the close. Result is cleared
		/// before the rethrow, so a later Dispose throws nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			CanClose = true;
			Close();
			GC.SuppressFinalize(this);

			if (Result != null) {
				Exception ex = Result;
				Result = null;
				if (ex != null)
					throw ex;
			}
		}
		#endregion IDisposable

		#region Window

		/// <summary>
		/// With neither CanClose nor a cancellation callback, the close is refused outright;
		/// otherwise OnCancel decides. CleanupWorker detaches the completion handler, so once a
		/// close passes here the worker's completion no longer calls back into the window.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (!CanClose && CancellationCallback == null) {
				e.Cancel = true;
				return;
			}

			if (!OnCancel(State)) {
				e.Cancel = true;
				return;
			}

			CleanupWorker();
			base.OnClosing(e);
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}
		#endregion Window

		#region Command

		public ICommand CloseCommand
		{
			get
			{
				if (this.closeCommand == null)
					this.closeCommand = new DelegateCommand(this.CloseCmd_Execute);
				return this.closeCommand;
			}
		}

		private void CloseCmd_Execute()
		{
			Close();
		}
		#endregion
		
		/// <summary>
		/// Adapts a parameterless action to the form that takes an object, with no cancellation
		/// callback and a null state.
		/// </summary>
		public void Start(Window owner, Action action)
		{
			this.Start(owner,
				delegate(object obj)
				{
					action();
				}, null, null // state
			);
		}

		public void Start(Window owner, Action<object> action, object state)
		{
			this.Start(owner, action, null, state);
		}

		public void Start(Window owner, Action action, Func<bool> cancellationCallback)
		{
			this.Start(owner,
				delegate(object obj)
				{
					action();
				},
				delegate(object obj)
				{
					return cancellationCallback();
				},
				null // state
			);
		}

		/// <summary>
		/// Returns without effect while a worker exists, so a second Start during a run is ignored.
		/// RunWorkerCompleted is raised through the synchronization context captured by
		/// RunWorkerAsync, so on the UI thread it is posted and runs only once ShowDialog is
		/// pumping messages, even if the work finishes first.
		/// </summary>
		public void Start(Window owner, Action<object> action, Func<object, bool> cancellationCallback, object state)
		{
			if (this.worker != null)
				return;
			this.DoWorkCallback = action;
			this.CancellationCallback = cancellationCallback;

			this.worker = new BackgroundWorker();
			this.worker.WorkerReportsProgress = false;
			this.worker.WorkerSupportsCancellation = true;
			this.worker.DoWork += this.Worker_DoWork;
			this.worker.RunWorkerCompleted += this.Worker_RunWorkerCompleted;

			this.Result = null;
			this.State = state;
			this.worker.RunWorkerAsync(this.State);

			this.Owner = owner;
			this.ShowDialog();
		}

		private void CleanupWorker()
		{
			if (this.worker == null)
				return;
			this.worker.DoWork -= this.Worker_DoWork;
			this.worker.RunWorkerCompleted -= this.Worker_RunWorkerCompleted;
			this.worker.Dispose();
			this.State = null;
			this.worker = null;
		}

		private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.Dispatcher.Invoke(
						new Action(
							delegate()
							{
								this.CleanupWorker();
								this.CanClose = true;
								this.Close();
							}
						)
					);
		}

		/// <summary>
		/// Exceptions are caught here instead of being left in e.Error, so they surface only
		/// through Result and Dispose.
		/// </summary>
		private void Worker_DoWork(object sender, DoWorkEventArgs e)
		{
			if (this.DoWorkCallback == null)
				return;
			try
			{
				this.DoWorkCallback(e.Argument);
			}
			catch (Exception ex)
			{
				this.Result = ex;
			}
		}

		/// <summary>
		/// Returns true to let the close go ahead. Nothing is asked when there is no callback, the
		/// worker is gone or cancellation is already pending. A callback that returns false keeps
		/// the window open with the work still running. A callback that throws has its exception
		/// stored in Result, and the close continues with CancelAsync.
		/// </summary>
		private bool OnCancel(object state)
		{
			if (this.CancellationCallback == null || this.worker == null || this.worker.CancellationPending)
				return true;
			try
			{
				if (!this.CancellationCallback(state))
					return false;
			}
			catch (Exception ex)
			{
				this.Result = ex;
			}

			if (this.worker != null)
				this.worker.CancelAsync();
			return true;
		}

    }
}
