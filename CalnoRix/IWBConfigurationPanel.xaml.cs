/*
 * Code-behind for a WPF settings panel that shows and edits a remote device's configuration: the
 * board's display templates, streaming and recording limits and quality, the FTP upload target,
 * Wi-Fi access points and livecast settings. The panel is its own DataContext, so XAML binds
 * straight to the properties here, and each setter raises PropertyChanged by name. After
 * SetRemoteControl subscribes to the remote control's feedback events, each event is marshalled
 * onto the UI thread and copied into these properties. ApplyButton_Click goes the other way,
 * pushing the edited values back through a chain of Set calls. A separate TcpRequest on port 7000
 * exchanges short byte messages with an FTP server helper to list and change its storage drive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;

namespace CalnoRix
{
	/// <summary>
	/// IWBConfigurationPanel.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class IWBConfigurationPanel : UserControl, INotifyPropertyChanged
	{
        /// <summary>
        /// Set by SetRemoteControl; most handlers and buttons dereference it, so that call has to
        /// come before any of them.
        /// </summary>
        private JALRATRARemoteControl remoteControl;
        /// <summary>
        /// Last OSD configuration reported by the device, handed to OSDSettingsWindow; it stays
        /// null until StreamingOSDConfigurationGot fires.
        /// </summary>
        private StreamingOSDConfiguration streamingOSDConfig;
        /// <summary>
        /// Created lazily by the first drive check or apply, and reused afterwards so the two
        /// handlers are subscribed only once.
        /// </summary>
        private TcpRequest tcpRequest;
        /// <summary>
        /// Persists the streaming/recording permission flag locally; written from ApplyButton_Click
        /// and OnClosingApplication.
        /// </summary>
        private ZendaNo.IWBAdmin.WBSettings zendaNoSettings = new ZendaNo.IWBAdmin.WBSettings();

        public IWBConfigurationPanel()
        {
            this.InitializeComponent();
            // Binding to itself makes every public property below a binding source for the XAML,
            // with PropertyChanged driving the updates.
            this.DataContext = this;

            // The three teacher-side template panels offer the same five template IDs, in this
            // order.
            defaultDisplayPanel.SetItems(new List<int> { 0, 1, 2, 8, 7 });
            lecturerDisplayPanel.SetItems(new List<int> { 0, 1, 2, 8, 7 });
            writingDisplayPanel.SetItems(new List<int> { 0, 1, 2, 8, 7 });
            // The student panel gets its own four IDs; the IDs chosen in all four panels are sent
            // back in ApplyButton_Click.
            studentDisplayPanel.SetItems(new List<int> { 3, 4, 6, 5 });
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
            // The WbRemote singleton is given the same device, so livecast settings applied
            // through it go to the controller this panel talks to.
            WbRemote.Instance.Device = remoteControl;

            // 피드백 이벤트 등록
            this.remoteControl.ConnectionStatusChanged += remoteControl_ConnectionStatusChanged;
            // Every handler below receives device feedback and re-dispatches to the UI thread
            // before touching properties.
            this.remoteControl.StreamingConfigurationGot += remoteControl_StreamingConfigurationGot;
            this.remoteControl.StreamingStatusGot += remoteControl_StreamingStatusGot;
            this.remoteControl.IWBConfigurationGot += remoteControl_IWBConfigurationGot;
            this.remoteControl.IWBWiFiInformationGot += remoteControl_IWBWiFiInformationGot;
            this.remoteControl.PowerStateChanged += remoteControl_PowerStateChanged;
            this.remoteControl.StreamingOSDConfigurationGot += remoteControl_StreamingOSDConfigurationGot;
            this.remoteControl.RecordingConfigurationGot += remoteControl_RecordingConfigurationGot;
            this.remoteControl.FileTransferConfigurationGot += remoteControl_FileTransferConfigurationGot;
            this.remoteControl.IWBInformationGot +=remoteControl_IWBInformationGot;

            // Starts both duration pickers on their first entry, 1, until the device reports its
            // real configuration.
            MaxStreamingDuration = MaxStreamingDurationCBItems[0];
            MaxRecordingDuration = MaxRecordingDurationCBItems[0];
        }

        public void SetForControllerModel()
        {
            // Camera control and recording are turned on only for the two listed controller
            // models; remoteControl must already be set.
            IsCameraControllEnabled = remoteControl.ControllerModel == ControllerModel.ZALBEFEN_2000 || remoteControl.ControllerModel == ControllerModel.BLED_SW86;
            // Written to the backing field directly because IsRecordingEnabled is computed, so its
            // change has to be raised by hand on the next line.
            _isRecordingAvailable = (remoteControl.ControllerModel == ControllerModel.ZALBEFEN_2000 || remoteControl.ControllerModel == ControllerModel.BLED_SW86);
            NotifyPropertyChanged("IsRecordingEnabled");
        }
        
        public void OnClosingApplication()
        {
            // Stays null until the device reports its configuration or Apply is pressed, so
            // closing before either happens leaves the stored setting untouched.
            if (isStreamingRecordingAllowedActual != null)
            {
                zendaNoSettings.IsEnabled = (bool)isStreamingRecordingAllowedActual;
                zendaNoSettings.SaveSettings();
            }
        }

        public object Remote
        {
            get
            {
                // Exposes the livecast singleton as a binding source for the YouTube/livecast
                // controls.
                return WbRemote.Instance;
            }
        }

        /// <summary>
        /// Static, so the localized labels are read once, when the class is first used.
        /// </summary>
        private static readonly Dictionary<LivecastConfigMode, string> configModes =
            new Dictionary<LivecastConfigMode, string>
            {
                { LivecastConfigMode.Auto, Languages.Texts.Auto },
                { LivecastConfigMode.Manual, Languages.Texts.Manual },
            };

        public IEnumerable<KeyValuePair<LivecastConfigMode, string>> ConfigModes
        {
            get
            {
                // The dictionary itself is returned as key/value pairs, so a selector can bind its
                // values to the keys and show the labels.
                return configModes;
            }
        }

        public bool IsIWBServiceReady
        {
            get
            {
                // True only after both the streaming board and the board controller have reported
                // a configuration since the last connect or power-on.
                return (_isIWBControllerInstalled && _isRMSBoardInstalled);
            }
        }

        private bool _isIWBControllerInstalled;
        public bool IsIWBControllerInstalled
        {
            get
            {
                return _isIWBControllerInstalled;
            }
            set
            {
                _isIWBControllerInstalled = value;
                NotifyPropertyChanged("IsIWBControllerInstalled");
                // IsIWBServiceReady is derived from this flag, so its change is raised too.
                NotifyPropertyChanged("IsIWBServiceReady");
            }
        }

        private bool _isRMSBoardInstalled;
        public bool IsRMSBoardInstalled
        {
            get
            {
                return _isRMSBoardInstalled;
            }
            set
            {
                _isRMSBoardInstalled = value;
                NotifyPropertyChanged("IsRMSBoardInstalled");
                // Same as above: readiness depends on both installed flags.
                NotifyPropertyChanged("IsIWBServiceReady");
            }
        }

        private bool _isStreamingRecordingAllowed;
        public bool IsStreamingRecordingAllowed
        {
            get
            {
                return _isStreamingRecordingAllowed;
            }
            set
            {
                _isStreamingRecordingAllowed = value;
                NotifyPropertyChanged("IsStreamingRecordingAllowed");
                // IsRecordingEnabled also depends on this flag, so bindings on it refresh as well.
                NotifyPropertyChanged("IsRecordingEnabled");
            }
        }

        private int _maxStreamingDuration;
        private Quality _streamingQuality;
        /// <summary>
        /// Set only by SetForControllerModel from the controller model; combined with the
        /// permission flag in IsRecordingEnabled.
        /// </summary>
        private bool _isRecordingAvailable;
        private int _maxRecordingDuration;
        private Quality _recordingQuality;

        /// <summary>
        /// Choices shown for the maximum streaming duration; the chosen value is multiplied by 60
        /// when sent to the device.
        /// </summary>
        private List<int> _maxStreamingDurationCBItems = new List<int> { 1, 2, 3, 4 };
        public List<int> MaxStreamingDurationCBItems
        {
            get
            {
                return _maxStreamingDurationCBItems;
            }
            set
            {
                _maxStreamingDurationCBItems = value;
                NotifyPropertyChanged("MaxStreamingDurationCBItems");
            }
        }

        public int MaxStreamingDuration
        {
            get
            {
                return _maxStreamingDuration;
            }
            set
            {
                _maxStreamingDuration = value;
                NotifyPropertyChanged("MaxStreamingDuration");
            }
        }

        public int StreamingQuality
        {
            get
            {
                // Exposed as int so a selector can bind by index or value; the same number is
                // later cast to both VideoQuality and AudioQuality.
                return (int)_streamingQuality;
            }
            set
            {
                _streamingQuality = (Quality)value;
                NotifyPropertyChanged("StreamingQuality");
            }
        }

        public bool IsRecordingEnabled
        {
            get
            {
                // Recording controls are enabled only when the controller model supports recording
                // and the device currently allows streaming/recording.
                return (_isRecordingAvailable && _isStreamingRecordingAllowed);
            }
        }

        private List<int> _maxRecordingDurationCBItems = new List<int> { 1, 2, 3, 4 };
        public List<int> MaxRecordingDurationCBItems
        {
            get
            {
                // Same four choices as streaming; values are multiplied by 60 on apply.
                return _maxRecordingDurationCBItems;
            }
            set
            {
                _maxRecordingDurationCBItems = value;
                NotifyPropertyChanged("MaxRecordingDurationCBItems");
            }
        }

        public int MaxRecordingDuration
        {
            get
            {
                return _maxRecordingDuration;
            }
            set
            {
                _maxRecordingDuration = value;
                NotifyPropertyChanged("MaxRecordingDuration");
            }
        }

        public int RecordingQuality
        {
            get
            {
                return (int)_recordingQuality;
            }
            set
            {
                _recordingQuality = (Quality)value;
                NotifyPropertyChanged("RecordingQuality");
            }
        }

        private string _ftpServerIPAddressText;
        public string FTPServerIPAddressText
        {
            get
            {
                // Dotted IPv4 text; parsed by Utilities.ParseIPAddress on apply and used as the
                // host for every TcpRequest.
                return _ftpServerIPAddressText;
            }
            set
            {
                _ftpServerIPAddressText = value;
                NotifyPropertyChanged("FTPServerIPAddressText");
            }
        }

        /// <summary>
        /// Cleared while a drive request is pending and set again by both the error and data
        /// handlers.
        /// </summary>
        private bool _isCheckAvailableDrivesEnabled = true;
        public bool IsCheckAvailableDrivesEnabled
        {
            get
            {
                return _isCheckAvailableDrivesEnabled;
            }
            set
            {
                _isCheckAvailableDrivesEnabled = value;
                NotifyPropertyChanged("IsCheckAvailableDrivesEnabled");
            }
        }

        /// <summary>
        /// Turned on only after a drive list reply arrives; ApplyButton_Click sends a drive change
        /// only when it is true.
        /// </summary>
        private bool _isAvailableDrivesListEnabled = false;
        public bool IsAvailableDrivesListEnabled
        {
            get
            {
                return _isAvailableDrivesListEnabled;
            }
            set
            {
                _isAvailableDrivesListEnabled = value;
                NotifyPropertyChanged("IsAvailableDrivesListEnabled");
            }
        }

        /// <summary>
        /// Holds "C" until the FTP helper replies with its real list of one-letter drives.
        /// </summary>
        private List<string> _availableFTPServerDrives = new List<string> { "C" };
        public List<string> AvailableFTPServerDrives
        {
            get
            {
                return _availableFTPServerDrives;
            }
            set
            {
                _availableFTPServerDrives = value;
                NotifyPropertyChanged("AvailableFTPServerDrives");
            }
        }

        /// <summary>
        /// Drive last confirmed by the helper; compared with SelectedFTPServerDrive after a change
        /// reply to decide whether to show the reboot notice.
        /// </summary>
        private string _previousSelectedFTPServerDrive = "C";
        private string _selectedFTPServerDrive = "C";
        public string SelectedFTPServerDrive
        {
            get
            {
                return _selectedFTPServerDrive;
            }
            set
            {
                _selectedFTPServerDrive = value;
                NotifyPropertyChanged("SelectedFTPServerDrive");
            }
        }

        private string _ftpServerPath;
        public string FTPServerPath
        {
            get
            {
                return _ftpServerPath;
            }
            set
            {
                _ftpServerPath = value;
                NotifyPropertyChanged("FTPServerPath");
            }
        }

        private bool _isIPListPopupOpened;
        public bool IsIPListPopupOpened
        {
            get
            {
                return _isIPListPopupOpened;
            }
            set
            {
                _isIPListPopupOpened = value;
                NotifyPropertyChanged("IsIPListPopupOpened");
            }
        }

        /// <summary>
        /// Candidate local IPv4 addresses for the FTP server field; IPListBox_SelectionChanged
        /// indexes into the backing field directly.
        /// </summary>
        private List<NetworkAdapterInfo> _ipListLBItems = new List<NetworkAdapterInfo>();
        public List<NetworkAdapterInfo> IPListLBItems
        {
            get
            {
                return _ipListLBItems;
            }
            set
            {
                _ipListLBItems = value;
                NotifyPropertyChanged("IPListLBItems");
            }
        }

        private bool _isIWBBoardPresent;
        public bool IsIWBBoardPresent
        {
            get
            {
                return _isIWBBoardPresent;
            }
            set
            {
                _isIWBBoardPresent = value;
                NotifyPropertyChanged("IsIWBBoardPresent");
                // Reassigning the current value reruns the AutoDisplayConfigration setter, which
                // recomputes panel visibility with the new board state.
                AutoDisplayConfigration = _autoDisplayConfigration;    // the student panel's visibility follows the board
            }
        }

        private List<WiFiAPListItem> _wifiAPCBItems;
        public List<WiFiAPListItem> WiFiAPCBItems
        {
            get
            {
                return _wifiAPCBItems;
            }
            set
            {
                _wifiAPCBItems = value;
                NotifyPropertyChanged("WiFiAPCBItems");
            }
        }
        
        /// <summary>
        /// -1 means no access point selected; WiFiAPConnectButton_Click sends nothing in that
        /// state.
        /// </summary>
        private int _selectedAPIndex = -1;
        public int SelectedAPIndex
        {
            get
            {
                return _selectedAPIndex;
            }
            set
            {
                _selectedAPIndex = value;
                NotifyPropertyChanged("SelectedAPIndex");
            }
        }

        private string _wifiPassword;
        public string WiFiPassword
        {
            get
            {
                return _wifiPassword;
            }
            set
            {
                _wifiPassword = value;
                // The PasswordBox is kept in step by hand, since its Password property is not a
                // dependency property and cannot be bound.
                wifiPasswordBox.Password = _wifiPassword;
                NotifyPropertyChanged("WiFiPassword");
            }
        }

        private bool _isWiFiPasswordVisible;
        public bool IsWiFiPasswordVisible
        {
            get
            {
                return _isWiFiPasswordVisible;
            }
            set
            {
                _isWiFiPasswordVisible = value;
                NotifyPropertyChanged("IsWiFiPasswordVisible");
            }
        }

        private ushort _connectionPort;
        public ushort ConnectionPort
        {
            get
            {
                return _connectionPort;
            }
            set
            {
                _connectionPort = value;
                NotifyPropertyChanged("ConnectionPort");
            }
        }

        private bool _autoDisplayConfigration;
        public bool AutoDisplayConfigration
        {
            get
            {
                return _autoDisplayConfigration;
            }
            set
            {
                _autoDisplayConfigration = value;
                NotifyPropertyChanged("AutoDisplayConfigration");

                // In auto mode only the default template panel is shown; otherwise lecturer,
                // writing and student panels are all shown.
                if (_autoDisplayConfigration)
                {
                    defaultDisplayPanel.Visibility = Visibility.Visible;
                    lecturerDisplayPanel.Visibility = Visibility.Collapsed;
                    writingDisplayPanel.Visibility = Visibility.Collapsed;
                    // Hidden rather than Collapsed keeps the student panel's layout space when no
                    // board is present.
                    studentDisplayPanel.Visibility = _isIWBBoardPresent ? Visibility.Visible : Visibility.Hidden;
                }
                else {
                    defaultDisplayPanel.Visibility = Visibility.Collapsed;
                    lecturerDisplayPanel.Visibility = Visibility.Visible;
                    writingDisplayPanel.Visibility = Visibility.Visible;
                    studentDisplayPanel.Visibility = Visibility.Visible;
                }
            }
        }

        private bool _isCameraControllEnabled;
        public bool IsCameraControllEnabled
        {
            get
            {
                return _isCameraControllEnabled;
            }
            set
            {
                _isCameraControllEnabled = value;
                NotifyPropertyChanged("IsCameraControllEnabled");
            }
        }

        private bool _isOSDConfigurationEnabled;
        public bool IsOSDConfigurationEnabled
        {
            get
            {
                return _isOSDConfigurationEnabled;
            }
            set
            {
                _isOSDConfigurationEnabled = value;
                NotifyPropertyChanged("IsOSDConfigurationEnabled");
            }
        }

        #region INotifyPropertyChanged 구현부
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // Callers pass the property name as a string, so a misspelled name silently refreshes
            // nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        
        #region remoteControl 피드백 이벤트 핸들러
        private void remoteControl_ConnectionStatusChanged(JALRATRARemoteControl sender, ConnectionStatus connectionStatus)
        {
            // Device events can arrive off the UI thread; BeginInvoke queues the work onto the
            // dispatcher without blocking the caller.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if(connectionStatus == ConnectionStatus.Connected)
                {
                    // On each new connection the installed and permission flags are reset so the
                    // UI stays disabled until the device sends its configuration again.
                    IsRMSBoardInstalled = false;
                    IsIWBControllerInstalled = false;
                    IsStreamingRecordingAllowed = false;
                    buttonWiFiAPScan.Content = Languages.Texts.Scan;
                    buttonWiFiAPConnect.Content = Languages.Texts.Connect;
                    IsOSDConfigurationEnabled = false;
                
                    // The livecast singleton connects or disconnects along with the device
                    // connection.
                    WbRemote.Instance.Connect();
                }
                else if(connectionStatus == ConnectionStatus.Disconnected)
                {
                    WbRemote.Instance.Disconnect();
                }
            }));
        }
        
        /// <summary>
        /// Tri-state copy of the permission flag: null means not yet known from the device or from
        /// Apply.
        /// </summary>
        bool? isStreamingRecordingAllowedActual = null;
        private void remoteControl_StreamingConfigurationGot(JALRATRARemoteControl sender, StreamingConfiguration streamingConfig)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Receiving a streaming configuration is what marks the streaming board as
                // installed.
                IsRMSBoardInstalled = true;
                IsStreamingRecordingAllowed = streamingConfig.isStreamingRecordingAllowed;
                isStreamingRecordingAllowedActual = IsStreamingRecordingAllowed;
                // The device value is divided by 60 for display and multiplied by 60 on apply: 180
                // shows as 3 and returns as 180, while 150 shows as 2 (integer division) and would
                // return as 120.
                MaxStreamingDuration = streamingConfig.maxDuration / 60;
                StreamingQuality = (int)streamingConfig.videoQuality;
            }));
        }

        private void remoteControl_StreamingStatusGot(JALRATRARemoteControl sender, StreamingStatus streamingStatus)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        private void remoteControl_RecordingConfigurationGot(JALRATRARemoteControl sender, RecordingConfiguration recordingConfig)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                RecordingQuality = (int)recordingConfig.videoQuality;
                // Same divide-by-60 conversion as the streaming duration, with the same
                // truncation.
                MaxRecordingDuration = recordingConfig.maxDuration / 60;
            }));
        }

        private void remoteControl_FileTransferConfigurationGot(JALRATRARemoteControl sender, FileTransferConfiguration fileTransferConfig)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Copies the four address bytes into dotted text for the editable field.
                FTPServerIPAddressText = ConvertToIPAddressText(fileTransferConfig.ipAddress);
                FTPServerPath = fileTransferConfig.path;
            }));
        }

        private void remoteControl_IWBInformationGot(JALRATRARemoteControl sender, IWBInformation iwbInfo)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The setter also recomputes the student panel's visibility.
                IsIWBBoardPresent = iwbInfo.isIWBBoardPresent;
            }));
        }

        private void tpcRequest_ErrorOccured(TcpRequest sender, TcpRequest.Error error)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each TcpRequest failure kind shows its own message; other error values show
                // nothing, but the button is still re-enabled below.
                switch(error)
                {
                    case TcpRequest.Error.CanNotConnect:
                        MainWindow.ShowMessageBox(Languages.Texts.Error, "FTP서버 설정 프로그램에 연결할 수 없습니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                        break;
                    case TcpRequest.Error.NoResponse:
                        MainWindow.ShowMessageBox(Languages.Texts.Error, "FTP서버 설정 프로그램의 응답이 없습니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                        break;
                    case TcpRequest.Error.CanNotSend:
                        MainWindow.ShowMessageBox(Languages.Texts.Error, "FTP서버 설정 프로그램에 요청을 전송할 수 없습니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                        break;
                    case TcpRequest.Error.NoReply:
                        MainWindow.ShowMessageBox(Languages.Texts.Error, "요청에 대한 FTP서버 설정 프로그램의 응답이 없습니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                        break;
                }

                IsCheckAvailableDrivesEnabled = true;
            }));
        }

        Timer timer;
        private void tpcRequest_DataReceived(TcpRequest sender, byte[] data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Replies shorter than three bytes are ignored apart from re-enabling the check
                // button.
                if(data.Length >= 3)
                {
                    if(data[0] == 0x50)
                    {
                        // Drive list reply: byte 2 is a count and each following byte is one ASCII
                        // drive letter; e.g. {0x50,0x01,2,'C','D'} gives ["C","D"].
                        if(data[1] == 0x01)
                        {
                            List<string> availableDrivesList = new List<string>();
                            // Stops at the stated count or at the end of the buffer, whichever
                            // comes first, so a short reply yields a shorter list.
                            for(int i=0; i<data[2] && 3+i < data.Length; i++)
                            {
                                string availableDrive = Encoding.ASCII.GetString(data, 3+i, 1);
                                availableDrivesList.Add(availableDrive);
                            }
                            AvailableFTPServerDrives = availableDrivesList;
                            IsAvailableDrivesListEnabled = true;

                            // 요청 후 바로 데이타를 대입할 경우, 화면 멈춤 현상이 생기는 것으로 추측됨
                            // 때문에 강제로 0.2초 지연시킴
                            timer = new Timer(TimerCallback_RequestCurrentFTPServerDrive);
                            // Fires once after 200 ms; Timeout.Infinite turns off repeating.
                            timer.Change(200, Timeout.Infinite);
                        }
                        else if(data[1] == 0x02)
                        {
                            // Current drive reply: the letter sits at byte 3 and also becomes the
                            // confirmed baseline.
                            if(data.Length > 3)
                            {
                                SelectedFTPServerDrive = Encoding.ASCII.GetString(data, 3, 1);
                                _previousSelectedFTPServerDrive = SelectedFTPServerDrive;
                            }
                        }
                    }
                    else if(data[0] == 0x60)
                    {
                        // Drive change reply: 0x01 in byte 1 counts as success, and any other
                        // value shows the failure message.
                        if(data[1] == 0x01)
                        {
                            // The reboot notice is shown only when the applied drive differs from
                            // the last confirmed one, and the baseline then moves to the new
                            // drive.
                            if(SelectedFTPServerDrive != _previousSelectedFTPServerDrive)
                            {
                                MainWindow.ShowMessageBox(Languages.Texts.Information, "FTP서버의 녹화파일 저장 드라이브가 변경되었습니다.\n" +
                                                                                     "FTP서버를 리부팅하시기 바랍니다.\n", MessageBoxImage.None, MessageBoxButton.OK);
                                _previousSelectedFTPServerDrive = SelectedFTPServerDrive;
                            }
                        }
                        else
                        {
                            MainWindow.ShowMessageBox(Languages.Texts.Error, "FTP서버 드라이브를 변경하지 못했습니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                        }
                    }
                }

                // Runs after every reply, whatever it contained, so the check button never stays
                // disabled once data arrives.
                IsCheckAvailableDrivesEnabled = true;
            }));
        }

        private void TimerCallback_RequestCurrentFTPServerDrive(Object state)
        {
            try
            {
                ((Timer)state).Dispose();
                timer = null;

                byte[] data = { 0x10, 0x02 };
                // Asks the helper for its current drive; the answer comes back through
                // tpcRequest_DataReceived as a 0x50 0x02 reply.
                tcpRequest.Request(FTPServerIPAddressText, 7000, data);
            }
            catch(Exception)
            {
            }
        }

        private string ConvertToIPAddressText(byte[] ip)
        {
            string text = string.Format("{0}.{1}.{2}.{3}", ip[0], ip[1], ip[2], ip[3]);
            return text;
        }

        private void remoteControl_IWBConfigurationGot(JALRATRARemoteControl sender, IWBConfiguration iwbConfig)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Receiving a board configuration is what marks the board controller as installed.
                IsIWBControllerInstalled = true;
                ConnectionPort = iwbConfig.connectionPort;
                // Assigned before the SelectedIDs so panel visibility is settled when the template
                // selections are restored.
                AutoDisplayConfigration = iwbConfig.autoDisplayConfig;
                defaultDisplayPanel.SelectedID = iwbConfig.defaultDisplayTemplateID;
                lecturerDisplayPanel.SelectedID = iwbConfig.lecturerDisplayTemplateID;
                writingDisplayPanel.SelectedID = iwbConfig.writingDisplayTemplateID;
                studentDisplayPanel.SelectedID = iwbConfig.studentDisplayTemplateID;
            }));
        }

        private void remoteControl_IWBWiFiInformationGot(JALRATRARemoteControl sender, IWBWiFiInformation iwbWiFiInfo)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A list is built only when the count, the list and its contents all show at least
                // one access point; otherwise a single status row is shown.
                if (iwbWiFiInfo.numofAP > 0 && iwbWiFiInfo.listAP != null && iwbWiFiInfo.listAP.Count() > 0)
                {
                    List<WiFiAPListItem> listWiFiAP = new List<WiFiAPListItem>();
                    foreach(var wifiAPInfo in iwbWiFiInfo.listAP)
                    {
                        WiFiAPListItem wifiAP = new WiFiAPListItem();
                        wifiAP.Name = wifiAPInfo.ssid;
                        wifiAP.IconsVisibility = Visibility.Visible;
                        // Strength values outside these four cases leave StrengthIcon unset.
                        switch (wifiAPInfo.strength)
                        {
                            case SignalStrength.Weak:
                                wifiAP.StrengthIcon = (Geometry)FindResource("WiFiStrengthWeakIcon");
                                break;
                            case SignalStrength.Fair:
                                wifiAP.StrengthIcon = (Geometry)FindResource("WiFiStrengthFairIcon");
                                break;
                            case SignalStrength.Good:
                                wifiAP.StrengthIcon = (Geometry)FindResource("WiFiStrengthGoodIcon");
                                break;
                            case SignalStrength.Excellent:
                                wifiAP.StrengthIcon = (Geometry)FindResource("WiFiStrengthExcellentIcon");
                                break;
                        }

                        if (wifiAPInfo.secured)
                        {
                            wifiAP.SecuredIcon = (Geometry)FindResource("WiFiSecuredIcon");
                        }

                        if(wifiAPInfo.connected)
                        {
                            wifiAP.ConnectedIcon = (Geometry)FindResource("ConnectedIcon");
                        }

                        listWiFiAP.Add(wifiAP);
                    }
                    WiFiAPCBItems = listWiFiAP;

                    // Only the upper bound is checked; an index past the end falls back to -1,
                    // meaning nothing selected.
                    if(iwbWiFiInfo.indexSelectedAP < listWiFiAP.Count())
                    {
                        SelectedAPIndex = iwbWiFiInfo.indexSelectedAP;
                    }
                    else
                    {
                        SelectedAPIndex = -1;
                    }
                }
                else
                {
                    // The status row is a placeholder whose Name carries the status message; a
                    // status outside the listed cases leaves the Name unset.
                    List<WiFiAPListItem> listWiFiAP = new List<WiFiAPListItem>();
                    WiFiAPListItem wifiAP = new WiFiAPListItem();

                    switch (iwbWiFiInfo.status)
                    {
                        case WiFiStatus.ModuleNotExists:
                            wifiAP.Name = "WiFi모듈이 없습니다.";
                            break;
                        case WiFiStatus.Inactivated:
                            wifiAP.Name = "WiFi기능이 비활성화되어 있습니다.";
                            break;
                        case WiFiStatus.APNotSelected:
                            wifiAP.Name = "선택된 AP가 없습니다.";
                            break;
                        case WiFiStatus.Scanning:
                            wifiAP.Name = "스캔 중입니다...";
                            break;
                        case WiFiStatus.ScanFailed:
                            wifiAP.Name = "스캔 실패!";
                            break;
                    }

                    // Hiding the icons keeps the placeholder row from looking like a real access
                    // point.
                    wifiAP.IconsVisibility = Visibility.Hidden;
                    listWiFiAP.Add(wifiAP);
                    WiFiAPCBItems = listWiFiAP;
                    SelectedAPIndex = 0;
                }

                // Either way the scan and connect buttons return from their in-progress captions.
                buttonWiFiAPScan.Content = Languages.Texts.Scan;
                buttonWiFiAPConnect.Content = Languages.Texts.Connect;
            }));
        }

        private void remoteControl_PowerStateChanged(JALRATRARemoteControl sender, bool powerOn)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Power off drops both installed flags, so IsIWBServiceReady turns false; power on
                // changes nothing here until configuration events arrive again.
                if(!powerOn)
                {
                    IsRMSBoardInstalled = false;
                    IsIWBControllerInstalled = false;
                }
            }));
        }

        private void remoteControl_StreamingOSDConfigurationGot(JALRATRARemoteControl sender, StreamingOSDConfiguration streamingOSDConfig)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // OSD settings become available only once the device has sent its OSD
                // configuration.
                IsOSDConfigurationEnabled = true;
                this.streamingOSDConfig = streamingOSDConfig;
            }));
        }
        #endregion

        #region 기타 이벤트 핸들러
        private void RecordingDetailSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Each settings window opens modally, owned by the main window, with the same remote
            // control.
            RecordingDetailSettingsWindow window = new RecordingDetailSettingsWindow();
            window.Owner = Application.Current.MainWindow;
            window.SetRemoteControl(remoteControl);
            window.ShowDialog();
            window.Dispose();
        }

        private void AuthenticateYouTubeAccountButton_Click(object sender, RoutedEventArgs e)
        {
            var window = new LivecastServiceSetupWindow();
            window.ShowDialog();
            window.Dispose();
        }

        private void SearchStreamKeyButton_Click(object sender, RoutedEventArgs e)
        {
            StreamKeySetupGuideWindow streamKeySetupGuideWindow = new StreamKeySetupGuideWindow();
            streamKeySetupGuideWindow.ShowDialog();
        }

        private void UseThisPCIPAddressButton_Click(object sender, RoutedEventArgs e)
        {
            // Lists the IPv4 addresses of Wi-Fi and Ethernet adapters on this PC as candidates for
            // the FTP server address.
            List<NetworkAdapterInfo> ipListLBItems = new List<NetworkAdapterInfo>();

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation unicastIPAddressInfo in adapter.GetIPProperties().UnicastAddresses)
                    {
                        // Adapters whose description contains "Virtual" (case-sensitive) are
                        // skipped; an adapter with several IPv4 addresses adds one entry for each.
                        if (unicastIPAddressInfo.Address.AddressFamily == AddressFamily.InterNetwork && !adapter.Description.Contains("Virtual"))
                        {
                            NetworkAdapterInfo netAdapterInfo = new NetworkAdapterInfo();
                            netAdapterInfo.Name = adapter.Description;
                            netAdapterInfo.IPAddress = unicastIPAddressInfo.Address.ToString();
                            ipListLBItems.Add(netAdapterInfo);
                        }
                    }
                }
            }

            // With exactly one candidate it is filled in directly; with none or several the popup
            // opens with the list, which is empty when none was found.
            if(ipListLBItems.Count == 1)
            {
                FTPServerIPAddressText = ipListLBItems[0].IPAddress;
            }
            else
            {
                IPListLBItems = ipListLBItems;
                IsIPListPopupOpened = true;
            }
        }

        private void IPListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox ipListBox = sender as ListBox;
            // The bounds check also covers SelectedIndex -1, which a ListBox reports when its
            // selection is cleared.
            if(ipListBox.SelectedIndex >= 0 && ipListBox.SelectedIndex < _ipListLBItems.Count)
            {
                NetworkAdapterInfo adapterInfo = _ipListLBItems[ipListBox.SelectedIndex];
                FTPServerIPAddressText = adapterInfo.IPAddress;
                IsIPListPopupOpened = false;
            }
        }

        private void CheckAvailableDrivesButton_Click(object sender, RoutedEventArgs e)
        {
            // Lazily creates the TCP client the first time and subscribes both handlers once.
            if (tcpRequest == null)
            {
                tcpRequest = new TcpRequest();
                tcpRequest.ErrorOccured += tpcRequest_ErrorOccured;
                tcpRequest.DataReceived += tpcRequest_DataReceived;
            }

            // Drive list request; the reply is handled in tpcRequest_DataReceived, which then
            // requests the current drive after a 200 ms delay.
            byte[] data = { 0x10, 0x01 };
            tcpRequest.Request(FTPServerIPAddressText, 7000, data);
            // Disabled until a reply or an error re-enables it, so a second request cannot be sent
            // while one is pending.
            IsCheckAvailableDrivesEnabled = false;
        }

        private void SetClockWithPCButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends the PC's local time, as DateTime.Now returns it.
            remoteControl.SetClock(DateTime.Now);
        }
        
        private void FileManagementButton_Click(object sender, RoutedEventArgs e)
        {
            FileManagementWindow window = new FileManagementWindow();
            window.Owner = Application.Current.MainWindow;
            window.SetRemoteControl(remoteControl);
            window.ShowDialog();
        }
        
        private void WiFiAPScanButton_Click(object sender, RoutedEventArgs e)
        {
            buttonWiFiAPScan.Content = Languages.Texts.Scanning;
            // The caption returns to Scan when the next Wi-Fi information event arrives or the
            // device reconnects.
            remoteControl.ScanWiFiAP();
        }
        
        private void WiFiAPConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is sent when no access point is selected; the password comes from the value
            // last copied out of the PasswordBox.
            if(SelectedAPIndex != -1)
            {
                buttonWiFiAPConnect.Content = Languages.Texts.Connecting;
                remoteControl.ConnectWiFiAP(SelectedAPIndex, WiFiPassword);
            }
        }

        private void CameraSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            CameraSettingsWindow window = new CameraSettingsWindow();
            window.Owner = Application.Current.MainWindow;
            window.SetRemoteControl(remoteControl);
            window.ShowDialog();
        }
        
        private void PIPSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            PIPSettingsWindow window = new PIPSettingsWindow();
            window.Owner = Application.Current.MainWindow;
            window.SetRemoteControl(remoteControl);
            window.ShowDialog();
            window.Dispose();
        }
        
        private void OSDSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            OSDSettingsWindow window = new OSDSettingsWindow();
            window.Owner = Application.Current.MainWindow;
            window.SetRemoteControl(remoteControl);
            // The OSD window gets the last configuration the device reported, which is null if
            // none has arrived.
            window.SetStreamingOSDConfig(streamingOSDConfig);
            window.ShowDialog();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            IWBConfiguration iwbConfig = new IWBConfiguration();
            iwbConfig.connectionPort = ConnectionPort;
            iwbConfig.autoDisplayConfig = AutoDisplayConfigration;
            iwbConfig.defaultDisplayTemplateID = defaultDisplayPanel.SelectedID;
            iwbConfig.lecturerDisplayTemplateID = lecturerDisplayPanel.SelectedID;
            iwbConfig.writingDisplayTemplateID = writingDisplayPanel.SelectedID;
            iwbConfig.studentDisplayTemplateID = studentDisplayPanel.SelectedID;

            // Each Set call runs only if the previous one returned true; after a failure the rest
            // are skipped and this chain shows no message.
            if(remoteControl.SetIWBConfiguration(iwbConfig))
            {
                StreamingConfiguration streamingConfig = new StreamingConfiguration();
                streamingConfig.videoQuality = (VideoQuality)_streamingQuality;
                // The single quality number is cast to both enums, so the video and audio quality
                // enums have to share their numeric values.
                streamingConfig.audioQuality = (AudioQuality)_streamingQuality;
                streamingConfig.isStreamingRecordingAllowed = _isStreamingRecordingAllowed;
                // Converted back from the displayed unit; e.g. 3 becomes 180.
                streamingConfig.maxDuration = _maxStreamingDuration * 60;
                // The countdown is not edited here; the device's current value is read and sent
                // back unchanged.
                streamingConfig.countDownSeconds = remoteControl.GetStreamingRecordingCountDownSeconds();
                if (remoteControl.SetStreamingConfiguration(streamingConfig))
                {
                    RecordingConfiguration recordingConfig = new RecordingConfiguration();
                    recordingConfig.videoQuality = (VideoQuality)_recordingQuality;
                    recordingConfig.audioQuality = (AudioQuality)_recordingQuality;
                    recordingConfig.maxDuration = _maxRecordingDuration * 60;
                    if (remoteControl.SetRecordingConfiguration(recordingConfig))
                    {
                        FileTransferConfiguration fileTransferConfig = new FileTransferConfiguration();
                        fileTransferConfig.ipAddress = Utilities.ParseIPAddress(_ftpServerIPAddressText);
                        // Port 21 is fixed, the standard FTP control port; only the address and
                        // path come from the panel.
                        fileTransferConfig.port = 21;
                        fileTransferConfig.path = _ftpServerPath;
                        if (remoteControl.SetFileTransferConfiguration(fileTransferConfig))
                        {
                            // The device settings are already applied at this point, so a YouTube
                            // failure produces the partial-success warning instead of the full
                            // success message.
                            if (ApplyYouTubeSettings())
                            {
                                MainWindow.ShowMessageBox(Languages.Texts.Information, Languages.Texts.SettingsApplied, MessageBoxImage.None, MessageBoxButton.OK);
                            }
                            else
                            {
                                MainWindow.ShowMessageBox(Languages.Texts.Information, "YouTube 설정을 제외한 설정이 적용되었습니다.", MessageBoxImage.Warning, MessageBoxButton.OK);
                            }
                        }
                    }
                }
            }

            // Runs whether or not the device calls succeeded, so the local setting follows the
            // checkbox even after a failed apply.
            isStreamingRecordingAllowedActual = _isStreamingRecordingAllowed;
            zendaNoSettings.IsEnabled = _isStreamingRecordingAllowed;
            zendaNoSettings.SaveSettings();

            // A drive change is requested only after the helper has sent its drive list.
            if (IsAvailableDrivesListEnabled)
            {
                if (tcpRequest == null)
                {
                    tcpRequest = new TcpRequest();
                    tcpRequest.ErrorOccured += tpcRequest_ErrorOccured;
                    tcpRequest.DataReceived += tpcRequest_DataReceived;
                }

                byte[] data = { 0x20, 0x01, 0x01, 0x00 };
                // The last byte is replaced with the first character of the selected drive as
                // ASCII, e.g. "D" becomes 0x44; the reply comes back as a 0x60 message.
                data[3] = (byte)SelectedFTPServerDrive[0];
                tcpRequest.Request(FTPServerIPAddressText, 7000, data);
            }
        }

        private bool ApplyYouTubeSettings()
        {
            // Normalizes the key by trimming it and lowercasing it before it is validated and
            // stored.
            if (WbRemote.Instance.StreamKey != null)
                WbRemote.Instance.StreamKey = WbRemote.Instance.StreamKey.Trim().ToLowerInvariant();
            // A null or empty key skips validation; a non-empty key that fails the check switches
            // the mode to Manual and stops before anything is applied.
            if (!string.IsNullOrEmpty(WbRemote.Instance.StreamKey) && !WbRemote.CheckIfYouTubeStreamKeyValid(WbRemote.Instance.StreamKey))
            {
                WbRemote.Instance.ConfigMode = LivecastConfigMode.Manual;
                MainWindow.ShowMessageBox(Languages.Texts.Error, Languages.Texts.InvalidStreamKey, MessageBoxImage.Error, MessageBoxButton.OK);
                return false;
            }

            try
            {
                // Any exception while applying is reported as a generic failure and makes the
                // method return false.
                WbRemote.Instance.ApplyCurrentLivecastPlatformSettings();
            }
            catch (Exception)
            {
                MainWindow.ShowMessageBox(Languages.Texts.Error, Languages.Texts.Failed, MessageBoxImage.Error, MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        private void StartStreamingButton_Click(object sender, RoutedEventArgs e)
        {
            // Start names Streaming explicitly, while Stop passes NotApplicable.
            remoteControl.SendStreamingControlMessage(StartStop.Start, StreamingRecording.Streaming);
        }

        private void StopStreamingButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.SendStreamingControlMessage(StartStop.Stop, StreamingRecording.NotApplicable);
        }
        #endregion

        #region common utilities
        private void PreviewNumberOnlyTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Rejects the whole input chunk if it contains any non-digit, so pasted "12a" is
            // refused entirely while "12" passes.
            e.Handled = regex.IsMatch(e.Text);
        }

        private int ConvertStringToInt(string str)
        {
            try
            {
                // Convert.ToInt32 returns 0 for a null string; malformed or overflowing text such
                // as "99999999999" also gives 0 through the catch.
                int result = Convert.ToInt32(str);
                return result;
            }
            catch
            {
                return 0;
            }
        }
        #endregion

        private void wifiPasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Copies the typed password out on focus loss because PasswordBox.Password cannot be
            // bound; the setter writes the same value back into the box.
            WiFiPassword = ((PasswordBox)sender).Password;
        }
    }
}
