/*
 * Read-only panel for the network settings a connected device reports, for the controller itself
 * and for its RMS board. SetRemoteControl subscribes to three device events. Each handler converts
 * the reported bytes to text and posts the property updates to the dispatcher, where every setter
 * raises PropertyChanged. SetForControllerModel clears the controller values and marks the RMS
 * values as not yet received.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CalnoRix
{
    /// <summary>
    /// Interaction logic for NetworkConfigurationPanel.xaml
    /// </summary>
    /// <remarks>
    /// 장비가 알려 주는 네트워크 설정을 표시만 한다. (프로토콜에 IP 설정 명령이 없음)
    /// </remarks>
    public partial class NetworkConfigurationPanel : UserControl, INotifyPropertyChanged
    {
        JALRATRARemoteControl remoteControl;

        public NetworkConfigurationPanel()
        {
            InitializeComponent();

            // Binds the view to this panel's own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Values arrive only after this call attaches the handlers; nothing in this class detaches
        /// them.
        /// </summary>
        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;

            this.remoteControl.MACAddressGot += remoteControl_MACAddressGot;
            this.remoteControl.IPConfigurationGot += remoteControl_IPConfigurationGot;
            this.remoteControl.RMSIPConfigurationGot += remoteControl_RMSIPConfigurationGot;
        }

        public void SetForControllerModel()
        {
            // 새로 연결된 장비: 이전 장비의 값을 지우고, RMS 보드는 알려 올 때 표시
            MACAddress = "";
            IsDHCPEnabled = false;
            IPAddress = "";
            SubnetMask = "";
            Gateway = "";
            ConnectionPort = "";

            // Cleared so the RMS section counts as missing until
            // remoteControl_RMSIPConfigurationGot sets it true again.
            IsRMSIPConfigurationGot = false;
        }

        #region Properties

        public string MACAddress { get { return _macAddress; } set { _macAddress = value; NotifyPropertyChanged("MACAddress"); } }
        string _macAddress;

        /// <summary>
        /// Holds a copy of the device's DHCP flag; nothing here sends it back to the device.
        /// </summary>
        public bool IsDHCPEnabled { get { return _isDHCPEnabled; } set { _isDHCPEnabled = value; NotifyPropertyChanged("IsDHCPEnabled"); } }
        bool _isDHCPEnabled;

        public string IPAddress { get { return _ipAddress; } set { _ipAddress = value; NotifyPropertyChanged("IPAddress"); } }
        string _ipAddress;

        public string SubnetMask { get { return _subnetMask; } set { _subnetMask = value; NotifyPropertyChanged("SubnetMask"); } }
        string _subnetMask;

        public string Gateway { get { return _gateway; } set { _gateway = value; NotifyPropertyChanged("Gateway"); } }
        string _gateway;

        public string ConnectionPort { get { return _connectionPort; } set { _connectionPort = value; NotifyPropertyChanged("ConnectionPort"); } }
        string _connectionPort;

        /// <summary>
        /// False after SetForControllerModel and true only once a full RMS report has been applied.
        /// </summary>
        public bool IsRMSIPConfigurationGot { get { return _isRMSIPConfigurationGot; } set { _isRMSIPConfigurationGot = value; NotifyPropertyChanged("IsRMSIPConfigurationGot"); } }
        bool _isRMSIPConfigurationGot;

        public bool IsRMSDHCPEnabled { get { return _isRMSDHCPEnabled; } set { _isRMSDHCPEnabled = value; NotifyPropertyChanged("IsRMSDHCPEnabled"); } }
        bool _isRMSDHCPEnabled;

        public string RMSIPAddress { get { return _rmsIPAddress; } set { _rmsIPAddress = value; NotifyPropertyChanged("RMSIPAddress"); } }
        string _rmsIPAddress;

        public string RMSSubnetMask { get { return _rmsSubnetMask; } set { _rmsSubnetMask = value; NotifyPropertyChanged("RMSSubnetMask"); } }
        string _rmsSubnetMask;

        public string RMSGateway { get { return _rmsGateway; } set { _rmsGateway = value; NotifyPropertyChanged("RMSGateway"); } }
        string _rmsGateway;

        public bool IsRMSDNSAuto { get { return _isRMSDNSAuto; } set { _isRMSDNSAuto = value; NotifyPropertyChanged("IsRMSDNSAuto"); } }
        bool _isRMSDNSAuto;

        public string RMSPreferredDNS { get { return _rmsPreferredDNS; } set { _rmsPreferredDNS = value; NotifyPropertyChanged("RMSPreferredDNS"); } }
        string _rmsPreferredDNS;

        public string RMSAlternateDNS { get { return _rmsAlternateDNS; } set { _rmsAlternateDNS = value; NotifyPropertyChanged("RMSAlternateDNS"); } }
        string _rmsAlternateDNS;

        public string RMSMACAddress { get { return _rmsMACAddress; } set { _rmsMACAddress = value; NotifyPropertyChanged("RMSMACAddress"); } }
        string _rmsMACAddress;

        #endregion Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the event to a local before the null check keeps a handler removed in between
        /// from causing a null call.
        /// </summary>
        void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        void remoteControl_MACAddressGot(JALRATRARemoteControl sender, byte[] macAddress)
        {
            // The MAC text is built before posting, so only the finished string is used on the
            // dispatcher.
            string text = ToMACAddressString(macAddress);

            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.MACAddress = text;
            }));
        }

        /// <summary>
        /// All controller fields are applied in one dispatcher call; ConnectionPort is shown as the
        /// port's decimal text.
        /// </summary>
        void remoteControl_IPConfigurationGot(JALRATRARemoteControl sender, IPConfiguration ipConfig)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.IsDHCPEnabled = ipConfig.isDHCPEnabled;
                this.IPAddress = ToIPAddressString(ipConfig.ipAddress);
                this.SubnetMask = ToIPAddressString(ipConfig.subnetMask);
                this.Gateway = ToIPAddressString(ipConfig.gateway);
                this.ConnectionPort = ipConfig.connectionPort.ToString();
            }));
        }

        void remoteControl_RMSIPConfigurationGot(JALRATRARemoteControl sender, IPConfigurationRMS ipConfig)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.IsRMSDHCPEnabled = ipConfig.isDHCPEnabled;
                this.RMSIPAddress = ToIPAddressString(ipConfig.ipAddress);
                this.RMSSubnetMask = ToIPAddressString(ipConfig.subnetMask);
                this.RMSGateway = ToIPAddressString(ipConfig.gateway);
                this.IsRMSDNSAuto = ipConfig.isDNSAuto;
                this.RMSPreferredDNS = ToIPAddressString(ipConfig.preferredDNS);
                this.RMSAlternateDNS = ToIPAddressString(ipConfig.alternateDNS);
                this.RMSMACAddress = ToMACAddressString(ipConfig.macAddress);

                // Set after every RMS field, so anything keyed on this flag sees complete values.
                this.IsRMSIPConfigurationGot = true;
            }));
        }

        string ToIPAddressString(byte[] bytes)
        {
            if (bytes == null)
                return "";

            return String.Join(".", bytes);
        }

        /// <summary>
        /// BitConverter gives uppercase hex pairs joined by hyphens: {0x00, 0x1A, 0x2B} gives
        /// "00-1A-2B". Null gives an empty string.
        /// </summary>
        string ToMACAddressString(byte[] bytes)
        {
            if (bytes == null)
                return "";

            return BitConverter.ToString(bytes);
        }
    }
}
