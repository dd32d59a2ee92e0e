/*
 * A settings panel for one remote controller's general configuration, whose properties back
 * two-way XAML bindings through PropertyChanged. SetRemoteControl must be called first: it
 * subscribes to the controller's configuration event and lists the PC's Wi-Fi and Ethernet
 * adapters for choosing a wake-on-LAN MAC address. SetForControllerModel then shows or hides
 * controls for the connected model, and it should run before a configuration arrives, because the
 * event handler copies the aux-terminal flag only when the model allows it. Incoming configuration
 * fills the properties on the UI thread, and the Apply button packs the backing fields back into a
 * GeneralConfiguration and sends it.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace CalnoRix
{
    /// <summary>
    /// Interaction logic for GeneralConfigurationPanel.xaml
    /// </summary>
    public partial class GeneralConfigurationPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until SetRemoteControl; SetForControllerModel and the power and apply buttons
        /// dereference it and throw without it.
        /// </summary>
        JALRATRARemoteControl remoteControl;

        /// <summary>
        /// Four fixed entries, with the localized follow-input text at index 0.
        /// </summary>
        List<string> _hdmiOutputCBItems = new List<string>(
            new string[] { CalnoRix.Languages.Texts.FollowedInputSelection, "PC", "LAPTOP", "HDMI 3" }
        );

        /// <summary>
        /// These selection values are held as int for binding, but ApplyButton_Click casts each to
        /// byte, so only 0 to 255 survive unchanged.
        /// </summary>
        int _inputSourceWhenStart;

        bool _isPowerControlEnabled;

        string _usbSelectionGroupHeader;
        int _usbSelectionForHDMI3VGA;

        int _hdmiEDIDSelection;

        bool _isPCPowerOnEnabledWhenStart;
        bool _isProjectorPowerOnEnabledWhenStart;
        bool _isAmpPowerOnEnabledWhenStart;

        bool _isPCPowerOffEnabledWhenExit;
        bool _isProjectorPowerOffEnabledWhenExit;
        bool _isAmpPowerOffEnabledWhenExit;
        bool _keepSubBoardPower;

        bool _isPCPowerControlableByAuxTerminal;
        bool _isAuxTerminalUsedForPCPowerControl;

        /// <summary>
        /// Six two-digit hex strings, one per MAC byte. Both the event handler and the adapter list
        /// change the elements in place, so they raise the change notice themselves, and
        /// ApplyButton_Click reads elements 0 to 5, so any array assigned here needs at least six.
        /// </summary>
        string[] _macAddressForWOL = new string[6];

        ushort _portForWOL;

        /// <summary>
        /// Filled by SetRemoteControl; its order matches the list box, whose selected index indexes
        /// into it.
        /// </summary>
        List<NetworkAdapterInfo> _networkAdapters = new List<NetworkAdapterInfo>();

        HDMIOutputSource _sourceForHDMI1;
        HDMIOutputSource _sourceForHDMI2;
        HDMIOutputSource _sourceForHDMI3;

        bool _isAutoScreenOffEnabled;
        ushort _screenOffWaitingTime;
        bool _isAutoExitEnabled;
        List<string> _exitWaitingTimeCBItems;
        /// <summary>
        /// Index into ExitWaitingTimeCBItems; the device value is (index + 1) * 600, so index 0 is
        /// 600 and index 11 is 7200.
        /// </summary>
        int _selectedExitWaitingTimeIndex;

        bool _isPasswordEnabled;

        bool _isStartPageEnabled;

        bool _isProjector2Enable;

        public GeneralConfigurationPanel()
        {
            InitializeComponent();

            this.DataContext = this;

            // Default header matches the ZALBEFEN_1000 layout until SetForControllerModel picks
            // the model's header.
            USBSelectionGroupHeader = CalnoRix.Languages.Texts.USBPortForHDMI3VGA;
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;

            this.remoteControl.GeneralConfigurationGot += remoteControl_GeneralConfigurationGot;

            // Adapters of any other type are skipped; the NetworkAdapterInfo made for them is
            // discarded.
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                NetworkAdapterInfo networkAdapterInfo = new NetworkAdapterInfo();

                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                    || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                    )
                {
                    networkAdapterInfo.Name = networkInterface.Description;
                    byte[] macAddressBytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
                    // BitConverter gives dash-separated uppercase hex pairs such as
                    // "00-1A-2B-3C-4D-5E", a form PhysicalAddress.Parse reads back in the
                    // selection handler.
                    networkAdapterInfo.MAC = BitConverter.ToString(networkInterface.GetPhysicalAddress().GetAddressBytes());
                    networkAdapterInfo.MAC = BitConverter.ToString(macAddressBytes);
                    // When an adapter has several IPv4 addresses the last one wins; with none,
                    // IPAddress stays null.
                    foreach (UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            networkAdapterInfo.IPAddress = ip.Address.ToString();
                    }

                    _networkAdapters.Add(networkAdapterInfo);
                }
            }
            // 이미 바인딩된 목록이므로 새 목록으로 알려야 화면에 나타남
            NetworkAdapters = new List<NetworkAdapterInfo>(_networkAdapters);
        }

        /// <summary>
        /// Only ZALBEFEN_1000 shows the VGA choices and hides the extended functions and amplifier
        /// check boxes. Every other model shows them, and its HDMI output group is hidden only for
        /// ZALBEFEN_2000 with matrix switching off. Power control is disabled whenever the port is
        /// of CDC type.
        /// </summary>
        public void SetForControllerModel()
        {
            if (remoteControl.ControllerModel == ControllerModel.ZALBEFEN_1000)
            {
                rbVGA1.Visibility = Visibility.Visible;
                rbVGA2.Visibility = Visibility.Visible;
                USBSelectionGroupHeader = CalnoRix.Languages.Texts.USBPortForHDMI3VGA;

                gridExtendedFunctions.Visibility = Visibility.Collapsed;
                checkBoxAmpPowerOn.Visibility = checkBoxAmpPowerOff.Visibility = Visibility.Collapsed;
            }
            else
            {
                rbVGA1.Visibility = Visibility.Collapsed;
                rbVGA2.Visibility = Visibility.Collapsed;
                USBSelectionGroupHeader = CalnoRix.Languages.Texts.USBPortForHDMI3;

                gridExtendedFunctions.Visibility = Visibility.Visible;
                checkBoxAmpPowerOn.Visibility = checkBoxAmpPowerOff.Visibility = Visibility.Visible;

                if (remoteControl.ControllerModel == ControllerModel.ZALBEFEN_2000 && !remoteControl.ControllerAdditionalInformation.isMatrixSwitchingEnabled)
                    groupBoxHDMIOutput.Visibility = Visibility.Collapsed;
                else
                    groupBoxHDMIOutput.Visibility = Visibility.Visible;
            }

            this.IsPowerControlEnabled = !remoteControl.IsPortTypeCDC;

            // The aux terminal can drive PC power only on ZALBEFEN_2000; on other models the flag
            // is forced false, so ApplyButton_Click sends false for it.
            this.IsPCPowerControlableByAuxTerminal = remoteControl.ControllerModel == ControllerModel.ZALBEFEN_2000;
            if (this.IsPCPowerControlableByAuxTerminal == false)
                this.IsAuxTerminalUsedForPCPowerControl = false;
        }

        public int InputSourceWhenStart
        {
            get { return _inputSourceWhenStart; }
            // Like the other setters here, this raises PropertyChanged even when the value is
            // unchanged.
            set
            {
                _inputSourceWhenStart = value;
                NotifyPropertyChanged("InputSourceWhenStart");
            }
        }

        public bool IsPowerControlEnabled
        {
            get { return _isPowerControlEnabled; }
            set
            {
                _isPowerControlEnabled = value;
                NotifyPropertyChanged("IsPowerControlEnabled");
            }
        }

        public string USBSelectionGroupHeader
        {
            get { return _usbSelectionGroupHeader; }
            set
            {
                _usbSelectionGroupHeader = value;
                NotifyPropertyChanged("USBSelectionGroupHeader");
            }
        }

        public int USBSelectionForHDMI3VGA
        {
            get { return _usbSelectionForHDMI3VGA; }
            set
            {
                _usbSelectionForHDMI3VGA = value;
                NotifyPropertyChanged("USBSelectionForHDMI3VGA");
            }
        }

        public int HDMIEDIDSelection
        {
            get { return _hdmiEDIDSelection; }
            set
            {
                _hdmiEDIDSelection = value;
                NotifyPropertyChanged("HDMIEDIDSelection");
            }
        }

        public bool IsPCPowerOnEnabledWhenStart
        {
            get { return _isPCPowerOnEnabledWhenStart; }
            set
            {
                _isPCPowerOnEnabledWhenStart = value;
                NotifyPropertyChanged("IsPCPowerOnEnabledWhenStart");
            }
        }

        public bool IsProjectorPowerOnEnabledWhenStart
        {
            get { return _isProjectorPowerOnEnabledWhenStart; }
            set
            {
                _isProjectorPowerOnEnabledWhenStart = value;
                NotifyPropertyChanged("IsProjectorPowerOnEnabledWhenStart");
            }
        }
        
        public bool IsAmpPowerOnEnabledWhenStart
        {
            get { return _isAmpPowerOnEnabledWhenStart; }
            set
            {
                _isAmpPowerOnEnabledWhenStart = value;
                NotifyPropertyChanged("IsAmpPowerOnEnabledWhenStart");
            }
        }

        public bool IsPCPowerOffEnabledWhenExit
        {
            get { return _isPCPowerOffEnabledWhenExit; }
            set
            {
                _isPCPowerOffEnabledWhenExit = value;
                NotifyPropertyChanged("IsPCPowerOffEnabledWhenExit");
            }
        }

        public bool IsProjectorPowerOffEnabledWhenExit
        {
            get { return _isProjectorPowerOffEnabledWhenExit; }
            set
            {
                _isProjectorPowerOffEnabledWhenExit = value;
                NotifyPropertyChanged("IsProjectorPowerOffEnabledWhenExit");
            }
        }

        public bool IsAmpPowerOffEnabledWhenExit
        {
            get { return _isAmpPowerOffEnabledWhenExit; }
            set
            {
                _isAmpPowerOffEnabledWhenExit = value;
                NotifyPropertyChanged("IsAmpPowerOffEnabledWhenExit");
            }
        }

        public bool KeepSubBoardPower
        {
            get { return _keepSubBoardPower; }
            set
            {
                _keepSubBoardPower = value;
                NotifyPropertyChanged("KeepSubBoardPower");
            }
        }

        public bool IsPCPowerControlableByAuxTerminal
        {
            get { return _isPCPowerControlableByAuxTerminal; }
            set
            {
                _isPCPowerControlableByAuxTerminal = value;
                NotifyPropertyChanged("IsPCPowerControlableByAuxTerminal");
            }
        }

        public bool IsAuxTerminalUsedForPCPowerControl
        {
            get { return _isAuxTerminalUsedForPCPowerControl; }
            set
            {
                _isAuxTerminalUsedForPCPowerControl = value;
                NotifyPropertyChanged("IsAuxTerminalUsedForPCPowerControl");
            }
        }

        public string[] MACAddressForWOL
        {
            get { return _macAddressForWOL; }
            set
            {
                _macAddressForWOL = value;
                NotifyPropertyChanged("MACAddressForWOL");
            }
        }

        public ushort PortForWOL
        {
            get { return _portForWOL; }
            set
            {
                _portForWOL = value;
                NotifyPropertyChanged("PortForWOL");
            }
        }

        public List<NetworkAdapterInfo> NetworkAdapters
        {
            get { return _networkAdapters; }
            set
            {
                _networkAdapters = value;
                NotifyPropertyChanged("NetworkAdapters");
            }
        }

        public List<string> HDMIOutputCBItems
        {
            get { return _hdmiOutputCBItems; }
        }

        public HDMIOutputSource SourceForHDMI1
        {
            get { return _sourceForHDMI1; }
            set
            {
                _sourceForHDMI1 = value;
                NotifyPropertyChanged("SourceForHDMI1");
            }
        }

        public HDMIOutputSource SourceForHDMI2
        {
            get { return _sourceForHDMI2; }
            set
            {
                _sourceForHDMI2 = value;
                NotifyPropertyChanged("SourceForHDMI2");
            }
        }

        public HDMIOutputSource SourceForHDMI3
        {
            get { return _sourceForHDMI3; }
            set
            {
                _sourceForHDMI3 = value;
                NotifyPropertyChanged("SourceForHDMI3");
            }
        }

        public bool IsAutoScreenOffEnabled
        {
            get { return _isAutoScreenOffEnabled; }
            set
            {
                _isAutoScreenOffEnabled = value;
                NotifyPropertyChanged("IsAutoScreenOffEnabled");
            }
        }

        public ushort ScreenOffWaitingTime
        {
            get { return _screenOffWaitingTime; }
            set
            {
                _screenOffWaitingTime = value;
                NotifyPropertyChanged("ScreenOffWaitingTime");
            }
        }

        public bool IsAutoExitEnabled
        {
            get { return _isAutoExitEnabled; }
            set
            {
                _isAutoExitEnabled = value;
                NotifyPropertyChanged("IsAutoExitEnabled");
            }
        }

        /// <summary>
        /// Built on first read: twelve entries "10", "20" up to "120", whose positions match
        /// SelectedExitWaitingTimeIndex.
        /// </summary>
        public List<string> ExitWaitingTimeCBItems
        {
            get {
                if (_exitWaitingTimeCBItems == null)
                {
                    _exitWaitingTimeCBItems = new List<string>();
                    for (int n = 10; n <= 120; n += 10)
                        _exitWaitingTimeCBItems.Add(n.ToString());
                }

                return _exitWaitingTimeCBItems;
            }
        }

        public int SelectedExitWaitingTimeIndex
        {
            get { return _selectedExitWaitingTimeIndex; }
            set
            {
                _selectedExitWaitingTimeIndex = value;
                NotifyPropertyChanged("SelectedExitWaitingTimeIndex");
            }
        }

        public bool IsPasswordEnabled
        {
            get { return _isPasswordEnabled; }
            set
            {
                _isPasswordEnabled = value;
                NotifyPropertyChanged("IsPasswordEnabled");
            }
        }

        public bool IsStartPageEnabled
        {
            get { return _isStartPageEnabled; }
            set
            {
                _isStartPageEnabled = value;
                NotifyPropertyChanged("IsStartPageEnabled");
            }
        }

        public bool IsProjector2Enable
        {
            get { return _isProjector2Enable; }
            set
            {
                _isProjector2Enable = value;
                NotifyPropertyChanged("IsProjector2Enable");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The updates are queued on the panel's dispatcher, so the bound properties change on the
        /// UI thread whichever thread raised the event.
        /// </summary>
        void remoteControl_GeneralConfigurationGot(JALRATRARemoteControl sender, GeneralConfiguration generalConfiguration)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.InputSourceWhenStart = generalConfiguration.inputSourceWhenStart;
                this.USBSelectionForHDMI3VGA = generalConfiguration.usbSelectionForHDMI3VGA;
                this.HDMIEDIDSelection = generalConfiguration.hdmiEDIDSelection;

                this.IsPCPowerOnEnabledWhenStart = generalConfiguration.isPCPowerOnEnabledWhenStart;
                this.IsProjectorPowerOnEnabledWhenStart = generalConfiguration.isProjectorPowerOnEnabledWhenStart;
                this.IsAmpPowerOnEnabledWhenStart = generalConfiguration.isAmpPowerOnEnabledWhenStart;

                this.IsPCPowerOffEnabledWhenExit = generalConfiguration.isPCPowerOffEnabledWhenExit;
                this.IsProjectorPowerOffEnabledWhenExit = generalConfiguration.isProjectorPowerOffEnabledWhenExit;
                this.IsAmpPowerOffEnabledWhenExit = generalConfiguration.isAmpPowerOffEnabledWhenExit;
                this.KeepSubBoardPower = generalConfiguration.keepSubBoardPower;

                // The incoming array must hold at least six bytes; each is shown as two hex
                // digits, so 10 becomes "0A".
                for (int n = 0; n < 6; ++n)
                    _macAddressForWOL[n] = generalConfiguration.macAddressForWOL[n].ToString("X2");
                // Changing the elements bypasses the property setter, so the notice is raised here
                // for the bindings to refresh.
                NotifyPropertyChanged("MACAddressForWOL");

                this.PortForWOL = generalConfiguration.portForWOL;

                this.IsPasswordEnabled = generalConfiguration.isPasswordEnabled;

                this.IsStartPageEnabled = generalConfiguration.isStartPageEnabled;

                this.IsAutoScreenOffEnabled = generalConfiguration.isAutoScreenOffEnabled;
                this.ScreenOffWaitingTime = generalConfiguration.screenOffWaitingTime;

                this.IsAutoExitEnabled = generalConfiguration.isAutoExitEnabled;
                // Inverse of the conversion in ApplyButton_Click: 7200 / 600 - 1 gives index 11.
                // Values between steps round down, so 1000 gives index 0, and 0 gives -1, which
                // selects no entry.
                this.SelectedExitWaitingTimeIndex = generalConfiguration.exitWaitingTime / (5 * 120) - 1;

                this.SourceForHDMI1 = generalConfiguration.sourceForHDMI1;
                this.SourceForHDMI2 = generalConfiguration.sourceForHDMI2;
                this.SourceForHDMI3 = generalConfiguration.sourceForHDMI3;

                // Kept false unless SetForControllerModel has already marked the model as capable,
                // so a configuration arriving before that call loses this flag.
                if (this.IsPCPowerControlableByAuxTerminal)
                    this.IsAuxTerminalUsedForPCPowerControl = generalConfiguration.isAuxTerminalUsedForPCPowerControl;

                this.IsProjector2Enable = generalConfiguration.isProjector2Enable;
            }));
        }

        void NetworkAdaptersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // The range check skips the -1 a list box reports when nothing is selected.
            if (listBox.SelectedIndex >= 0 && listBox.SelectedIndex < _networkAdapters.Count)
            {
                NetworkAdapterInfo networkAdapterInfo = _networkAdapters[listBox.SelectedIndex];

                // Parses the dash-separated text stored in SetRemoteControl back into bytes and
                // copies the first six into the MAC fields, replacing whatever was typed.
                byte[] macAddressBytes = PhysicalAddress.Parse(networkAdapterInfo.MAC).GetAddressBytes();
                for (int n = 0; n < 6; ++n)
                    _macAddressForWOL[n] = macAddressBytes[n].ToString("X2");
                NotifyPropertyChanged("MACAddressForWOL");
            }
        }

        void PowerOnButton_Click(object sender, RoutedEventArgs e)
        {
            // The power command is sent only when the user confirms with OK; Cancel does nothing.
            if (MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Confirm, "전원이 켜집니다.", MessageBoxImage.Information, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                this.remoteControl.SendPowerControl(true);
        }

        void PowerOffButton_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Confirm, "전원이 꺼집니다.", MessageBoxImage.Information, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                this.remoteControl.SendPowerControl(false);
        }

        void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // GeneralConfiguration is a struct, so any field not assigned below stays zero, false
            // or null.
            GeneralConfiguration generalConfiguration = default(GeneralConfiguration);
            generalConfiguration.inputSourceWhenStart = (byte)_inputSourceWhenStart;
            generalConfiguration.usbSelectionForHDMI3VGA = (byte)_usbSelectionForHDMI3VGA;
            generalConfiguration.hdmiEDIDSelection = (byte)_hdmiEDIDSelection;

            generalConfiguration.isPCPowerOnEnabledWhenStart = _isPCPowerOnEnabledWhenStart;
            generalConfiguration.isProjectorPowerOnEnabledWhenStart = _isProjectorPowerOnEnabledWhenStart;
            generalConfiguration.isAmpPowerOnEnabledWhenStart = _isAmpPowerOnEnabledWhenStart;

            generalConfiguration.isPCPowerOffEnabledWhenExit = _isPCPowerOffEnabledWhenExit;
            generalConfiguration.isProjectorPowerOffEnabledWhenExit = _isProjectorPowerOffEnabledWhenExit;
            generalConfiguration.isAmpPowerOffEnabledWhenExit = _isAmpPowerOffEnabledWhenExit;
            generalConfiguration.keepSubBoardPower = _keepSubBoardPower;

            generalConfiguration.macAddressForWOL = new byte[6];
            // Each two-digit text becomes one byte; text that does not parse as hex becomes 0
            // through GetByteFromHexString.
            for (int n = 0; n < 6; ++n)
                generalConfiguration.macAddressForWOL[n] = GetByteFromHexString(_macAddressForWOL[n]);

            generalConfiguration.portForWOL = _portForWOL;

            generalConfiguration.isPasswordEnabled = _isPasswordEnabled;

            generalConfiguration.isStartPageEnabled = _isStartPageEnabled;

            generalConfiguration.isAutoScreenOffEnabled = _isAutoScreenOffEnabled;
            generalConfiguration.screenOffWaitingTime = _screenOffWaitingTime;

            generalConfiguration.isAutoExitEnabled = _isAutoExitEnabled;
            // With no selection the index is -1, giving 0, which is raised to the 600 minimum.
            // Index 11 gives 7200, the maximum, so the clamps only matter for out-of-range
            // indexes.
            int exitWaitingTime = (ushort)((SelectedExitWaitingTimeIndex + 1) * 5 * 120);
            if (exitWaitingTime < 5 * 120)
                exitWaitingTime = 5 * 120;
            else if (exitWaitingTime > 60 * 120)
                exitWaitingTime = 60 * 120;
            generalConfiguration.exitWaitingTime = (ushort)exitWaitingTime;

            generalConfiguration.sourceForHDMI1 = this.SourceForHDMI1;
            generalConfiguration.sourceForHDMI2 = this.SourceForHDMI2;
            generalConfiguration.sourceForHDMI3 = this.SourceForHDMI3;

            generalConfiguration.isAuxTerminalUsedForPCPowerControl = _isAuxTerminalUsedForPCPowerControl;

            generalConfiguration.isProjector2Enable = _isProjector2Enable;

            // The success message appears only when SetGeneralConfiguration returns true; on false
            // this method shows nothing.
            if (this.remoteControl.SetGeneralConfiguration(generalConfiguration))
            {
                MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Information, "설정이 적용되었습니다.", MessageBoxImage.None, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Reads base-16 text into a byte: "0A" gives 10 and "FF" gives 255. Text too large for a
        /// byte, such as "100", or not hex at all, such as "zz", throws and yields 0.
        /// </summary>
        byte GetByteFromHexString(string str)
        {
            try
            {
                return Convert.ToByte(str, 16);
            }
            catch
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// One row in the adapter list. Name starts as the literal "Name" and is replaced for every
    /// adapter that is added, while MAC and IPAddress stay null until assigned.
    /// </summary>
    public class NetworkAdapterInfo
    {
        public NetworkAdapterInfo()
        {
            Name = "Name";
        }

        public string Name { get; set; }
        public string MAC { get; set; }
        public string IPAddress { get; set; }
    }
}
