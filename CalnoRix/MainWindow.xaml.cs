/*
 * Binds the connection parameters (serial port, baud rate, IP address, port) to the stored remote
 * settings, opens serial or Ethernet connections through one shared remote-control object, and
 * reshapes the tabs and configuration panels as the connection status changes. The constructor
 * corrects the stored baud rate before the XAML loads, and Window_Loaded gives the same
 * remote-control object to every panel and subscribes to its status event. Status changes are
 * handled on the UI thread, where button captions, enable flags and tab availability depend on the
 * connection type and the reported controller model. A static reference to the window lets
 * ShowMessageBox be called from other classes once the window has been built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalnoRix
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged
	{
		public static RoutedUICommand DisconnectCommand = new RoutedUICommand("_Disconect...", "Disconnect", typeof(MainWindow));
		/// <summary>
		/// Set at the end of the constructor; until then ShowMessageBox shows nothing and returns
		/// None.
		/// </summary>
		private static MainWindow instance = null;

		private List<string> serialPortCBItems;
		/// <summary>
		/// The first entry is the localized Auto text: CorrectSettings falls back to index 0, and a
		/// serial connect turns Auto into baud rate 0.
		/// </summary>
		private List<string> _baudrateCBItems = new List<string>(){
				Languages.Texts.Auto,
				"600",
				"1200",
				"2400",
				"4800",
				"9600",
				"14400",
				"19200",
				"28800",
				"38400",
				"57600",
				"115200",
				"128000",
				"256000"
			};

		/// <summary>
		/// This single instance is handed to every configuration panel in Window_Loaded, so all
		/// panels share one connection.
		/// </summary>
		private JALRATRARemoteControl remoteControl = new JALRATRARemoteControl();
		private bool _isConnectionParameterControlEnabled = true;
		public bool _isEnableControl;

		#region WPF Bindings

		public MainWindow()
		{
			// Runs before InitializeComponent so the bindings read a baud rate that is already in
			// BaudrateCBItems.
			CorrectSettings();
			InitializeComponent();
			DataContext = this;
			CommandBinding commandBindingDisconnect = new CommandBinding(DisconnectCommand);
			commandBindingDisconnect.Executed += commandBindingDisconnect_Executed;
			CommandBindings.Add(commandBindingDisconnect);

			instance = this;
		}

		/// <summary>
		/// For OK-only boxes the dialog is queued with BeginInvoke and the method returns at once,
		/// so the caller gets None. Other button sets use Invoke, which waits until the user
		/// answers and then returns the chosen button.
		/// </summary>
		public static MessageBoxResult ShowMessageBox(string title, string message, MessageBoxImage icon = MessageBoxImage.None, MessageBoxButton button = MessageBoxButton.OK)
		{
			MessageBoxResult result = MessageBoxResult.None;
			if (instance != null)
			{
				if (button == MessageBoxButton.OK)
				{
					Application.Current.Dispatcher.BeginInvoke(new Action(() =>
						{
							result = instance.messageBox.Show(title, message, icon, button);
						}));
				}
				else
				{
					Application.Current.Dispatcher.Invoke(new Action(() =>
						{
							result = instance.messageBox.Show(title, message, icon, button);
						}));
				}
			}

			return result;
		}

		/// <summary>
		/// The first read scans the ports and appends the Rescan entry as the last item. Assigning
		/// a new list raises PropertyChanged so the combo box reloads.
		/// </summary>
		public List<string> SerialPortCBItems
		{
			get
			{
				if (serialPortCBItems == null)
				{
					serialPortCBItems = Utilities.ScanSerialPort();
					serialPortCBItems.Add(Languages.Texts.Rescan);
				}

				return serialPortCBItems;
			}
			set
			{
				serialPortCBItems = value;
				NotifyPropertyChanged("SerialPortCBItems");
			}
		}

		/// <summary>
		/// This property and those below it read and write Settings.remoteSettings directly, so UI
		/// edits change the stored settings at once.
		/// </summary>
		public string SerialPort
		{
			get { return Settings.remoteSettings.SerialPort; }
			set
			{
				Settings.remoteSettings.SerialPort = value;
				NotifyPropertyChanged("SerialPort");
			}
		}

		public List<string> BaudrateCBItems
		{
			get { return _baudrateCBItems; }
		}

		public string Baudrate
		{
			get { return Settings.remoteSettings.Baudrate; }
			set
			{
				Settings.remoteSettings.Baudrate = value;
				NotifyPropertyChanged("Baudrate");
			}
		}

		public string IPAddressText
		{
			get { return Settings.remoteSettings.IPAddress; }
			set
			{
				Settings.remoteSettings.IPAddress = value;
				NotifyPropertyChanged("IPAddressText");
			}
		}

		public ushort Port
		{
			get { return Settings.remoteSettings.Port; }
			set
			{
				Settings.remoteSettings.Port = value;
				NotifyPropertyChanged("Port");
			}
		}

		public bool IsConnectionParameterControlEnabled
		{
			get { return _isConnectionParameterControlEnabled; }
			set
			{
				_isConnectionParameterControlEnabled = value;
				NotifyPropertyChanged("IsConnectionParameterControlEnabled");
			}
		}

		public bool IsEnableControl
		{
			get
			{
				return _isEnableControl;
			}
			set
			{
				_isEnableControl = value;
				NotifyPropertyChanged("IsEnableControl");
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged only when a handler is attached; the name must match the bound
		/// property exactly.
		/// </summary>
		private void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			System.Reflection.Assembly assemblyInfo = System.Reflection.Assembly.GetExecutingAssembly();
			FileVersionInfo assemblyFileVersion = FileVersionInfo.GetVersionInfo(assemblyInfo.Location);

			string version = assemblyFileVersion.FileVersion;

			while (version.EndsWith(".0"))		// only the trailing zero parts
				version = version.Substring(0, version.Length - 2);
			Title = Title + "  v" + version;

			// The status handler is attached before the panels get the remote-control object, so
			// status changes after load update the buttons and tabs.
			remoteControl.ConnectionStatusChanged += new JALRATRARemoteControl.ConnectionStatusChangedEventHandler(remoteControl_ConnectionStatusChanged);
			generalConfigurationPanel.SetRemoteControl(remoteControl);
			audioConfigurationPanel.SetRemoteControl(remoteControl);
			projectorConfigurationPanel.SetRemoteControl(remoteControl);
			screenElevatorConfigurationPanel.SetRemoteControl(remoteControl);
			networkConfigurationPanel.SetRemoteControl(remoteControl);
			systemConfigurationPanel.SetRemoteControl(remoteControl);
			iwbConfigurationPanel.SetRemoteControl(remoteControl);
			controlPanel.SetRemoteControl(remoteControl);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			iwbConfigurationPanel.OnClosingApplication();
		}

		/// <summary>
		/// Queued on the dispatcher; it disconnects only if a connection is open and does nothing
		/// otherwise.
		/// </summary>
		private void commandBindingDisconnect_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Dispatcher.BeginInvoke(new Action(() =>
				{
					if (remoteControl.IsConnected)
					{
						remoteControl.Disconnect();
					}
				}));
		}

		private void SerialPortComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox box = sender as ComboBox;
			// Choosing Rescan rebuilds the list. If the list then holds only Rescan (no ports
			// found), nothing is selected (-1); otherwise the first port is selected.
			if ((string)box.SelectedItem == Languages.Texts.Rescan)
			{
				List<string> copy = Utilities.ScanSerialPort();
				copy.Add(Languages.Texts.Rescan);
				SerialPortCBItems = copy;
				box.SelectedIndex = copy.Count > 1 ? 0 : -1;
			}
		}

		private void ConnectSerialButton_Click(object sender, RoutedEventArgs e)
		{
			// The same button disconnects an open connection of either type.
			if (remoteControl.IsConnected)
			{
				remoteControl.Disconnect();
			}
			else
			{
				// A connect starts only from Disconnected, so clicks while a connection is in
				// progress are ignored.
				if (remoteControl.ConnectionStatus == ConnectionStatus.Disconnected)
				{
					int baudrate;
					// Null, empty or Auto become 0. Any other text is parsed as a decimal integer,
					// e.g. "9600" gives 9600.
					if (Baudrate == null || Baudrate == "" || Baudrate == Languages.Texts.Auto)
					{
						baudrate = 0;
					}
					else
					{
						baudrate = Convert.ToInt32(Baudrate);
					}
					// When Connect returns true, both buttons and the parameter fields stay
					// disabled until the status handler turns them back on.
					if (remoteControl.Connect(Settings.remoteSettings.SerialPort, baudrate, true))
					{
						buttonConnectSerial.IsEnabled = false;
						buttonConnectEthernet.IsEnabled = false;
						IsConnectionParameterControlEnabled = false;
					}
				}
			}
		}

		private void ConnectEthernetButton_Click(object sender, RoutedEventArgs e)
		{
			if (remoteControl.IsConnected)
			{
				remoteControl.Disconnect();
			}
			else
			{
				if (remoteControl.ConnectionStatus == ConnectionStatus.Disconnected)
				{
					if (remoteControl.Connect(Settings.remoteSettings.IPAddress, Settings.remoteSettings.Port))
					{
						buttonConnectSerial.IsEnabled = false;
						buttonConnectEthernet.IsEnabled = false;
						IsConnectionParameterControlEnabled = false;
					}
				}
			}
		}

		void remoteControl_ConnectionStatusChanged(JALRATRARemoteControl sender, ConnectionStatus connectionStatus)
		{
			// The event can come from a non-UI thread, so all control updates are queued on the
			// dispatcher.
			Dispatcher.BeginInvoke(new Action(() =>
				{
					if (connectionStatus == ConnectionStatus.Connecting)
					{
						if (remoteControl.ConnectionType == ConnectionType.Serial)
						{
							buttonConnectSerial.Content = Languages.Texts.Connecting;
						}
						else if (remoteControl.ConnectionType == ConnectionType.Ethernet)
						{
							buttonConnectEthernet.Content = Languages.Texts.Connecting;
						}
					}
					else if (connectionStatus == ConnectionStatus.Connected)
					{
						if (remoteControl.ConnectionType == ConnectionType.Serial)
						{
							buttonConnectSerial.Content = Languages.Texts.Disconnect;
							buttonConnectSerial.IsEnabled = true;
							buttonConnectEthernet.IsEnabled = false;
						}
						else if (remoteControl.ConnectionType == ConnectionType.Ethernet)
						{
							buttonConnectEthernet.Content = Languages.Texts.Disconnect;
							buttonConnectSerial.IsEnabled = false;
							buttonConnectEthernet.IsEnabled = true;
						}

						IsConnectionParameterControlEnabled = false;
						IsEnableControl = true;
						// For this model only the System tab stays usable: it is selected and
						// every other tab is disabled.
						if (remoteControl.ControllerModel == ControllerModel.Unknown_or_IAP)
						{
							foreach (TabItem item in tabControl.Items)
							{
								if (item.Header.ToString() == Languages.Texts.System)
								{
									item.IsSelected = true;
								}
								else
								{
									item.IsEnabled = false;
								}
							}

							systemConfigurationPanel.SetForControllerModel();
						}
						else if (remoteControl.ControllerModel == ControllerModel.BLED_SW86)
						{
							// Only the System, Network, Audio and Control tabs are enabled, and
							// then the IWB tab is also enabled and selected. The IWB lines sit
							// inside the loop, so they run on every pass.
							foreach (TabItem item in tabControl.Items)
							{
								if (item.Header.ToString() == Languages.Texts.System ||
									item.Header.ToString() == Languages.Texts.Network ||
									item.Header.ToString() == Languages.Texts.Audio ||
									item.Header.ToString() == Languages.Texts.Control)
								{
									item.IsEnabled = true;
								}
								else
								{
									item.IsEnabled = false;
								}
								IWBTab.IsEnabled = true;
								IWBTab.IsSelected = true;
							}

							audioConfigurationPanel.SetForControllerModel();
							networkConfigurationPanel.SetForControllerModel();
							iwbConfigurationPanel.SetForControllerModel();
							systemConfigurationPanel.SetForControllerModel();
						}
						else
						{
							// Any other model gets every tab enabled, and the general panel is
							// configured as well as the others.
							foreach (TabItem item in tabControl.Items)
							{
								item.IsEnabled = true;
							}

							generalConfigurationPanel.SetForControllerModel();
							audioConfigurationPanel.SetForControllerModel();
							networkConfigurationPanel.SetForControllerModel();
							iwbConfigurationPanel.SetForControllerModel();
							systemConfigurationPanel.SetForControllerModel();
						}
					}
					else if (connectionStatus == ConnectionStatus.Disconnected)
					{
						// Only the caption of the button for the connection type in use is reset;
						// both buttons and the parameter fields are re-enabled either way.
						if (remoteControl.ConnectionType == ConnectionType.Serial)
						{
							buttonConnectSerial.Content = Languages.Texts.Connect;
						}
						else if (remoteControl.ConnectionType == ConnectionType.Ethernet)
						{
							buttonConnectEthernet.Content = Languages.Texts.Connect;
						}

						buttonConnectSerial.IsEnabled = true;
						buttonConnectEthernet.IsEnabled = true;
						IsConnectionParameterControlEnabled = true;
						IsEnableControl = false;
					}
				}));
		}

		#endregion //WPF Bindings

		private void CorrectSettings()
		{
			// A stored baud rate that is not in the list (for example an edited settings file) is
			// replaced with Auto, the first entry.
			if (BaudrateCBItems.Contains(Settings.remoteSettings.Baudrate) == false)
			{
				Settings.remoteSettings.Baudrate = BaudrateCBItems[0];
			}
		}
	}
}
