/*
 * Turns livecast account, platform and connection-test operations into request, inquiry and
 * notification messages sent through the class's IWB send methods, and turns result payloads
 * coming back into events for subscribers. Outgoing settings are packed into a byte buffer that is
 * trimmed to its written length before sending. Incoming payloads are read byte by byte by
 * position, and any value outside its enum is either dropped or mapped to Failure. The
 * user-account query pairs the shared waitResponse handle with a background one-second wait, so
 * subscribers get an empty result if no reply signals the handle in time.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace CalnoRix
{
    public partial class JALRATRARemoteControl:IDisposable, IProtocolProcessor
    {
        private ControllerModel _controllerModel;
        private ControllerAdditionalInformation _controllerAdditionalInformation;
        private int _numofAudioSource;
        private Communications communications;
        private string serialPortName;
        private bool _isPortTypeCDC;
        private System.Threading.Timer timerWaitIWBServiceReady;
        private System.Threading.Timer timerRecheckIWBUSBMemory;
        private System.Threading.Timer timerCheckAlive;
        private int countRMSUSBCheck;
        private int countIWBUSBCheck;
        private bool isUpdating;
        private int countNoResponse;
        private bool shouldCheckAlive;
        private byte[] dataContinuous;
        private byte iwbMessageID;
        private bool isRMSVersionGot;
        private bool isIWBBoardAppInfoGot;
        private bool isIWBBoardPresent;
        private bool isIWBServiceReady;

        /// <summary>
        /// JALRATRA Remote Control Livecast Interface region
        /// </summary>
        #region JALRATRA Remote Control Livecast Interface
        public event LivecastUserInfoReceivedHandler OnLivecastUserInfoReceived;
        public event LivecastAuthSiteInfoReceivedHandler OnLivecastAuthSiteInfoReceived;
        public event LiveAccountReqResultEventHandler OnLiveAccountReqResult;
        public event InternetConnectionTestResultEventHandler OnInternetConnectionTestResult;
        public event LivecastPlatformSettingsReceivedHandler OnLivecastPlatformSettingsReceived;

        /// <summary>
        /// Expects at least three bytes: request type, an id byte, then the result code. Shorter
        /// data throws IndexOutOfRangeException. An unknown request type drops the message without
        /// raising the event. An unknown result code is reported as Failure, so for example bytes
        /// 01 07 FF yield Failure whenever 255 is not a defined code.
        /// </summary>
        private void OnLiveAccountReqResultReceived(byte[] data)
        {
            // The event is copied to a local first, so the null check and the call use the same
            // delegate even if a handler is removed on another thread in between.
            LiveAccountReqResultEventHandler lregh = this.OnLiveAccountReqResult;
            if (lregh == null) return;

            int pos = 0;
            byte val = data[pos++];
            if (!Enum.IsDefined(typeof(LiveAccountReqType), val)) return;

            LiveAccountReqType func = (LiveAccountReqType)val;
            byte id = data[pos++];
            val = data[pos++];//result
            IWB_ResponseCode result = Enum.IsDefined(typeof(IWB_ResponseCode), val)
                ? (IWB_ResponseCode)val : IWB_ResponseCode.Failure;

            lregh(this, func, result);
        }

        /// <summary>
        /// Reads only the first byte as the result code, and falls back to Failure when that byte
        /// is not a defined code. Empty data throws.
        /// </summary>
        private void OnInternetConnectionTestResultReceived(byte[] data)
        {
            InternetConnectionTestResultEventHandler itce = this.OnInternetConnectionTestResult;
            if (itce == null) return;
            int pos = 0;
            byte val = data[pos++];
            IWB_ResponseCode result = Enum.IsDefined(typeof(IWB_ResponseCode), val)
                ? (IWB_ResponseCode)val : IWB_ResponseCode.Failure;
            itce(this, result);
        }

        /// <summary>
        /// Notifies the encoder start linking YouTube account.
        /// </summary>
        public void StartLinkLivecastAccount()
        {

            byte[] dataSegs = new byte[] { 0x00 };
            this.SendIWBRequest(IWB_RequestMessage.START_LINK_YOUTUBE_ACCOUNT, dataSegs);
        }

        /// <summary>
        /// Notifies the encoder start verify YouTube account.
        /// </summary>
        public void StartVerifyLivecastAccount()
        {
            byte[] dataSegs = new byte[] { 0x00 };
            this.SendIWBRequest(IWB_RequestMessage.START_VERIFY_YOUTUBE_ACCOUNT, dataSegs);
        }

        /// <summary>
        /// Notifies the encoder start unlink YouTube account.
        /// </summary>
        public void StartUnlinkLivecastAccount()
        {
            byte[] dataSegs = new byte[] { 0x00 };
            this.SendIWBRequest(IWB_RequestMessage.START_UNLINK_YOUTUBE_ACCOUNT, dataSegs);
        }

        /// <summary>
        /// Cancels livecast account link
        /// </summary>
        public void CancelLivecastAccountLink()
        {
            // Any exception from sending is swallowed, so cancelling never fails toward the caller
            // even when the port is not usable.
            try
            {
                this.SendIWBRequest(IWB_RequestMessage.CANCEL_LIVECAST_ACCOUNT_LINK);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sets the livecast platform settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void SetLivecastPlatformSettings(LivecastPlatformSettings settings)
        {
            // Payload layout: platform byte, current-platform flag (1 or 0), then
            // platform-specific fields. YouTube adds a link-enabled flag and the stream key.
            // Facebook adds the stream key. Custom adds the server URL and then the stream key.
            // Each CopyStringToBytes result advances pos by the bytes it wrote, so fields follow
            // one another with no gaps.
            byte[] buffer = new byte[256];
            int pos = 0;
            buffer[pos++] = (byte)settings.Platform;
            buffer[pos++] = (byte)(settings.IsCurrentPlatform ? 1 : 0);
            if (settings.Platform == LivecastPlatform.YouTube)
            {
                LivecastYouTubeSettings topt = settings.YouTubeSettings;
                buffer[pos++] = (byte)(topt.IsAccountLinkEnabled ? 1 : 0);
                pos += CopyStringToBytes(topt.StreamKey, buffer, pos, Constants.MaxStreamKeyLength);
            }
            else if (settings.Platform == LivecastPlatform.Facebook)
            {
                LivecastFacebookSettings fopt = settings.FacebookSettings;
                pos += CopyStringToBytes(fopt.StreamKey, buffer, pos, Constants.MaxStreamKeyLength);
            }
            else if(settings.Platform == LivecastPlatform.Custom)
            {
                LivecastCustomSettings copt = settings.CustomSettings;
                pos += CopyStringToBytes(copt.ServerUrl, buffer, pos, Constants.MaxServerURLLength);
                pos += CopyStringToBytes(copt.StreamKey, buffer, pos, Constants.MaxStreamKeyLength);
            }
            else
            {
                // An unknown platform throws before anything is sent, so the device never receives
                // a partial settings message.
                throw new NotImplementedException("Undefined platform");
            }
            // Trims the 256-byte working buffer to the bytes actually written. For example, flags
            // plus a YouTube key of 20 written bytes gives 3 + 20 = 23 bytes sent.
            Array.Resize<byte>(ref buffer, pos);
            SendIWBRequest(IWB_RequestMessage.STREAMING_PLATFORM_SETTINGS, buffer);
        }

        /// <summary>
        /// Notifies the encoder start Internet connection testing.
        /// </summary>
        public void StartInternetConnectionTest()
        {
            this.SendIWBRequest(IWB_RequestMessage.TEST_INTERNET_CONNECTION);
        }

        /// <summary>
        /// Gets the current linked YouTube user account.
        /// </summary>
        public void GetCurrentLivecastUserAccount()
        {
            byte[] dataSegs = new byte[] { 0xff };

            // The handle must be reset before the inquiry goes out. Otherwise a set state left
            // from an earlier reply would end the wait at once and the timeout fallback would
            // never fire.
            this.waitResponse.Reset();
            this.SendIWBInquiry(IWB_InquiryMessage.YOUTUBE_USER_ACCOUNT, dataSegs);
            
            Task t = new Task(new Action(() =>
            {
                // WaitOne returns true when a reply signals the handle within 1000 ms. A false
                // return means the wait timed out, and in that case subscribers receive a default
                // LivecastUserInfo instead of nothing.
                bool canceled = this.waitResponse.WaitOne(1000);
                if (!canceled && this.OnLivecastUserInfoReceived!=null)
                {
                    this.OnLivecastUserInfoReceived(this, new LivecastUserInfo());
                }
            }));
            // The wait runs on its own task, so this method returns right after sending and does
            // not block the caller for the timeout.
            t.Start();
        }

        /// <summary>
        /// Gets the livecast authentication web site information.
        /// </summary>
        public void GetCurrentLivecastAuthSiteInfo()
        {
            this.SendIWBInquiry(IWB_InquiryMessage.YOUTUBE_AUTH_SITE_INFO);
        }

        /// <summary>
        /// Gets the current livecast platform settings.
        /// </summary>
        public void GetCurrentLivecastPlatformSettings()
        {
            byte[] dataSegs = new byte[] { 0xFF };
            this.SendIWBInquiry(IWB_InquiryMessage.STREAMING_PLATFORM_SETTINGS, dataSegs);
        }

        /// <summary>
        /// Sends the live encoder account authentication wait pulse.
        /// </summary>
        public void SendLiveEncAccountAuthWaitPulse()
        {
            this.SendIWBNotification(IWB_NotificationMessage.YOUTUBE_ACCOUNT_AUTH_WAIT_PULSE);
        }
        #endregion

        /// <summary>
        /// These events are declared here for the device's status, configuration and version
        /// replies. Code in this file only raises the livecast events above.
        /// </summary>
        public event ConnectionStatusChangedEventHandler ConnectionStatusChanged;
        public event FirmwareVersionGotEventHandler FirmwareVersionGot;
        public event StatusChangedEventHandler StatusChanged;
        public event GeneralConfigurationGotEventHandler GeneralConfigurationGot;
        public event AudioStatusChangedEventHandler AudioStatusChanged;
        public event MACAddressGotEventHandler MACAddressGot;
        public event IPConfigurationGotEventHandler IPConfigurationGot;
        public event RMSIPConfigurationGotEventHandler RMSIPConfigurationGot;
        public event ProjectorConfigurationGotEventHandler ProjectorConfigurationGot;
        public event ProjectorProtocolGotEventHandler ProjectorProtocolGot;
        public event ScreenElevatorConfigurationGotEventHandler ScreenElevatorConfigurationGot;
        public event IRDataGotEventHandler IRDataGot;
        public event RMSVersionGotEventHandler RMSVersionGot;
        public event AutoBootAcquiredEventHandler AutoBootAcquired;
        public event IRCalibrationNotificationGotEventHandler IRCalibrationNotificationGot;
    }
}
