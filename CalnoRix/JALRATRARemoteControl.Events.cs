using System;
using System.Threading;

namespace CalnoRix
{
    /// <summary>
    /// ZALBEFEN Remote API 사용자에게 제공되는 인터페이스를 정의하는 클래스입니다.
    /// </summary>
    /// <remarks>
    /// ZALBEFEN Remote API의 대부분의 인터페이스는 이 클래스를 통해서 제공됩니다.
    /// 물론 이 클래스에서 사용할 수 없는 기능이 있을 수 있지만 이 API에서 이 클래스만 인스턴스화 해서 활용해도 됩니다.
    /// 사용자가 사용하기 편리하도록 내부 구조는 최대한 감추어져 있으며 보다 간편한 사용법을 위해 Wrapper들이 다수 포함되어 있습니다.
    /// </remarks>
    public partial class JALRATRARemoteControl : IDisposable, IProtocolProcessor
    {
        public event RMSUSBMemoryStatusGotEventHandler RMSUSBMemoryStatusGot;
        /// <summary>
        /// Streaming Configuration이 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 Streaming Configuration을 수신했을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnStreamingConfigurationGot(StreamingConfiguration streamingConfig)
        /// {
        ///		// 스트리밍 설정에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event StreamingConfigurationGotEventHandler StreamingConfigurationGot;
        /// <summary>
        /// Streaming Status를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <remarks>
        /// Streaming Status는 주기적으로 수신하지만 만약 동시에 여러 개의 ZALBEFEN 장비를 동시에 구동하고 계신다면 부하를 줄이기 위해 이 이벤트는 마지막으로 받은 상태와 변경되었을 때만 이벤트가 발생합니다.
        /// Streaming Status의 모든 정보를 받을 시점을 파악하려면 주기적으로 GetStreamingStatus() 메서드를 호출하십시오.
        /// </remarks>
        /// <example>
        /// 아래의 예제는 현재 Streaming Status를 수신했을 때 이를 OnStreamingStatusGot() 메서드를 통해 출력창에게 현재 진행 상태를 출력합니다.
        /// <code>
        /// void OnStreamingStatusGot(StreamingStatus streamingStatus)
        /// {
        ///		Console.WriteLine("Streaming Latency : " + streamingStatus.Latency.ToString() + " mSec");
        ///		Console.WriteLine("Streaming QP : " + streamingStatus.QP.ToString());
        ///		Console.WriteLine("Streaming BitRate : " + streamingStatus.BitRate.ToString() + " Mbps");
        ///		Console.WriteLine("Streaming FPS : " + streamingStatus.FPS.ToString() + " FPS");
        /// }
        /// StreamingStatus는 bool로 정의된 2개의 필드(프로퍼티)를 갖고 있습니다.
        /// public bool IsConnected; => Streaming Protocol로 현재 영사기와 연결된 상태를 표시하는 프로퍼티를 의미합니다.
        /// public bool IsValid; => Latency, QP, BitRate, FPS 에 대한 데이터가 유효한지 파악하는 프로퍼티를 의미합니다.
        /// </code>
        /// </example>
        public event StreamingStatusGotEventHandler StreamingStatusGot;
        /// <summary>
        /// IWB Tools(Basic) Configuration이 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 IWB Tools(Basic) Configuration을 수신했을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnIWBConfigurationGot(IWBConfiguration iwbConfig)
        /// {
        ///		// IWB Tools(Basic) 설정에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event IWBConfigurationGotEventHandler IWBConfigurationGot;
        /// <summary>
        /// IWB Tools에서 설치된 앱의 정보를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <remarks>
        /// !!!- 이 메서드는 Duro, Duro2, Quro, Quro+, Quro++ 과 같은 리테일 IWB 클래스 전용이므로
        /// BSC일반 IWB 제품에서는 호출해서는 안 됩니다 -!!!
        /// </remarks>
        /// <example>
        /// 아래의 예제는 IWB Tools에서 설치된 앱의 정보를 수신했을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnIWBInstalledApplicationInfoGot(array<IWBInstalledApplicationInfo> installedAppInfo)
        /// {
        ///		// IWB Tools에 설치된 앱에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event IWBInstalledApplicationInfoGotEventHandler IWBInstalledApplicationInfoGot;
        /// <summary>
        /// IWB Tools Update File의 정보를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <remarks>
        /// !!!- 이 메서드는 Duro, Duro2, Quro, Quro+, Quro++ 과 같은 리테일 IWB 클래스 전용이므로
        /// BSC일반 IWB 제품에서는 호출해서는 안 됩니다 -!!!
        /// </remarks>
        /// <example>
        /// 아래의 예제는 IWB Tools Update File의 정보를 수신했을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnIWBUpdateFileInfoGot(IWBUpdateFileInfo iwbUpdateFileInfo)
        /// {
        ///		// IWB Tools Update File에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event IWBUpdateFileInfoGotEventHandler IWBUpdateFileInfoGot;
        /// <summary>
        /// IWB Tools Update 진행 상태를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        public event IWBUpdateResultGotEventHandler IWBUpdateResultGot;
        /// <summary>
        /// IWB Tools의 WiFi 정보를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 IWB Tools의 WiFi 정보를 수신했을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnIWBWiFiInformationGot(IWBWiFiInformation iwbWiFiInfo)
        /// {
        ///		// IWB Tools의 WiFi에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event IWBWiFiInformationGotEventHandler IWBWiFiInformationGot;
        /// <summary>
        /// 전원 버튼이 눌린 것을 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 전원 버튼이 눌린 것을 수신했을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnPowerStateChanged(PowerState powerState)
        /// {
        ///		// powerState [1: Power_On_Button, 2: Power_Off_Button, 3: Request_Shutdown]
        /// }
        /// </code>
        /// </example>
        public event PowerStateChangedEventHandler PowerStateChanged;
        /// <summary>
        /// Streaming OSD Configuration을 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 Streaming OSD Configuration을 수신했을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnStreamingOSDConfigurationGot(StreamingOSDConfiguration streamingOSDConfig)
        /// {
        ///		// Streaming OSD Configuration에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event StreamingOSDConfigurationGotEventHandler StreamingOSDConfigurationGot;
        /// <summary>
        /// 레코딩 설정에 관한 정보가 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 레코딩 설정에 관한 정보가 수신되었을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnRecordingConfigurationGot(RecordingConfiguration recordingConfig)
        /// {
        ///		// 레코딩 설정에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event RecordingConfigurationGotEventHandler RecordingConfigurationGot;
        /// <summary>
        /// 파일 전송에 관한 정보가 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 파일 전송에 관한 정보가 수신되었을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnFileTransferConfigurationGot(FileTransferConfiguration fileTransferConfig)
        /// {
        ///		// 파일 전송에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event FileTransferConfigurationGotEventHandler FileTransferConfigurationGot;
        /// <summary>
        /// Board Notification
        /// </summary>
        public event RMSBoardNotificationGotEventHandler RMSBoardNotificationGot;
        /// <summary>
        /// 카메라 정보에 관한 정보가 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 카메라 정보에 관한 정보가 수신되었을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnCameraConfigurationGot(CameraConfiguration cameraConfig)
        /// {
        ///		// 카메라 정보에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event CameraConfigurationGotEventHandler CameraConfigurationGot;
        /// <summary>
        /// 스트리밍 화면 효과 설정에 관한 정보가 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 스트리밍 화면 효과 설정에 관한 정보가 수신되었을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnStreamingDisplayConfigurationGot(StreamingDisplayConfiguration streamingDisplayConfig)
        /// {
        ///		// 스트리밍 화면 효과 설정에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event StreamingDisplayConfigurationGotEventHandler StreamingDisplayConfigurationGot;
        /// <summary>
        /// 스트리밍 연결 상태에 따라 구분되도록 반환되는 StreamingStatus 정보를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <remarks>
        /// 작동 방식은 <see cref="StreamingStatusGot"/> 이벤트 핸들러와 유사하며 <see cref="StreamingStatus.IsConnected"/>에 따라 구분되도록 호출됩니다.
        /// 자세한 내용은 <see cref="StreamingStatusGot"/> 이벤트 핸들러를 참조하십시오.
        /// </remarks>
        public event StreamingStatusChangedEventHandler StreamingStatusChanged;
        /// <summary>
        /// IWB 정보에 관한 정보가 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 IWB 정보에 관한 정보가 수신되었을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnIWBInformationGot(IWBInformation iwbInformation)
        /// {
        ///		// IWB 정보에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event IWBInformationGotEventHandler IWBInformationGot;
        /// <summary>
        /// 녹화 디스크 정보에 관한 정보가 수신되었을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        /// <example>
        /// 아래의 예제는 녹화 디스크 정보에 관한 정보가 수신되었을 때 이벤트 핸들러가 동작하는 방식을 보여줍니다.
        /// <code>
        /// void OnRecordingDiskInformationGot(RecordingDiskInformation recordingDiskInfo)
        /// {
        ///		// 녹화 디스크 정보에 관한 정보가 모두 여기로 전달됨.
        /// }
        /// </code>
        /// </example>
        public event RecordingDiskInformationGotEventHandler RecordingDiskInformationGot;
        /// <summary>
        /// 파일 이동 진행 상태를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        public event MovingRecordingFileStatusGotEventHandler MovingRecordingFileStatusGot;
        /// <summary>
        /// 파일 이동 결과를 수신했을 때 발생하는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        public event MovingRecordingFileResultGotEventHandler MovingRecordingFileResultGot;
        /// <summary>
        /// Picture by Picture Mode에 대한 설정을 받았을 때 발생되는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        public event PIPConfigurationGetEventHandler PIPConfigurationGot;
        /// <summary>
        /// Recording Profile에 대한 설정을 받았을 때 발생되는 추상화된 이벤트 핸들러입니다.
        /// </summary>
        public event RecordingProfileConfigurationGetEventHandler RecordingProfileConfigurationGot;

        /// <summary>
        /// IWB Service가 동작 준비가 되었는지를 반환하는 프로퍼티입니다.
        /// </summary>
        /// <value>
        /// true : IWB Service가 동작 준비가 된 상태
        /// false : IWB Service가 동작 중이지 않은 상태
        /// </value>
        public bool IsIWBServiceReady { get { return isIWBServiceReady; } }

        /// <summary>
        /// Starts unsignaled. Only a successful YOUTUBE_USER_ACCOUNT inquiry reply sets it,
        /// releasing one waiting thread. Failure replies leave it unsignaled, so a waiter with no
        /// timeout stays blocked.
        /// </summary>
        AutoResetEvent waitResponse = new AutoResetEvent(false);
        /// <summary>
        /// Holds a partly received frame between calls to Packet.Read, so it has to outlive a
        /// single read.
        /// </summary>
        Packet packetReceiving = new Packet();

        // 획득한 상태들 및 설정값들을 보관하는 멤버 변수들
        ZALBEFENStatus zalbefenStatus = new ZALBEFENStatus();
        GeneralConfiguration generalConfig = new GeneralConfiguration();
        /// <summary>
        /// Sized to Constants.NumofAudioSource; no element is assigned here.
        /// </summary>
        AudioStatus[] audioStatus = new AudioStatus[Constants.NumofAudioSource];

        ProjectorConfiguration projectorConfig = new ProjectorConfiguration();
        /// <summary>
        /// One slot per ProjectorCommand name. Indexing with (int)command stays in range only while
        /// the enum values run from 0 with no gaps.
        /// </summary>
        ProjectorProtocol[] projectorProtocol = new ProjectorProtocol[Enum.GetNames(typeof(ProjectorCommand)).Length];
        /// <summary>
        /// The outer length matches projectorProtocol. Each inner array is null until assigned.
        /// </summary>
        byte[][] irData = new byte[Enum.GetNames(typeof(ProjectorCommand)).Length][];

        ScreenElevatorConfiguration screenElevatorConfig = new ScreenElevatorConfiguration();

        /// <summary>
        /// Updated in place by full STREAMING_CONFIGURATION replies and by
        /// STREAMING_CONFIGURATION_CHANGED notifications. Fields that a notification's mask leaves
        /// out keep their last value.
        /// </summary>
        StreamingConfiguration streamingConfig = new StreamingConfiguration();

        /// <summary>
        /// Updated the same way: by DISPLAY_CONFIGURATION replies and by masked
        /// DISPLAY_CONFIGURATION_CHANGED notifications.
        /// </summary>
        IWBConfiguration iwbConfig = new IWBConfiguration();
        /// <summary>
        /// Carries state across the multi-step AP retrieval: numofAP, indexRetrievingAP,
        /// indexSelectedAP, status and listAP.
        /// </summary>
        IWBWiFiInformation iwbWiFiInfo = new IWBWiFiInformation();

        StreamingOSDConfiguration streamingOSDConfig = new StreamingOSDConfiguration();
        /// <summary>
        /// Masked RECORDING_CONFIGURATION_CHANGED notifications update only duration and quality
        /// here. Other fields keep the values from the last full reply.
        /// </summary>
        RecordingConfiguration recordingConfig = new RecordingConfiguration();
        FileTransferConfiguration fileTransferConfig = new FileTransferConfiguration();
        CameraConfiguration cameraConfig = new CameraConfiguration();
        StreamingDisplayConfiguration streamingDisplayConfig = new StreamingDisplayConfiguration();
        IWBInformation iwbInfo = new IWBInformation();
        RecordingDiskInformation recordingDiskInfo = new RecordingDiskInformation();
        RecordingProfileConfiguration recordingProfileConfig = new RecordingProfileConfiguration();

        /// <summary>
        /// Six bytes, the length of an EUI-48 MAC address.
        /// </summary>
        byte[] macAddress = new byte[6];
        IPConfiguration ipConfig = new IPConfiguration();

        IPConfigurationRMS ipConfigRMS = new IPConfigurationRMS();

        /// <summary>
        /// Defaults to true. Only the serial Connect overload overwrites it; the TCP overload keeps
        /// the last value.
        /// </summary>
        bool isNoResponseMessageBoxOn = true;

        ReceivingIRData receivingIRData = new ReceivingIRData();

        /// <summary>
        /// 이 클래스의 생성자입니다.
        /// </summary>
        public JALRATRARemoteControl()
        {
            // The communications object is given this instance as its protocol processor. The
            // status handler is subscribed right after it is created.
            this.communications = new Communications(this);
            this.communications.ConnectionStatusChanged += new Communications.ConnectionStatusChangedEventHandler(communications_ConnectionStatusChanged);
            // Timer(callback) does not start the timer. It stays idle until Change is called with
            // a due time.
            this.timerCheckAlive = new Timer(this.TimerCallback_CheckAliveTimeout);
        }

        /// <summary>
        /// 이 클래스에 명시된 자원을 모두 폐기합니다.
        /// </summary>
        public void Dispose()
        {
            // Order matters: Disconnect runs first, while the communications object has not been
            // disposed yet.
            Disconnect();
            this.communications.Dispose();
            this.timerCheckAlive?.Dispose();
            // Clearing the field lets the ?. above skip the timer on a later Dispose call.
            this.timerCheckAlive = null;
        }

        /// <summary>
        /// 지정된 포트 및 보드레이트를 통해 ZALBEFEN 장비에 연결을 시도합니다.
        /// </summary>
        /// <returns>
        /// true : 연결에 성공한 상태
        /// false : 연결에 실패한 경우
        /// </returns>
        /// <example>
        /// 아래의 코드는 ZALBEFEN 장비에 연결해주는 최소한의 코드입니다.
        /// <code>
        /// int main(array<String^>^ args)
        /// {
        ///		JALRATRARemoteControl c = gcnew JALRATRARemoteControl;
        ///		
        ///		c->Connect("COM1", 115200);
        ///		
        ///		c->Disconnect();
        ///		delete c;
        ///		
        ///		return 0;
        /// }
        /// </code>
        /// </example>
        public bool Connect(string portName, int baudrate, bool shouldDisplayMessageBox = true)
        {
            // Stored before connecting, so the flag and port name are in place even when the
            // connection fails.
            this.isNoResponseMessageBoxOn = shouldDisplayMessageBox;
            this.serialPortName = portName;
            return this.communications.Connect(portName, baudrate, this.isNoResponseMessageBoxOn);
        }

        /// <summary>
        /// TCP overload. serialPortName and isNoResponseMessageBoxOn are left unchanged.
        /// </summary>
        public bool Connect(string hostname, ushort port) {
            return this.communications.Connect(hostname, port);
        }

        /// <summary>
        /// Read-only. Only ZALBEFEN_2000 and BLED_SW86 send the IWB_INFORMATION or
        /// INSTALLED_APP_INFO queries on a SERVICE_READY reply.
        /// </summary>
        public ControllerModel ControllerModel
        {
            get { return this._controllerModel; }
        }
    }
}
