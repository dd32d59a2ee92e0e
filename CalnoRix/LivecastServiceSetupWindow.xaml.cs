/*
 * Dialog that links, verifies and unlinks a live streaming account on the connected device, and
 * tests the device's internet access. Each button runs its device request through RunRequest,
 * which sets IsBusy, runs the request off the UI thread and hands the response code back on the
 * dispatcher. Linking has two stages: a Pending reply makes the window ask the device for auth
 * site info. The handler for that event opens the site, copies the user code, then waits for
 * completion with separate timeout and result callbacks. Dispose stops that wait and detaches the
 * event handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using CalnoRix.Languages;

namespace CalnoRix
{
    /// <summary>
    /// 라이브 방송(YouTube) 계정 연결 / 확인 / 해제
    /// </summary>
    public partial class LivecastServiceSetupWindow : Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Device taken from WbRemote when the window is built; Dispose unsubscribes from this same
        /// object.
        /// </summary>
        private JALRATRARemoteControl remoteControl;

        public LivecastServiceSetupWindow()
        {
            InitializeComponent();
            // The window is its own binding source, so Remote, IsBusy and AuthSiteUrl are what the
            // view binds to.
            DataContext = this;

            remoteControl = WbRemote.Instance.Device;
            remoteControl.OnLivecastAuthSiteInfoReceived += remoteControl_OnLivecastAuthSiteInfoReceived;

            WbRemote.Instance.RefreshAccountInfo();
            WbRemote.Instance.RefreshLivecastPlatformSettings();
        }

        public void Dispose()
        {
            // Ends any auth completion wait left over from a link attempt before the site info
            // handler is detached.
            WbRemote.Instance.StopWaitAccountAuthCompletion(true);
            remoteControl.OnLivecastAuthSiteInfoReceived -= remoteControl_OnLivecastAuthSiteInfoReceived;
        }

        #region Properties
        /// <summary>
        /// Exposes the shared WbRemote instance, typed as object, so the view can bind to its
        /// members.
        /// </summary>
        public object Remote
        {
            get { return WbRemote.Instance; }
        }

        private bool _isBusy;
        /// <summary>
        /// True while a request or an auth wait is running; the setter notifies on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyPropertyChanged("IsBusy");
            }
        }

        private string _authSiteUrl;
        public string AuthSiteUrl
        {
            get { return _authSiteUrl; }
            set
            {
                _authSiteUrl = value;
                NotifyPropertyChanged("AuthSiteUrl");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Button events
        /// <summary>
        /// The PC's own internet is checked first, then on a worker the device's internet test, and
        /// only on success the link is started; onResult receives the first failing code.
        /// </summary>
        private void LinkAccountButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Utilities.IsInternetAvailable())
            {
                MessageBoxDisplay(Texts.Error, Texts.InternetNotAvailableOnPC, MessageBoxImage.Error);
                return;
            }

            RunRequest(() =>
            {
                IWB_ResponseCode result;
                WbRemote.Instance.TestInternetConnection(out result);
                if (result != IWB_ResponseCode.Success)
                    return result;

                WbRemote.Instance.StartLinkLivecastAccount(out result);
                return result;
            },
            result =>
            {
                // Pending means the device started an auth session. IsBusy is set again because
                // RunRequest cleared it just before calling this. It stays true until the wait
                // started in the site info handler ends or the user cancels.
                if (result == IWB_ResponseCode.Pending)
                {
                    // 인증 사이트 정보를 받으면 사용자 인증 완료를 기다림
                    IsBusy = true;
                    remoteControl.GetCurrentLivecastAuthSiteInfo();
                }
                else if (result == IWB_ResponseCode.Success)
                {
                    MessageBoxDisplay(Texts.Information, Texts.AuthCompleted);
                    WbRemote.Instance.RefreshAccountInfo();
                }
                else
                {
                    MessageBoxDisplay(Texts.Error, GetResultMessage(result), MessageBoxImage.Error);
                }
            });
        }

        private void VerifyAccountButton_Click(object sender, RoutedEventArgs e)
        {
            RunRequest(() =>
            {
                IWB_ResponseCode result;
                WbRemote.Instance.StartVerifyLivecastAccount(out result);
                return result;
            },
            result =>
            {
                if (result == IWB_ResponseCode.Success)
                    MessageBoxDisplay(Texts.Information, Texts.AuthVerifyResultSuccess);
                else if (result == IWB_ResponseCode.InvalidAuth)
                    MessageBoxDisplay(Texts.Error, Texts.AuthVerifyResultInvalid, MessageBoxImage.Error);
                else
                    MessageBoxDisplay(Texts.Error, GetResultMessage(result), MessageBoxImage.Error);
                // Account info is refreshed after every outcome, including errors.
                WbRemote.Instance.RefreshAccountInfo();
            });
        }

        private void UnlinkAccountButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlinking needs confirmation; any answer other than Yes leaves the account
            // untouched.
            if (MessageBoxDisplay(Texts.RevokeAuth, Texts.DoYouWantToProceed, MessageBoxImage.Question, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            RunRequest(() =>
            {
                IWB_ResponseCode result;
                WbRemote.Instance.StartUnlinkLivecastAccount(out result);
                return result;
            },
            result =>
            {
                if (result != IWB_ResponseCode.Success)
                    MessageBoxDisplay(Texts.Error, GetResultMessage(result), MessageBoxImage.Error);
                WbRemote.Instance.RefreshAccountInfo();
            });
        }

        private void TestInternetButton_Click(object sender, RoutedEventArgs e)
        {
            RunRequest(() =>
            {
                IWB_ResponseCode result;
                WbRemote.Instance.TestInternetConnection(out result);
                return result;
            },
            result =>
            {
                if (result == IWB_ResponseCode.Success)
                    MessageBoxDisplay(Texts.Information, "인터넷에 연결되어 있습니다.");
                else
                    MessageBoxDisplay(Texts.Error, GetResultMessage(result), MessageBoxImage.Error);
            });
        }

        private void RecopyUserCodeButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the stored user code again, for when the clipboard has since been
            // overwritten; a null or empty code leaves the clipboard as it is.
            if (!string.IsNullOrEmpty(WbRemote.Instance.UserCode))
                Clipboard.SetText(WbRemote.Instance.UserCode);
        }

        private void OpenAuthSiteButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Utilities.OpenUrlInWebBrowser(AuthSiteUrl))
                MessageBoxDisplay(Texts.Error, Texts.CouldNotStartWebBrowser, MessageBoxImage.Error);
        }

        private void CancelAuthButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops the wait with the same argument used by Dispose and the timeout path, then
            // clears IsBusy here.
            WbRemote.Instance.StopWaitAccountAuthCompletion(true);
            IsBusy = false;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// All work is posted to the dispatcher, since bound properties, the clipboard and message
        /// boxes are used from the UI thread.
        /// </summary>
        private void remoteControl_OnLivecastAuthSiteInfoReceived(object sender, LiveAuthSiteInfo siteInfo)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                AuthSiteUrl = siteInfo.SiteUrl;
                // The user code is kept in WbRemote so RecopyUserCodeButton_Click can copy it
                // again later.
                WbRemote.Instance.UserCode = siteInfo.UserCode;
                if (!string.IsNullOrEmpty(siteInfo.UserCode))
                    Clipboard.SetText(siteInfo.UserCode);

                // A failed browser start is reported, but the wait still begins, so the user can
                // retry with the open site button, which uses AuthSiteUrl.
                if (!Utilities.OpenUrlInWebBrowser(siteInfo.SiteUrl))
                    MessageBoxDisplay(Texts.Error, Texts.CouldNotStartWebBrowser, MessageBoxImage.Error);

                // Both callbacks post back to the dispatcher. The timeout callback stops the wait
                // with true and the result callback with no argument. Each one clears IsBusy and
                // shows a message; only the result path refreshes account info.
                WbRemote.Instance.StartWaitAccountAuthCompletion(WbRemote.LiveAuthLinkCompletionWaitTime,
                    () => this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        WbRemote.Instance.StopWaitAccountAuthCompletion(true);
                        IsBusy = false;
                        MessageBoxDisplay(Texts.Error, Texts.Timeout, MessageBoxImage.Error);
                    })),
                    result => this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        WbRemote.Instance.StopWaitAccountAuthCompletion();
                        IsBusy = false;
                        if (result == IWB_ResponseCode.Success)
                            MessageBoxDisplay(Texts.Information, Texts.AuthCompleted);
                        else
                            MessageBoxDisplay(Texts.Error, GetResultMessage(result), MessageBoxImage.Error);
                        WbRemote.Instance.RefreshAccountInfo();
                    })));
            }));
        }

        /// <summary>
        /// Shared runner for every button request. IsBusy goes true and the request runs through
        /// Utilities.RunTask. The code is delivered on the dispatcher after IsBusy is cleared, so
        /// onResult may set it again.
        /// </summary>
        private void RunRequest(Func<IWB_ResponseCode> request, Action<IWB_ResponseCode> onResult)
        {
            IsBusy = true;
            Utilities.RunTask(() =>
            {
                IWB_ResponseCode result;
                try
                {
                    result = request();
                }
                catch (TimeoutException)
                {
                    // Only TimeoutException is mapped here, to IWB_ResponseCode.Timeout; other
                    // exceptions are not caught in this method.
                    result = IWB_ResponseCode.Timeout;
                }

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsBusy = false;
                    onResult(result);
                }));
            });
        }

        /// <summary>
        /// Maps response codes to localized texts; three network failures share one message, and
        /// Busy and AlreadyInProgress share another.
        /// </summary>
        private static string GetResultMessage(IWB_ResponseCode result)
        {
            switch (result)
            {
                case IWB_ResponseCode.Timeout: return Texts.Timeout;
                case IWB_ResponseCode.Canceled: return Texts.Canceled;
                case IWB_ResponseCode.InternetUnavaliable: return Texts.InternetNotAvailable;
                case IWB_ResponseCode.NetworkFailure:
                case IWB_ResponseCode.ConnectionFailed:
                case IWB_ResponseCode.SlowNetworkSpeed: return Texts.InternetConnTestFailure;
                case IWB_ResponseCode.InvalidAuth: return Texts.NoValidCredentials;
                case IWB_ResponseCode.PermissionDenied: return Texts.PermissionDeniedByUser;
                case IWB_ResponseCode.SslCertVerifyFailed: return Texts.SslCertVerifyFailed;
                case IWB_ResponseCode.TimeIsWayOff: return Texts.TimeIsWayOff;
                case IWB_ResponseCode.ServiceNotReady: return Texts.ServiceNotReady;
                case IWB_ResponseCode.BusyRecOrStreaming: return Texts.BusyStreaming;
                case IWB_ResponseCode.Busy:
                case IWB_ResponseCode.AlreadyInProgress: return Texts.Busy;
                // Unlisted codes show their value as two hex digits after a byte cast, so a code
                // of 31 appears as "0x1F".
                default: return string.Format("{0} ({1}: 0x{2:X2})", Texts.UnspecifiedError, Texts.ErrorCode, (byte)result);
            }
        }

        /// <summary>
        /// Passes title, message, icon and buttons to messageBox and returns the button chosen;
        /// UnlinkAccountButton_Click relies on that return value.
        /// </summary>
        private MessageBoxResult MessageBoxDisplay(string title, string message, MessageBoxImage icon = MessageBoxImage.None, MessageBoxButton button = MessageBoxButton.OK)
        {
            return messageBox.Show(title, message, icon, button);
        }
    }
}
