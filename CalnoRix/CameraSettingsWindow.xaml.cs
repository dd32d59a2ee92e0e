/*
 * Lets the user set the camera link (protocol, baud rate, port) and hosts two CameraControl panels
 * for PTZ and presets. The constructor loads the stored camera settings and gives each panel its
 * camera entry. SetRemoteControl passes the remote control to both panels, subscribes to
 * configuration replies and sends a query, and the reply fills the three selections on the UI
 * thread. Apply sends the current selections, and closing unsubscribes, copies both panels' camera
 * data back and saves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using CalnoRix.Languages;
using ZendaNo.IWBAdmin;

namespace CalnoRix
{
    /// <summary>
    /// 카메라 통신 설정과 두 대의 카메라 PTZ / 프리셋 제어
    /// </summary>
    public partial class CameraSettingsWindow : Window, INotifyPropertyChanged
    {
        private JALRATRARemoteControl remoteControl;
        private CameraSettings cameraSettings;

        /// <summary>
        /// Protocol and port are exchanged with the device as positions in their lists. The baud
        /// rate is exchanged as the number itself, for example 9600 rather than index 2.
        /// </summary>
        private static readonly List<string> protocolItems = new List<string> { "VISCA", "PELCO-D", "PELCO-P" };
        private static readonly List<int> baudrateItems = new List<int> { 2400, 4800, 9600, 19200, 38400 };
        private static readonly List<string> portItems = new List<string> { "1", "2" };

        public CameraSettingsWindow()
        {
            InitializeComponent();
            DataContext = this;

            // Window_Closed copies each panel's CameraInfo back into this same instance before
            // saving it.
            cameraSettings = CameraSettings.LoadSettings();
            cameraControl1.CameraInfo = cameraSettings.Camera1;
            cameraControl2.CameraInfo = cameraSettings.Camera2;
            // Both panels show their prompts through this window's messageBox.
            cameraControl1.MessageBoxDisplay += cameraControl_MessageBoxDisplay;
            cameraControl2.MessageBoxDisplay += cameraControl_MessageBoxDisplay;
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
            cameraControl1.SetRemoteControl(remoteControl);
            cameraControl2.SetRemoteControl(remoteControl);

            remoteControl.CameraConfigurationGot += remoteControl_CameraConfigurationGot;
            // The query is sent only after the handler is attached, so the reply cannot arrive
            // unhandled.
            remoteControl.SendCameraConfigurationQuery();
        }

        #region Properties
        public List<string> ProtocolItems
        {
            get { return protocolItems; }
        }

        public List<int> BaudrateItems
        {
            get { return baudrateItems; }
        }

        public List<string> PortItems
        {
            get { return portItems; }
        }

        private int _selectedProtocolIndex;
        public int SelectedProtocolIndex
        {
            get { return _selectedProtocolIndex; }
            set
            {
                _selectedProtocolIndex = value;
                NotifyPropertyChanged("SelectedProtocolIndex");
            }
        }

        /// <summary>
        /// 9600 is shown until the device's reply replaces it.
        /// </summary>
        private int _selectedBaudrate = 9600;
        public int SelectedBaudrate
        {
            get { return _selectedBaudrate; }
            set
            {
                _selectedBaudrate = value;
                NotifyPropertyChanged("SelectedBaudrate");
            }
        }

        private int _selectedPortIndex;
        public int SelectedPortIndex
        {
            get { return _selectedPortIndex; }
            set
            {
                _selectedPortIndex = value;
                NotifyPropertyChanged("SelectedPortIndex");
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

        private void remoteControl_CameraConfigurationGot(JALRATRARemoteControl sender, CameraConfiguration cameraConfig)
        {
            // The reply can arrive off the UI thread. The properties are set on the dispatcher so
            // their notifications reach the bindings there.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SelectedProtocolIndex = cameraConfig.indexProtocol;
                SelectedBaudrate = cameraConfig.baudrate;
                SelectedPortIndex = cameraConfig.indexPort;
            }));
        }

        private MessageBoxResult cameraControl_MessageBoxDisplay(CameraControl sender, string title, string message, MessageBoxImage icon, MessageBoxButton button)
        {
            return MessageBoxDisplay(title, message, icon, button);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // The three current selections go out as one configuration, followed by a confirmation
            // box. Protocol and port are sent as list positions, and the baud rate as its value.
            CameraConfiguration cameraConfig = new CameraConfiguration();
            cameraConfig.indexProtocol = SelectedProtocolIndex;
            cameraConfig.baudrate = SelectedBaudrate;
            cameraConfig.indexPort = SelectedPortIndex;
            remoteControl.SetCameraConfiguration(cameraConfig);

            MessageBoxDisplay(Texts.Information, Texts.SettingsApplied);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // remoteControl is null if SetRemoteControl was never called. Removing the handler
            // stops a late reply from touching the closed window.
            if (remoteControl != null)
            {
                remoteControl.CameraConfigurationGot -= remoteControl_CameraConfigurationGot;
            }

            // 카메라 속도와 프리셋은 ZendaNo 카메라 설정에 보관
            cameraSettings.Camera1.CopyFrom(cameraControl1.CameraInfo);
            cameraSettings.Camera2.CopyFrom(cameraControl2.CameraInfo);
            // Saving happens on every close, whether or not Apply was pressed. Apply only sends
            // the link settings to the device.
            cameraSettings.SaveSettings();
        }

        /// <summary>
        /// The defaults give a plain OK box with no icon, as ApplyButton_Click uses.
        /// </summary>
        private MessageBoxResult MessageBoxDisplay(string title, string message, MessageBoxImage icon = MessageBoxImage.None, MessageBoxButton button = MessageBoxButton.OK)
        {
            return messageBox.Show(title, message, icon, button);
        }
    }
}
