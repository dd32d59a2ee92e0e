/*
 * Holds, as a notifying singleton, the connection state and YouTube livecast settings shown in the
 * UI for a remote device, and turns the device's event-driven replies into blocking calls. Request
 * methods send a command to the device, then wait on shared fields that the device event handlers
 * fill in. Account requests wait on a ManualResetEventSlim signalled by
 * WbDevice_OnLiveAccountReqResult, while the internet test polls a flag. Account-link completion
 * is awaited by a background loop that pulses the device each second until a final result, a
 * timeout or cancellation. Device must be assigned before any request, and Cleanup unsubscribes
 * from it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Linq;

namespace CalnoRix
{
    class WbRemote : INotifyPropertyChanged
    {
        public const int LiveAuthLinkCompletionWaitTime = 180000; // 3 mins
        public const int LiveAuthWaitTime = 61000;// 61 sec

        /// <summary>
        /// Lazy creates the shared instance on the first read of Instance, with thread-safe
        /// initialization by default.
        /// </summary>
        private static readonly Lazy<WbRemote> lazy = new Lazy<WbRemote>(() => new WbRemote());
        private JALRATRARemoteControl wbDevice;
        /// <summary>
        /// Signalled by the account request result handler and reset by each waiter after it wakes,
        /// so each signal is consumed once.
        /// </summary>
        private ManualResetEventSlim waitEvent = new ManualResetEventSlim(false);
        private object syncLock = new object();

        // UI showing information
        private bool isConnected;
        private LivecastConfigMode configMode;
        private LivecastConfigMode lastConfigMode;
        private string streamKey;
        private string accountEmail;
        private string userCode;
        private bool hasAccountLinked;
        private bool isWaitingAuthCompletion;

        // Inner states
        private LiveAccountReqType lastLiveAccountReqType;
        private IWB_ResponseCode lastLiveAccountReqResult;
        /// <summary>
        /// Polled by TestInternetConnection; the result handler sets it true only after storing
        /// internetConnTestResult.
        /// </summary>
        private bool isInternetConnTestFinished;
        private IWB_ResponseCode internetConnTestResult;
        private Task waitAuthCompletionTask;
        private CancellationTokenSource waitAuthCancellationToken;
        private LivecastPlatform livecastPlatform;

        public WbRemote()
        {
        }

        public static WbRemote Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        internal JALRATRARemoteControl Device
        {
            get { return wbDevice; }
            // Subscribes the four device events that feed this object's state; every request
            // method needs a device set first.
            set
            {
                wbDevice = value;

                wbDevice.OnLivecastUserInfoReceived += WbDevice_OnLivecastUserInfoReceived;
                wbDevice.OnLiveAccountReqResult += WbDevice_OnLiveAccountReqResult;
                wbDevice.OnInternetConnectionTestResult += WbDevice_OnInternetConnectionTestResult;
                wbDevice.OnLivecastPlatformSettingsReceived += WbDevice_OnLivecastPlatformSettingsReceived;
            }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            private set
            {
                if (isConnected == value) return;
                isConnected = value;
                NotifyPropertyChanged("IsConnected");
            }
        }

        public LivecastPlatform LivecastPlatform
        {
            get { return livecastPlatform; }
            private set { livecastPlatform = value; } // reserve a room for adding other platforms
        }

        public string AccountEmail
        {
            get { return accountEmail; }
            set
            {
                accountEmail = value;
                NotifyPropertyChanged("AccountEmail");
            }
        }

        public LivecastConfigMode ConfigMode
        {
            get { return configMode; }
            set
            {
                if (configMode == value) return;
                this.configMode = value;
                NotifyPropertyChanged("ConfigMode");
                // IsAccountLinkEnabled is derived from ConfigMode, so its change is announced here
                // too.
                NotifyPropertyChanged("IsAccountLinkEnabled");
            }
        }

        /// <summary>
        /// The mode last read from or sent to the device, as opposed to ConfigMode, which the UI
        /// may have changed since.
        /// </summary>
        public LivecastConfigMode LastConfigMode
        {
            get { return lastConfigMode; }
            private set { lastConfigMode = value; }
        }

        public bool IsAccountLinkEnabled
        {
            get { return configMode == LivecastConfigMode.Auto; }
        }

        public string StreamKey
        {
            get { return streamKey; }
            set
            {
                if (streamKey == value)
                {
                    return;
                }

                streamKey = value;
                NotifyPropertyChanged("StreamKey");
            }
        }

        public bool HasAccountLinked
        {
            get { return hasAccountLinked; }
            set
            {
                if (hasAccountLinked == value)
                    return;

                hasAccountLinked = value;
                NotifyPropertyChanged("HasAccountLinked");
            }
        }

        public bool IsWaitingAuthCompletion
        {
            get { return isWaitingAuthCompletion; }
            private set
            {
                if (isWaitingAuthCompletion == value)
                {
                    return;
                }

                isWaitingAuthCompletion = value;
                NotifyPropertyChanged("IsWaitingAuthCompletion");
            }
        }

        public string UserCode
        {
            get { return userCode; }
            set
            {
                userCode = value;
                NotifyPropertyChanged("UserCode");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Accepts a key only if it has at least 19 characters, splits on '-' into at least four
        /// parts, and every part holds only lowercase letters and digits. For example,
        /// abcd-efgh-ijkl-mnop (19 characters, four parts) passes, while the same key in uppercase
        /// fails. Because the pattern uses *, empty parts from doubled dashes still match.
        /// </summary>
        public static bool CheckIfYouTubeStreamKeyValid(string streamKey)
        {
            if (String.IsNullOrEmpty(streamKey))
                return false;
            if (streamKey.Length < 19)
                return false;

            var subStrings = streamKey.Split('-');
            if (subStrings.Length < 4)
                return false;

            var regex = new Regex(@"^[a-z0-9]*$");
            return subStrings.All((s) => regex.IsMatch(s));
        }

        public void Connect()
        {
            IsConnected = true;
            // Makes WPF re-query CanExecute so that commands depending on the connection update
            // their enabled state.
            CommandManager.InvalidateRequerySuggested();
        }

        public void Disconnect()
        {
            // Passing true tells the device to cancel a pending account link if a completion wait
            // was running.
            StopWaitAccountAuthCompletion(true);
            if (IsConnected)
            {
                IsConnected = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public void StartLinkLivecastAccount(
            out IWB_ResponseCode result)
        {
            // Reset before sending so a signal left over from an earlier reply cannot end this
            // wait early.
            this.waitEvent.Reset();
            this.wbDevice.StartLinkLivecastAccount();
            // Blocks the caller for up to 61 seconds; a TimeoutException is thrown if no Link
            // reply arrives in that time.
            WaitForAccountReqResult(LiveAccountReqType.Link, LiveAuthWaitTime, out result);
        }

        public void StartVerifyLivecastAccount(
            out IWB_ResponseCode result)
        {
            this.waitEvent.Reset();
            this.wbDevice.StartVerifyLivecastAccount();
            WaitForAccountReqResult(LiveAccountReqType.Verify, LiveAuthWaitTime, out result);
        }

        public void StartUnlinkLivecastAccount(
            out IWB_ResponseCode result)
        {
            this.waitEvent.Reset();
            this.wbDevice.StartUnlinkLivecastAccount();
            WaitForAccountReqResult(LiveAccountReqType.Unlink, LiveAuthWaitTime, out result);
        }

        public void TestInternetConnection(out IWB_ResponseCode result)
        {
            // Cleared before the test starts so the loop below ends only on this test's result.
            this.isInternetConnTestFinished = false;    // before the result can come back
            this.wbDevice.StartInternetConnectionTest();
            var startTime = DateTime.Now;
            result = IWB_ResponseCode.Failure;
            do
            {
                // Checks every 100 ms and throws TimeoutException after 11 seconds; the out value
                // is meaningful only when the method returns normally.
                if ((DateTime.Now - startTime).TotalMilliseconds > 11000)
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(100);
            } while (!this.isInternetConnTestFinished);
            result = this.internetConnTestResult;
        }

        /// <summary>
        /// Loops in 100 ms waits until a reply of reqType arrives; a reply of another type is
        /// consumed and ignored, and the wait continues. Elapsed time is checked at the start of
        /// each pass, so the limit can be overshot by about one 100 ms wait before the
        /// TimeoutException.
        /// </summary>
        private void WaitForAccountReqResult(LiveAccountReqType reqType, int millisecondsTimeout,
            out IWB_ResponseCode result)
        {
            var startTime = DateTime.Now;
            result = IWB_ResponseCode.Failure;
            while (true)
            {
                if ((DateTime.Now - startTime).TotalMilliseconds > millisecondsTimeout)
                {
                    throw new TimeoutException();
                }
                if (waitEvent.Wait(100))
                {
                    waitEvent.Reset();
                    if (this.lastLiveAccountReqType == reqType) break;
                }
            }
            result = this.lastLiveAccountReqResult;
        }

        public void StartWaitAccountAuthCompletion(int millisecondsTimeout,
            Action onTimeoutCallback,
            Action<IWB_ResponseCode> onResultCallback)
        {
            // Only one wait runs at a time. The task reference is cleared only by
            // StopWaitAccountAuthCompletion, so that must be called before a new wait can start,
            // even after the loop ended by timeout or result.
            if (waitAuthCompletionTask != null)
            {
                return;
            }

            IsWaitingAuthCompletion = true;
            CommandManager.InvalidateRequerySuggested();

            var startTime = DateTime.Now;
            waitAuthCancellationToken = new CancellationTokenSource();
            var ct = waitAuthCancellationToken.Token;
            this.waitAuthCompletionTask = Utilities.RunTask(() =>
            {
                var pulseTime = DateTime.Now;
                // One pulse goes out at once, then another whenever at least a second has passed
                // since the last one.
                this.wbDevice.SendLiveEncAccountAuthWaitPulse();
                while (!ct.IsCancellationRequested)
                {
                    var now = DateTime.Now;
                    if ((now - startTime).TotalMilliseconds > millisecondsTimeout)
                    {
                        // Both callbacks are called from inside this background delegate.
                        // IsWaitingAuthCompletion stays true afterward until
                        // StopWaitAccountAuthCompletion runs.
                        onTimeoutCallback();
                        return;
                    }

                    if ((now - pulseTime).TotalSeconds >= 1)
                    {
                        this.wbDevice.SendLiveEncAccountAuthWaitPulse();
                        pulseTime = DateTime.Now;
                    }

                    if (waitEvent.Wait(100))
                    {
                        waitEvent.Reset();
                        // Pending replies to Link keep the loop going, and replies to other
                        // request types are ignored; any other Link result ends the wait.
                        if (this.lastLiveAccountReqType == LiveAccountReqType.Link &&
                            this.lastLiveAccountReqResult != IWB_ResponseCode.Pending)
                        {
                            onResultCallback(this.lastLiveAccountReqResult);
                            return;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Cancels the loop and blocks until it exits on its next pass, which takes about one 100
        /// ms wait plus any pulse in progress, then frees the task and the token.
        /// </summary>
        public void StopWaitAccountAuthCompletion(bool cancel = false)
        {
            if (waitAuthCancellationToken != null)
            {
                waitAuthCancellationToken.Cancel();
            }

            if (waitAuthCompletionTask != null)
            {
                this.waitAuthCompletionTask.Wait();
                this.waitAuthCompletionTask.Dispose();
                this.waitAuthCompletionTask = null;
            }

            if (waitAuthCancellationToken != null)
            {
                waitAuthCancellationToken.Dispose();
                waitAuthCancellationToken = null;
            }

            if (IsWaitingAuthCompletion)
            {
                // The device is told to cancel only when a wait was active and cancel is true.
                if (cancel)
                {
                    this.wbDevice.CancelLivecastAccountLink();
                }
                IsWaitingAuthCompletion = false;
                CommandManager.InvalidateRequerySuggested();
            }

            // Clears any leftover reply signal so it cannot satisfy the next wait.
            waitEvent.Reset();
        }

        private void WbDevice_OnLivecastUserInfoReceived(
            object sender,
            LivecastUserInfo userInfo)
        {
            // Invoke runs the update on the UI thread and blocks the device's event thread until
            // it is done.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                this.HasAccountLinked = userInfo.HasAccountLinked;
                this.AccountEmail = userInfo.AccountEmail;
            }));
        }

        private void WbDevice_OnLiveAccountReqResult(
            object sender,
            LiveAccountReqType reqType,
            IWB_ResponseCode result)
        {
            // Both fields are stored before Set, so a waiter sees this reply when it wakes.
            this.lastLiveAccountReqType = reqType;
            this.lastLiveAccountReqResult = result;
            waitEvent.Set();
        }

        private void WbDevice_OnInternetConnectionTestResult(object sender, IWB_ResponseCode result)
        {
            this.internetConnTestResult = result;
            this.isInternetConnTestFinished = true;
        }

        private void WbDevice_OnLivecastPlatformSettingsReceived(object sender, LivecastPlatformSettings settings)
        {
            // Only YouTube settings are applied; settings for other platforms are ignored.
            if (settings.Platform != LivecastPlatform.YouTube) return;
            // Link enabled on the device maps to Auto, otherwise Manual. These property changes
            // are raised on whatever thread the device raises this event on.
            ConfigMode = (settings.YouTubeSettings.IsAccountLinkEnabled) ?
                LivecastConfigMode.Auto : LivecastConfigMode.Manual;
            LastConfigMode = ConfigMode;

            StreamKey = settings.YouTubeSettings.StreamKey;
        }

        public void RefreshLivecastPlatformSettings()
        {
            // Only sends the request; the reply arrives through
            // WbDevice_OnLivecastPlatformSettingsReceived.
            this.wbDevice.GetCurrentLivecastPlatformSettings();
        }

        public void RefreshAccountInfo()
        {
            // Only sends the request; the reply arrives through
            // WbDevice_OnLivecastUserInfoReceived.
            this.wbDevice.GetCurrentLivecastUserAccount();
        }

        public void ApplyCurrentLivecastPlatformSettings()
        {
            var settings = new LivecastPlatformSettings();
            var youTubeSettings = new LivecastYouTubeSettings();
            settings.Platform = LivecastPlatform.YouTube;
            settings.IsCurrentPlatform = true;
            settings.YouTubeSettings = youTubeSettings;

            // Auto mode is sent as account linking enabled. The key is sent as it stands, without
            // passing through CheckIfYouTubeStreamKeyValid.
            youTubeSettings.IsAccountLinkEnabled = IsAccountLinkEnabled;
            youTubeSettings.StreamKey = StreamKey;
            this.wbDevice.SetLivecastPlatformSettings(settings);
            // Records the sent mode, so LastConfigMode matches ConfigMode until the next edit.
            LastConfigMode = ConfigMode;
        }

        /// <summary>
        /// Unsubscribes the handlers from the assigned device and disposes the wait event; after
        /// this, the account request methods have no event to wait on.
        /// </summary>
        public void Cleanup()
        {
            if (Device != null)
            {
                Device.OnLivecastUserInfoReceived -= WbDevice_OnLivecastUserInfoReceived;
                Device.OnLiveAccountReqResult -= WbDevice_OnLiveAccountReqResult;
                Device.OnInternetConnectionTestResult -= WbDevice_OnInternetConnectionTestResult;
                Device.OnLivecastPlatformSettingsReceived -= WbDevice_OnLivecastPlatformSettingsReceived;
            }

            if (waitEvent != null)
            {
                waitEvent.Dispose();
                waitEvent = null;
            }
        }
    }
}
