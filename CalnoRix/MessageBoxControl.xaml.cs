/*
 * Shows a message box drawn inside the window instead of as a separate window, and blocks its
 * caller until a button is pressed. Show fills in the title and message, shows the buttons for the
 * requested set, loads a system icon for the requested image and makes the control visible. It
 * then spins in a loop that lets the dispatcher process queued work, which is how button clicks
 * get handled while the caller is still inside Show. Each click handler stores its result and
 * calls Hide, which ends the loop so that Show returns that result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;

namespace CalnoRix
{
    public partial class MessageBoxControl : UserControl
    {
        public MessageBoxControl()
        {
            InitializeComponent();

            this.DataContext = this;
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(MessageBoxControl), new UIPropertyMetadata(String.Empty));
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(MessageBoxControl), new UIPropertyMetadata(String.Empty));
        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Kept between calls and never reset by Show, so it holds OK until the first click and the
        /// last clicked result after that.
        /// </summary>
        private MessageBoxResult _result = MessageBoxResult.OK;
        /// <summary>
        /// Set by Show and cleared only by Hide; Show's loop runs while it is true.
        /// </summary>
        private bool _isWaiting = false;

        /// <summary>
        /// Must be called on the control's UI thread, because it touches controls directly and
        /// pumps that thread's dispatcher.
        /// </summary>
        public MessageBoxResult Show(string title, string message, MessageBoxImage icon, MessageBoxButton button)
        {
            this.Title = title;
            this.Message = message;

            switch (button)
            {
                case MessageBoxButton.OK:
                    buttonOK.Visibility = Visibility.Visible;
                    buttonYes.Visibility = Visibility.Hidden;
                    buttonNo.Visibility = Visibility.Hidden;
                    buttonCancel.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.OKCancel:
                    buttonOK.Visibility = Visibility.Visible;
                    buttonYes.Visibility = Visibility.Hidden;
                    buttonNo.Visibility = Visibility.Hidden;
                    buttonCancel.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    buttonOK.Visibility = Visibility.Hidden;
                    buttonYes.Visibility = Visibility.Visible;
                    buttonNo.Visibility = Visibility.Visible;
                    buttonCancel.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.YesNoCancel:
                    buttonOK.Visibility = Visibility.Hidden;
                    buttonYes.Visibility = Visibility.Visible;
                    buttonNo.Visibility = Visibility.Visible;
                    buttonCancel.Visibility = Visibility.Visible;
                    break;
                // Any other value leaves the buttons as the previous call left them.
                default:
                    break;
            }

            IntPtr handleIcon = IntPtr.Zero;
            // In MessageBoxImage, Hand and Stop share Error's value, Exclamation shares Warning's
            // and Asterisk shares Information's, so each group of checks matches a single value.
            // None matches no branch and leaves the handle at zero.
            if (icon == MessageBoxImage.Error ||
                icon == MessageBoxImage.Hand ||
                icon == MessageBoxImage.Stop)
            {
                // Asterisk
                // Error
                // Exclamation
                // Hand
                // Information(Asterisk) 
                // None
                // Question
                // Stop
                // Warning(Exclamation)
                handleIcon = System.Drawing.SystemIcons.Error.Handle;
            }
            else if (
                icon == MessageBoxImage.Question)
            {
                // Asterisk
                // Error
                // Exclamation
                // Hand
                // Information(Asterisk) 
                // None
                // Question
                // Stop
                // Warning(Exclamation)
                handleIcon = System.Drawing.SystemIcons.Question.Handle;
            }
            else if (
                icon == MessageBoxImage.Warning ||
                icon == MessageBoxImage.Exclamation)
            {
                // Asterisk
                // Error
                // Exclamation
                // Hand
                // Information(Asterisk) 
                // None
                // Question
                // Stop
                // Warning(Exclamation)
                handleIcon = System.Drawing.SystemIcons.Warning.Handle;
            }
            else if (
                icon == MessageBoxImage.Information ||
                icon == MessageBoxImage.Asterisk)
            {
                // Asterisk
                // Error
                // Exclamation
                // Hand
                // Information(Asterisk) 
                // None
                // Question
                // Stop
                // Warning(Exclamation)
                handleIcon = System.Drawing.SystemIcons.Information.Handle;
            }
            
            
            
            
            // The bitmap is made from the system icon's handle at full size, and the image is
            // sized to match it. With no icon, the image is hidden but keeps its layout slot.
            if (handleIcon != IntPtr.Zero)
            {
                imageIcon.Visibility = Visibility.Visible;
                BitmapSource bitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(handleIcon, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                this.imageIcon.Source = bitmap;
                this.imageIcon.Width = bitmap.Width;
                this.imageIcon.Height = bitmap.Height;
            }
            else
            {
                imageIcon.Visibility = Visibility.Hidden;
            }

            this.Visibility = Visibility.Visible;

            // wait until close
            _isWaiting = true;
            // Each pass runs an empty delegate at Background priority, so the dispatcher first
            // handles anything queued at a higher priority, such as input and rendering, and then
            // the loop sleeps 20 ms. The loop ends when a click reaches Hide, or when the
            // dispatcher is shutting down. In the shutdown case the stored result is returned even
            // though nothing was clicked.
            while (_isWaiting)
            {
                if (this.Dispatcher.HasShutdownStarted || this.Dispatcher.HasShutdownFinished)
                {
                    break;
                }

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                Thread.Sleep(20);
            }

            return _result;
        }

        /// <summary>
        /// Clearing the flag lets Show's loop exit on its next pass, and collapsing the control
        /// removes the box from layout.
        /// </summary>
        private void Hide()
        {
            _isWaiting = false;
            this.Visibility = Visibility.Collapsed;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Each button handler sets the result before calling Hide, so Show reads the new value
            // once its loop ends.
            _result = MessageBoxResult.OK;

            Hide();
        }

        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Yes;

            Hide();
        }

        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.No;

            Hide();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Cancel;

            Hide();
        }
    }
}
