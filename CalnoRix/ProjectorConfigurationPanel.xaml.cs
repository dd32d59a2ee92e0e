/*
 * Edits a projector's control settings in a WPF user control that hosts two sub-panels: one for
 * RS-232 command codes and one for learned IR data. Only the panel that matches ControlType is
 * shown. After SetRemoteControl wires it up, configuration, protocol and IR data reported by the
 * JALRATRARemoteControl are queued onto the UI thread and copied into the panels. Each panel's
 * Apply button sends the edited values back, first through SetProjectorConfiguration and then with
 * one call per command. Load and Save buttons move the same values to and from an INI file,
 * choosing keys by the current ControlType, and hex helpers turn IR byte arrays into
 * space-separated text and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Forms;

namespace CalnoRix
{
    public partial class ProjectorConfigurationPanel : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Items for the control-type combo box, exposed read-only through ControlTypeCBItems; the
        /// list is created once and not changed in this class.
        /// </summary>
        private List<string> _controlTypeCBItems = new List<string>() { "RS-232", "IR" };
        /// <summary>
        /// Set only by SetRemoteControl; every sub-panel handler dereferences it, so a click before
        /// that call would hit a null reference.
        /// </summary>
        private JALRATRARemoteControl remoteControl;

        private string _modelName;
        private ProjectorControlType _controlType;

        public ProjectorConfigurationPanel()
        {
            InitializeComponent();

            // Making the control its own DataContext lets the XAML bind straight to ModelName,
            // ControlType and ControlTypeCBItems, refreshed through NotifyPropertyChanged.
            this.DataContext = this;
        }

        /// <summary>
        /// Must run once before the panel is used: it keeps the remote control and subscribes to
        /// its three report events and to the sub-panels' test, learn and apply events. A second
        /// call would add a second set of handlers, so each event would then be handled twice.
        /// </summary>
        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
            remoteControl.ProjectorConfigurationGot += new JALRATRARemoteControl.ProjectorConfigurationGotEventHandler(remoteControl_ProjectorConfigurationGot);
            remoteControl.ProjectorProtocolGot += new JALRATRARemoteControl.ProjectorProtocolGotEventHandler(remoteControl_ProjectorProtocolGot);
            remoteControl.IRDataGot += new JALRATRARemoteControl.IRDataGotEventHandler(remoteControl_IRDataGot);

            protocolPanel.TestClick += new ProtocolPanel.TestClickEventHandler(protocolPanel_TestClick);
            protocolPanel.ApplyButtonClick += new EventHandler(protocolPanel_ApplyButtonClick);
            irPanel.LearningClick += new IRPanel.LearningClickEventHandler(irPanel_LearningClick);
            irPanel.TestClick += new IRPanel.TestClickEventHandler(irPanel_TestClick);
            irPanel.ApplyButtonClick += new EventHandler(irPanel_ApplyButtonClick);
        }

        #region BindingProperty
        /// <summary>
        /// Written by the binding, by device reports and by loading a file; each set raises a
        /// change notice for the binding.
        /// </summary>
        public string ModelName
        {
            get
            {                
                return _modelName; 
            }
        
            set
            {
                _modelName = value;
                NotifyPropertyChanged("ModelName");
            }
        }

        public List<string> ControlTypeCBItems
        {
            get { return _controlTypeCBItems; }
        }

        public ProjectorControlType ControlType
        {
            get
            {
                return _controlType;
            }

            // Besides storing the value, the setter switches the visible sub-panel: RS232 shows
            // protocolPanel and any other value shows irPanel. Hidden keeps the hidden panel's
            // layout space, unlike Collapsed.
            set
            {
                _controlType = value;

                if (_controlType == ProjectorControlType.RS232)
                {
                    protocolPanel.Visibility = System.Windows.Visibility.Visible;
                    irPanel.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    protocolPanel.Visibility = System.Windows.Visibility.Hidden;
                    irPanel.Visibility = System.Windows.Visibility.Visible;
                }
                NotifyPropertyChanged("ControlType");
            }
        }
        #endregion //BindingProperty

        #region RemoteControlEvent
        /// <summary>
        /// Fills both sub-panels from a configuration reported by the remote control. The work is
        /// queued with Dispatcher.BeginInvoke so the controls are touched on their own UI thread,
        /// and this method returns before the update runs.
        /// </summary>
        void remoteControl_ProjectorConfigurationGot(JALRATRARemoteControl sender, ProjectorConfiguration projectorConfig)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                ControlType = projectorConfig.controlType;
                ModelName = projectorConfig.modelName;

                protocolPanel.Baudrate = projectorConfig.baudrate.ToString();
                protocolPanel.DataBits = projectorConfig.dataBits;
                protocolPanel.ParityBit = projectorConfig.parityBit;
                protocolPanel.StopBits = projectorConfig.stopBits;
                protocolPanel.SourceSelectForPC = projectorConfig.sourceSelectForPC;
                protocolPanel.SourceSelectForLaptop = projectorConfig.sourceSelectForLaptop;
                protocolPanel.SourceSelectForHDMI3 = projectorConfig.sourceSelectForHDMI3;
                protocolPanel.SourceSelectForVGA1 = projectorConfig.sourceSelectForVGA1;
                protocolPanel.SourceSelectForVGA2 = projectorConfig.sourceSelectForVGA2;

                // The source-select values go into both panels, so whichever panel is applied
                // later sends back the values the device reported.
                irPanel.SourceSelectForPC = projectorConfig.sourceSelectForPC;
                irPanel.SourceSelectForLaptop = projectorConfig.sourceSelectForLaptop;
                irPanel.SourceSelectForHDMI3 = projectorConfig.sourceSelectForHDMI3;
                irPanel.SourceSelectForVGA1 = projectorConfig.sourceSelectForVGA1;
                irPanel.SourceSelectForVGA2 = projectorConfig.sourceSelectForVGA2;
                irPanel.RepeatForConfirmWhenPowerOff = projectorConfig.repeatForConfirmWhenIRPowerOff;
            }));
        }

        /// <summary>
        /// Routes one reported command protocol to the matching command editor in protocolPanel,
        /// filling its codes and, as text, its repeat count and interval; any command other than
        /// the six handled here is ignored.
        /// </summary>
        void remoteControl_ProjectorProtocolGot(JALRATRARemoteControl sender, ProjectorCommand projectorCommand, ProjectorProtocol projectorProtocol)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (projectorCommand == ProjectorCommand.PowerOn)
                {
                    protocolPanel.PowerOnCommandCodes = projectorProtocol.codes;
                    protocolPanel.powerOnCommandEditPanel.SendRepeat = projectorProtocol.sendRepeat.ToString();
                    protocolPanel.powerOnCommandEditPanel.SendInterval = projectorProtocol.sendInterval.ToString();
                }
                else if(projectorCommand == ProjectorCommand.PowerOff)
                {
                    protocolPanel.PowerOffCommandCodes = projectorProtocol.codes;
                    protocolPanel.powerOffCommandEditPanel.SendRepeat = projectorProtocol.sendRepeat.ToString();
                    protocolPanel.powerOffCommandEditPanel.SendInterval = projectorProtocol.sendInterval.ToString();
                }
                else if(projectorCommand == ProjectorCommand.SelectSource1)
                {
                    protocolPanel.SelectSource1CommandCodes = projectorProtocol.codes;
                    protocolPanel.selectSource1CommandEditPanel.SendRepeat = projectorProtocol.sendRepeat.ToString();
                    protocolPanel.selectSource1CommandEditPanel.SendInterval = projectorProtocol.sendInterval.ToString();
                }
                else if(projectorCommand == ProjectorCommand.SelectSource2)
                {
                    protocolPanel.SelectSource2CommandCodes = projectorProtocol.codes;
                    protocolPanel.selectSource2CommandEditPanel.SendRepeat = projectorProtocol.sendRepeat.ToString();
                    protocolPanel.selectSource2CommandEditPanel.SendInterval = projectorProtocol.sendInterval.ToString();
                }
                else if(projectorCommand == ProjectorCommand.MuteOn)
                {
                    protocolPanel.MuteOnCommandCodes = projectorProtocol.codes;
                    protocolPanel.muteOnCommandEditPanel.SendRepeat = projectorProtocol.sendRepeat.ToString();
                    protocolPanel.muteOnCommandEditPanel.SendInterval = projectorProtocol.sendInterval.ToString();
                }
                else if(projectorCommand == ProjectorCommand.MuteOff)
                {
                    protocolPanel.MuteOffCommandCodes = projectorProtocol.codes;
                    protocolPanel.muteOffCommandEditPanel.SendRepeat = projectorProtocol.sendRepeat.ToString();
                    protocolPanel.muteOffCommandEditPanel.SendInterval = projectorProtocol.sendInterval.ToString();
                }
            }));
        }

        /// <summary>
        /// IR data for one command arrives here, which is how the result of StartIRLearning reaches
        /// irPanel; the array is stored as given, and commands outside the six are ignored.
        /// </summary>
        void remoteControl_IRDataGot(JALRATRARemoteControl sender, ProjectorCommand projectorCommand, byte[] data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (projectorCommand == ProjectorCommand.PowerOn)
                {
                    irPanel.PowerOnIRData = data;
                }
                else if (projectorCommand == ProjectorCommand.PowerOff)
                {
                    irPanel.PowerOffIRData = data;
                }
                else if (projectorCommand == ProjectorCommand.SelectSource1)
                {
                    irPanel.SelectSource1IRData = data;
                }
                else if (projectorCommand == ProjectorCommand.SelectSource2)
                {
                    irPanel.SelectSource2IRData = data;
                }
                else if (projectorCommand == ProjectorCommand.MuteOn)
                {
                    irPanel.MuteOnIRData = data;
                }
                else if (projectorCommand == ProjectorCommand.MuteOff)
                {
                    irPanel.MuteOffIRData = data;
                }
            }));
        }
        #endregion //RemoteControlEvent

        #region EventHandler
        #region LoadSaveButton
        /// <summary>
        /// Loads settings from a chosen INI file into the panel that matches the current
        /// ControlType; the control type itself is not read from the file, so it must be chosen
        /// before loading.
        /// </summary>
        private void LoadFromFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "INI File|*.ini";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string filePath = ofd.FileName;
                IniDocument iniDoc = new IniDocument(filePath);

                // The model name comes from the file name, e.g. choosing ABC.ini sets ModelName to
                // ABC.
                ModelName = System.IO.Path.GetFileNameWithoutExtension(filePath);

                if (ControlType == ProjectorControlType.RS232)
                {
                    //Serial
                    String val = iniDoc.ReadValue("Projector", "SERIAL_INFO");
                    // SERIAL_INFO holds baud rate, data bits, stop bits and parity, comma
                    // separated, in the order SaveToFileButton_Click writes them; e.g. 9600,8,1,2
                    // gives 9600 baud, eight data bits, one stop bit and even parity.
                    string[] valStraing = val.Split(',');
                    // If the value has fewer than four fields the index error is swallowed,
                    // leaving the fields read so far set and the rest unchanged.
                    try
                    {
                        protocolPanel.Baudrate = valStraing[0];
                        // Any data-bits text other than 9 counts as eight; likewise stop bits
                        // other than 2 count as one, and parity other than 1 or 2 counts as none.
                        if (valStraing[1] == "9")
                            protocolPanel.DataBits = ProjectorDataBits.Nine;
                        else
                            protocolPanel.DataBits = ProjectorDataBits.Eight;

                        if (valStraing[2] == "2")
                            protocolPanel.StopBits = ProjectorStopBits.Two;
                        else
                            protocolPanel.StopBits = ProjectorStopBits.One;

                        if (valStraing[3] == "1")
                            protocolPanel.ParityBit = ProjectorParityBit.Odd;
                        else if (valStraing[3] == "2")
                            protocolPanel.ParityBit = ProjectorParityBit.Even;
                        else
                            protocolPanel.ParityBit = ProjectorParityBit.None;
                    }
                    catch (Exception)
                    {
                    }

                    //Command
                    val = iniDoc.ReadValue("PROJECTOR", "POWER_ON");
                    // The six command strings go to protocolPanel as stored text; the keys
                    // INPUT_RGB, INPUT_VIDEO, VIDEO_CUT and VIDEO_SHOW feed source 1, source 2,
                    // mute on and mute off.
                    protocolPanel.PowerOnCommand = val;
                    val = iniDoc.ReadValue("PROJECTOR", "POWER_OFF");
                    protocolPanel.PowerOffCommand = val;
                    val = iniDoc.ReadValue("PROJECTOR", "INPUT_RGB");
                    protocolPanel.SelectSource1Command = val;
                    val = iniDoc.ReadValue("PROJECTOR", "INPUT_VIDEO");
                    protocolPanel.SelectSource2Command = val;
                    val = iniDoc.ReadValue("PROJECTOR", "VIDEO_CUT");
                    protocolPanel.MuteOnCommand = val;
                    val = iniDoc.ReadValue("PROJECTOR", "VIDEO_SHOW");
                    protocolPanel.MuteOffCommand = val;
                }
                else if (ControlType == ProjectorControlType.IR)
                {
                    // Each IR value passes through ConvertHexStringToBytes, so an empty or
                    // unparsable entry leaves that command with null data.
                    irPanel.PowerOnIRData = ConvertHexStringToBytes(iniDoc.ReadValue("PROJECTOR_IR", "POWER_ON"));
                    irPanel.PowerOffIRData = ConvertHexStringToBytes(iniDoc.ReadValue("PROJECTOR_IR", "POWER_OFF"));
                    irPanel.SelectSource1IRData = ConvertHexStringToBytes(iniDoc.ReadValue("PROJECTOR_IR", "SELECT_SOURCE1"));
                    irPanel.SelectSource2IRData = ConvertHexStringToBytes(iniDoc.ReadValue("PROJECTOR_IR", "SELECT_SOURCE2"));
                    irPanel.MuteOnIRData = ConvertHexStringToBytes(iniDoc.ReadValue("PROJECTOR_IR", "MUTE_ON"));
                    irPanel.MuteOffIRData = ConvertHexStringToBytes(iniDoc.ReadValue("PROJECTOR_IR", "MUTE_OFF"));
                }
            }
        }

        /// <summary>
        /// Writes only the panel that matches the current ControlType to the chosen INI file; the
        /// other panel's values are not saved.
        /// </summary>
        private void SaveToFileButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "INI File|*.ini";

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                string filePath = sfd.FileName;
                IniDocument iniDoc = new IniDocument(filePath);

                if (ControlType == ProjectorControlType.RS232)
                {
                    //Serial
                    string val = string.Format("{0},{1},{2},", protocolPanel.Baudrate,
                        protocolPanel.DataBits == ProjectorDataBits.Nine ? "9" : "8",
                        protocolPanel.StopBits == ProjectorStopBits.Two ? "2" : "1");
                    // Parity is appended as the fourth field: 1 for odd, 2 for even and 0 for
                    // anything else, matching the codes LoadFromFileButton_Click reads back.
                    if (protocolPanel.ParityBit == ProjectorParityBit.Odd)
                        val += "1";
                    else if (protocolPanel.ParityBit == ProjectorParityBit.Even)
                        val += "2";
                    else
                        val += "0";
                    iniDoc.WriteValue("PROJECTOR", "SERIAL_INFO", val);

                    //Command
                    iniDoc.WriteValue("PROJECTOR", "POWER_ON", protocolPanel.PowerOnCommand);
                    iniDoc.WriteValue("PROJECTOR", "POWER_OFF", protocolPanel.PowerOffCommand);
                    iniDoc.WriteValue("PROJECTOR", "INPUT_RGB", protocolPanel.SelectSource1Command);
                    iniDoc.WriteValue("PROJECTOR", "INPUT_VIDEO", protocolPanel.SelectSource2Command);
                    iniDoc.WriteValue("PROJECTOR", "VIDEO_CUT", protocolPanel.MuteOnCommand);
                    iniDoc.WriteValue("PROJECTOR", "VIDEO_SHOW", protocolPanel.MuteOffCommand);  
                }
                else if(ControlType == ProjectorControlType.IR)
                {
                    // Null IR data is written as an empty string by ConvertBytesToString.
                    iniDoc.WriteValue("PROJECTOR_IR", "POWER_ON", ConvertBytesToString(irPanel.PowerOnIRData));
                    iniDoc.WriteValue("PROJECTOR_IR", "POWER_OFF", ConvertBytesToString(irPanel.PowerOffIRData));
                    iniDoc.WriteValue("PROJECTOR_IR", "SELECT_SOURCE1", ConvertBytesToString(irPanel.SelectSource1IRData));
                    iniDoc.WriteValue("PROJECTOR_IR", "SELECT_SOURCE2", ConvertBytesToString(irPanel.SelectSource2IRData));
                    iniDoc.WriteValue("PROJECTOR_IR", "MUTE_ON", ConvertBytesToString(irPanel.MuteOnIRData));
                    iniDoc.WriteValue("PROJECTOR_IR", "MUTE_OFF", ConvertBytesToString(irPanel.MuteOffIRData));
                }
            }
        }
        #endregion //LoadSaveButton

        #region SubPanelEvent
        /// <summary>
        /// Sends the given codes with the serial settings currently typed into protocolPanel, not
        /// those last applied, and does not use the command argument. The baud rate text must be
        /// numeric, or Convert.ToInt32 throws before anything is sent.
        /// </summary>
        void protocolPanel_TestClick(ProjectorCommand projectorCommand, byte[] codes)
        {
            remoteControl.TestProjectorCommand(Convert.ToInt32(protocolPanel.Baudrate), protocolPanel.DataBits, protocolPanel.ParityBit, protocolPanel.StopBits, codes);
        }

        /// <summary>
        /// Pushes the RS-232 setup to the device: first the configuration, then the six command
        /// protocols in a fixed order. A false result from any call stops the sequence at once,
        /// leaving earlier steps applied and later ones unsent. The confirmation message appears
        /// only when all seven calls succeed.
        /// </summary>
        void protocolPanel_ApplyButtonClick(object sender, EventArgs e)
        {
            ProjectorConfiguration projectorConfiguration = new ProjectorConfiguration();
            projectorConfiguration.controlType = ControlType;
            projectorConfiguration.modelName = ModelName;
            // Baud rate, repeat count and interval are held as text in the panels and converted
            // here; non-numeric text throws a FormatException and nothing further is sent.
            projectorConfiguration.baudrate = Convert.ToInt32(protocolPanel.Baudrate);
            projectorConfiguration.dataBits = protocolPanel.DataBits;
            projectorConfiguration.parityBit = protocolPanel.ParityBit;
            projectorConfiguration.stopBits = protocolPanel.StopBits;
            projectorConfiguration.sourceSelectForPC = protocolPanel.SourceSelectForPC;
            projectorConfiguration.sourceSelectForLaptop = protocolPanel.SourceSelectForLaptop;
            projectorConfiguration.sourceSelectForHDMI3 = protocolPanel.SourceSelectForHDMI3;
            projectorConfiguration.sourceSelectForVGA1 = protocolPanel.SourceSelectForVGA1;
            projectorConfiguration.sourceSelectForVGA2 = protocolPanel.SourceSelectForVGA2;
            if (!remoteControl.SetProjectorConfiguration(projectorConfiguration))
                return;


            // One ProjectorProtocol object is refilled for each command just before its
            // SetProjectorProtocol call.
            ProjectorProtocol projectorProtocol = new ProjectorProtocol();
            //Power On
            projectorProtocol.codes = protocolPanel.PowerOnCommandCodes;
            projectorProtocol.sendRepeat = Convert.ToInt32(protocolPanel.powerOnCommandEditPanel.SendRepeat);
            projectorProtocol.sendInterval = Convert.ToSingle(protocolPanel.powerOnCommandEditPanel.SendInterval);
            if (!remoteControl.SetProjectorProtocol(ProjectorCommand.PowerOn, projectorProtocol))
                return;

            //Power Off
            projectorProtocol.codes = protocolPanel.PowerOffCommandCodes;
            projectorProtocol.sendRepeat = Convert.ToInt32(protocolPanel.powerOffCommandEditPanel.SendRepeat);
            projectorProtocol.sendInterval = Convert.ToSingle(protocolPanel.powerOffCommandEditPanel.SendInterval);
            if (!remoteControl.SetProjectorProtocol(ProjectorCommand.PowerOff, projectorProtocol))
                return;

            //SelectSource1
            projectorProtocol.codes = protocolPanel.SelectSource1CommandCodes;
            projectorProtocol.sendRepeat = Convert.ToInt32(protocolPanel.selectSource1CommandEditPanel.SendRepeat);
            projectorProtocol.sendInterval = Convert.ToSingle(protocolPanel.selectSource1CommandEditPanel.SendInterval);
            if (!remoteControl.SetProjectorProtocol(ProjectorCommand.SelectSource1, projectorProtocol))
                return;

            //SelectSource2
            projectorProtocol.codes = protocolPanel.SelectSource2CommandCodes;
            projectorProtocol.sendRepeat = Convert.ToInt32(protocolPanel.selectSource2CommandEditPanel.SendRepeat);
            projectorProtocol.sendInterval = Convert.ToSingle(protocolPanel.selectSource2CommandEditPanel.SendInterval);
            if (!remoteControl.SetProjectorProtocol(ProjectorCommand.SelectSource2, projectorProtocol))
                return;

            //MuteOn
            projectorProtocol.codes = protocolPanel.MuteOnCommandCodes;
            projectorProtocol.sendRepeat = Convert.ToInt32(protocolPanel.muteOnCommandEditPanel.SendRepeat);
            projectorProtocol.sendInterval = Convert.ToSingle(protocolPanel.muteOnCommandEditPanel.SendInterval);
            if (!remoteControl.SetProjectorProtocol(ProjectorCommand.MuteOn, projectorProtocol))
                return;

            //MuteOff
            projectorProtocol.codes = protocolPanel.MuteOffCommandCodes;
            projectorProtocol.sendRepeat = Convert.ToInt32(protocolPanel.muteOffCommandEditPanel.SendRepeat);
            projectorProtocol.sendInterval = Convert.ToSingle(protocolPanel.muteOffCommandEditPanel.SendInterval);
            if (!remoteControl.SetProjectorProtocol(ProjectorCommand.MuteOff, projectorProtocol))
                return;

            MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Information, "설정이 적용되었습니다.", MessageBoxImage.None, MessageBoxButton.OK);
        }

        /// <summary>
        /// Only starts learning; the captured data comes back later through remoteControl_IRDataGot
        /// and lands in the matching irPanel slot.
        /// </summary>
        void irPanel_LearningClick(ProjectorCommand projectorCommand)
        {
            remoteControl.StartIRLearning(projectorCommand);
        }

        void irPanel_TestClick(ProjectorCommand projectorCommand, byte[] data)
        {
            // Null means no IR data has been learned or loaded for that command, so nothing is
            // sent.
            if (data != null)
            {
                remoteControl.TestIRData(data);
            }
        }

        /// <summary>
        /// Follows the same stop-on-first-false sequence as protocolPanel_ApplyButtonClick but
        /// sends IR data for the six commands. The serial fields still come from protocolPanel, so
        /// its baud rate text must parse even in IR mode. The source selects and the power-off
        /// confirm repeat come from irPanel.
        /// </summary>
        void irPanel_ApplyButtonClick(object sender, EventArgs e)
        {
            ProjectorConfiguration projectorConfiguration = new ProjectorConfiguration();
            projectorConfiguration.controlType = ControlType;
            projectorConfiguration.modelName = ModelName;
            projectorConfiguration.baudrate = Convert.ToInt32(protocolPanel.Baudrate);
            projectorConfiguration.dataBits = protocolPanel.DataBits;
            projectorConfiguration.parityBit = protocolPanel.ParityBit;
            projectorConfiguration.stopBits = protocolPanel.StopBits;
            projectorConfiguration.sourceSelectForPC = irPanel.SourceSelectForPC;
            projectorConfiguration.sourceSelectForLaptop = irPanel.SourceSelectForLaptop;
            projectorConfiguration.sourceSelectForHDMI3 = irPanel.SourceSelectForHDMI3;
            projectorConfiguration.sourceSelectForVGA1 = irPanel.SourceSelectForVGA1;
            projectorConfiguration.sourceSelectForVGA2 = irPanel.SourceSelectForVGA2;
            projectorConfiguration.repeatForConfirmWhenIRPowerOff = irPanel.RepeatForConfirmWhenPowerOff;
            if (!remoteControl.SetProjectorConfiguration(projectorConfiguration))
                return;

            //PowerOn
            if (!remoteControl.SetIRData(ProjectorCommand.PowerOn, irPanel.PowerOnIRData))
            {
                return;
            }

            if (!remoteControl.SetIRData(ProjectorCommand.PowerOff, irPanel.PowerOffIRData))
            {
                return;
            }

            if (!remoteControl.SetIRData(ProjectorCommand.SelectSource1, irPanel.SelectSource1IRData))
            {
                return;
            }

            if (!remoteControl.SetIRData(ProjectorCommand.SelectSource2, irPanel.SelectSource2IRData))
            {
                return;
            }

            if (!remoteControl.SetIRData(ProjectorCommand.MuteOn, irPanel.MuteOnIRData))
            {
                return;
            }

            if (!remoteControl.SetIRData(ProjectorCommand.MuteOff, irPanel.MuteOffIRData))
            {
                return;
            }
            
            MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Information, "설정이 적용되었습니다.", MessageBoxImage.None, MessageBoxButton.OK);
        }
        #endregion //SubPanelEvent
        #endregion //EventHandler

        #region Utility
        /// <summary>
        /// Formats bytes as two-digit uppercase hex separated by single spaces, e.g. {0x0A, 0xFF}
        /// gives "0A FF"; both null and an empty array give an empty string.
        /// </summary>
        private string ConvertBytesToString(byte[] bytes)
        {
            if (bytes == null)
                return "";

            List<string> strList = new List<string>();
            foreach(byte bt in bytes)
            {
                strList.Add(System.String.Format("{0:X2}", bt));
            }

            return string.Join(" ", strList.ToArray());
        }

        /// <summary>
        /// Reverses ConvertBytesToString leniently: any token that is not valid hex, or is above
        /// FF, is skipped without error.
        /// </summary>
        private byte[] ConvertHexStringToBytes(string strHex)
        {
            List<byte> btList = new List<byte>();

            // Splitting on one space means doubled spaces create empty tokens; Convert.ToByte
            // rejects them and the catch skips them.
            string[] bytesString = strHex.Split(' ');

            foreach (string byteOfString in bytesString)
            {
                try
                {
                    btList.Add(Convert.ToByte(byteOfString, 16));
                }
                catch
                {
                }
            }

            //최소 2개 이상
            if(btList.Count % 2 != 0)
            {
                //투수(홀수) 바이트일 경우 마지막 바이트를 제거한다.
                btList.RemoveAt(btList.Count - 1);
            }

            // After any odd trailing byte is dropped the result has an even length; e.g. "0A FF 1"
            // parses to three bytes, loses the 0x01 and returns {0x0A, 0xFF}. A single byte
            // therefore becomes nothing, and an empty list, as from an empty string, returns null
            // rather than an empty array.
            if (btList.Count == 0)
                return null;
            else
                return btList.ToArray();
        }
        #endregion //Utility

        #region INotifyPropertyChanged 멤버
        /// <summary>
        /// Raised by NotifyPropertyChanged for ModelName and ControlType so that bindings made
        /// through the DataContext refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 프로퍼티 변경을 알리는 함수
        /// </summary>
        /// <param name="propertyName">값이 변경된 프로퍼티 명</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            // The null check is needed because no handler may be attached yet, for example before
            // the bindings are created.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
