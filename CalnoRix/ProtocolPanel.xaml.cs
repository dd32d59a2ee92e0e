/*
 * A user control for editing projector serial-port settings and six projector command strings.
 * Each command is shown in a CommandEditPanel child as space-separated tokens, in hex or ASCII
 * form depending on the shared Settings.systemSettings.ViewAsASCII flag. The string properties
 * convert text into the current view when set. The byte-array properties go to bytes through
 * ConvertCommandToBytes and come back through ConvertBytesToCommand plus the matching string
 * setter. Serial settings and source selections are plain fields that raise PropertyChanged for
 * XAML bindings. Test clicks from the children are re-raised as TestClick with the command kind
 * and its current bytes, and the Apply button is forwarded as ApplyButtonClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalnoRix.Languages;


namespace CalnoRix
{
    /// <summary>
    /// Interaction logic for ProtocolPanel.xaml
    /// </summary>
    public partial class ProtocolPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Handlers receive which projector command was tested and the bytes parsed from its edit
        /// panel at the moment of the click.
        /// </summary>
        public delegate void TestClickEventHandler(ProjectorCommand projectCommand, byte[] codes);

        /// <summary>
        /// Raised by each child panel's test handler, only when at least one subscriber is
        /// attached.
        /// </summary>
        public event TestClickEventHandler TestClick;
        public event EventHandler ApplyButtonClick;

        #region Private Properties

        private string _baudrate;
        private ProjectorDataBits _dataBits;
        private ProjectorParityBit _parityBit;
        private ProjectorStopBits _stopBits;
        private ProjectorSourceSelectForInputMode _sourceSelectForPC;
        private ProjectorSourceSelectForInputMode _sourceSelectForLaptop;
        private ProjectorSourceSelectForInputMode _sourceSelectForHDMI3;
        private ProjectorSourceSelectForInputMode _sourceSelectForVGA1;
        private ProjectorSourceSelectForInputMode _sourceSelectForVGA2;

        /// <summary>
        /// Baud rates offered to the combo box as strings; the chosen one is stored unchanged in
        /// Baudrate with no parsing or range check.
        /// </summary>
        private List<string> _baudrateCBItems = new List<string>
        {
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

        private List<string> _dataBitsCBItems = new List<string>
        {
            "8", 
            "9"
        };

        private List<string> _parityBitCBItems = new List<string>
        {
            "None", 
            "Even", 
            "Odd"
        };

        private List<string> _stopBitsCBItems = new List<string>
        {
            "1", 
            "2"
        };

        /// <summary>
        /// The Texts values are read once, when each ProtocolPanel instance is constructed.
        /// </summary>
        private List<string> _sourceSelectForInputModeCBItems = new List<string>
        {
            Texts.NotApplicable, 
            Texts.InputSelection1, 
            Texts.InputSelection2
        };

        #endregion

        #region Constructor
        public ProtocolPanel()
        {
            InitializeComponent();

            // Pointing DataContext at the control itself lets the XAML bind directly to the
            // CBItems lists and the setting properties below.
            this.DataContext = this;

            // Each child's TestClick is routed to its own handler so the handler can tag the bytes
            // with the matching ProjectorCommand value.
            powerOnCommandEditPanel.TestClick += powerOnCommandEditPanel_TestClick;
            powerOffCommandEditPanel.TestClick += powerOffCommandEditPanel_TestClick;
            selectSource1CommandEditPanel.TestClick += selectSource1CommandEditPanel_TestClick;
            selectSource2CommandEditPanel.TestClick += selectSource2CommandEditPanel_TestClick;
            muteOnCommandEditPanel.TestClick += muteOnCommandEditPanel_TestClick;
            muteOffCommandEditPanel.TestClick += muteOffCommandEditPanel_TestClick;
        }
        #endregion

        #region Public Properties

        public string PowerOnCommand
        {
            get
            {
                return powerOnCommandEditPanel.CommandText;
            }
            set
            {
                // The incoming value may be hex tokens or ASCII tokens, because both converters
                // accept either form; the shared flag picks which form the panel displays.
                if (Settings.systemSettings.ViewAsASCII)
                {
                    powerOnCommandEditPanel.CommandText = ConvertToASCII(value);
                }
                else
                {
                    powerOnCommandEditPanel.CommandText = ConvertToHex(value);
                }

            }
        }

        public string PowerOffCommand
        {
            get
            {
                return powerOffCommandEditPanel.CommandText;
            }
            set
            {
                if (Settings.systemSettings.ViewAsASCII)
                {
                    powerOffCommandEditPanel.CommandText = ConvertToASCII(value);
                }
                else
                {
                    powerOffCommandEditPanel.CommandText = ConvertToHex(value);
                }
            }
        }

        public string SelectSource1Command
        {
            get
            {
                return selectSource1CommandEditPanel.CommandText;
            }
            set
            {
                if (Settings.systemSettings.ViewAsASCII)
                {
                    selectSource1CommandEditPanel.CommandText = ConvertToASCII(value);
                }
                else
                {
                    selectSource1CommandEditPanel.CommandText = ConvertToHex(value);
                }
            }
        }

        public string SelectSource2Command
        {
            get
            {
                return selectSource2CommandEditPanel.CommandText;
            }
            set
            {
                if (Settings.systemSettings.ViewAsASCII)
                {
                    selectSource2CommandEditPanel.CommandText = ConvertToASCII(value);
                }
                else
                {
                    selectSource2CommandEditPanel.CommandText = ConvertToHex(value);
                }
            }
        }

        public string MuteOnCommand
        {
            get
            {
                return muteOnCommandEditPanel.CommandText;
            }
            set
            {
                if (Settings.systemSettings.ViewAsASCII)
                {
                    muteOnCommandEditPanel.CommandText = ConvertToASCII(value);
                }
                else
                {
                    muteOnCommandEditPanel.CommandText = ConvertToHex(value);
                }
            }
        }

        public string MuteOffCommand
        {
            get
            {
                return muteOffCommandEditPanel.CommandText;
            }
            set
            {
                if (Settings.systemSettings.ViewAsASCII)
                {
                    muteOffCommandEditPanel.CommandText = ConvertToASCII(value);
                }
                else
                {
                    muteOffCommandEditPanel.CommandText = ConvertToHex(value);
                }
            }
        }

        /// <summary>
        /// Reading parses whatever the panel currently shows, so edits not yet applied are
        /// included; writing formats the bytes as hex, then lets PowerOnCommand convert them for
        /// the current view.
        /// </summary>
        public byte[] PowerOnCommandCodes
        {
            get
            {
                return ConvertCommandToBytes(PowerOnCommand);
            }
            set
            {
                this.PowerOnCommand = ConvertBytesToCommand(value);
            }
        }

        public byte[] PowerOffCommandCodes
        {
            get
            {
                return ConvertCommandToBytes(PowerOffCommand);
            }
            set
            {
                this.PowerOffCommand = ConvertBytesToCommand(value);
            }
        }

        public byte[] SelectSource1CommandCodes
        {
            get
            {
                return ConvertCommandToBytes(SelectSource1Command);
            }
            set
            {
                this.SelectSource1Command = ConvertBytesToCommand(value);
            }
        }

        public byte[] SelectSource2CommandCodes
        {
            get
            {
                return ConvertCommandToBytes(SelectSource2Command);
            }
            set
            {
                this.SelectSource2Command = ConvertBytesToCommand(value);
            }
        }

        public byte[] MuteOnCommandCodes
        {
            get
            {
                return ConvertCommandToBytes(MuteOnCommand);
            }
            set
            {
                MuteOnCommand = ConvertBytesToCommand(value);
            }
        }

        public byte[] MuteOffCommandCodes
        {
            get
            {
                return ConvertCommandToBytes(MuteOffCommand);
            }
            set
            {
                MuteOffCommand = ConvertBytesToCommand(value);
            }
        }


        /// <summary>
        /// The flag is stored in the shared Settings.systemSettings object rather than in this
        /// control, so it carries over to anything else reading that setting.
        /// </summary>
        public bool ViewAsASCII
        {
            get
            {
                return Settings.systemSettings.ViewAsASCII;
            }

            set
            {
                // The setting must be updated before ApplyViewAsASCII runs, because the command
                // setters it calls read this flag to choose the conversion.
                Settings.systemSettings.ViewAsASCII = value;
                ApplyViewAsASCII();
                NotifyPropertyChanged("ViewAsASCII");
            }
        }


        public List<string> BaudrateCBItems
        {
            get { return _baudrateCBItems; }
        }

        public List<string> DataBitsCBItems
        {
            get { return _dataBitsCBItems; }
        }

        public List<string> ParityBitCBItems
        {
            get { return _parityBitCBItems; }
        }

        public List<string> StopBitsCBItems
        {
            get { return _stopBitsCBItems; }
        }

        public List<string> SourceSelectForInputModeCBItems
        {
            get { return _sourceSelectForInputModeCBItems; }
        }

        /// <summary>
        /// Every set raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public string Baudrate
        {
            get { return _baudrate; }
            set
            {
                _baudrate = value;
                NotifyPropertyChanged("Baudrate");
            }
        }

        public ProjectorDataBits DataBits
        {
            get { return _dataBits; }
            set
            {
                _dataBits = value;
                NotifyPropertyChanged("DataBits");
            }
        }

        public ProjectorParityBit ParityBit
        {
            get { return _parityBit; }
            set
            {
                _parityBit = value;
                NotifyPropertyChanged("ParityBit");
            }
        }

        public ProjectorStopBits StopBits
        {
            get { return _stopBits; }
            set
            {
                _stopBits = value;
                NotifyPropertyChanged("StopBits");
            }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForPC
        {
            get { return _sourceSelectForPC; }
            set
            {
                _sourceSelectForPC = value;
                NotifyPropertyChanged("SourceSelectForPC");
            }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForLaptop
        {
            get { return _sourceSelectForLaptop; }
            set
            {
                _sourceSelectForLaptop = value;
                NotifyPropertyChanged("SourceSelectForLaptop");
            }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForHDMI3
        {
            get { return _sourceSelectForHDMI3; }
            set
            {
                _sourceSelectForHDMI3 = value;
                NotifyPropertyChanged("SourceSelectForHDMI3");
            }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForVGA1
        {
            get { return _sourceSelectForVGA1; }
            set
            {
                _sourceSelectForVGA1 = value;
                NotifyPropertyChanged("SourceSelectForVGA1");
            }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForVGA2
        {
            get { return _sourceSelectForVGA2; }
            set
            {
                _sourceSelectForVGA2 = value;
                NotifyPropertyChanged("SourceSelectForVGA2");
            }
        }


        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name so bindings refresh; it does nothing
        /// when there are no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The sender is ignored; the panel is identified by which handler runs, and the bytes are
        /// re-parsed from the current text on every click.
        /// </summary>
        void powerOnCommandEditPanel_TestClick(CommandEditPanel sender)
        {
            if (TestClick != null)
            {
                TestClick(ProjectorCommand.PowerOn, this.PowerOnCommandCodes);
            }
        }

        void powerOffCommandEditPanel_TestClick(CommandEditPanel sender)
        {
            if (TestClick != null)
            {
                TestClick(ProjectorCommand.PowerOff, this.PowerOffCommandCodes);
            }
        }

        void selectSource1CommandEditPanel_TestClick(CommandEditPanel sender)
        {
            if (TestClick != null)
            {
                TestClick(ProjectorCommand.SelectSource1, this.SelectSource1CommandCodes);
            }
        }

        void selectSource2CommandEditPanel_TestClick(CommandEditPanel sender)
        {
            if (TestClick != null)
            {
                TestClick(ProjectorCommand.SelectSource2, this.SelectSource2CommandCodes);
            }
        }

        void muteOnCommandEditPanel_TestClick(CommandEditPanel sender)
        {
            if (TestClick != null)
            {
                TestClick(ProjectorCommand.MuteOn, this.MuteOnCommandCodes);
            }
        }

        void muteOffCommandEditPanel_TestClick(CommandEditPanel sender)
        {
            if (TestClick != null)
            {
                TestClick(ProjectorCommand.MuteOff, this.MuteOffCommandCodes);
            }
        }

        /// <summary>
        /// Forwards the routed event args to subscribers as plain EventArgs, with this control as
        /// the sender.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            if (ApplyButtonClick != null)
            {
                ApplyButtonClick(this, e);
            }
        }

        // Update the protocol in command field of the panel when view as ASCII mode selected.
        private void ApplyViewAsASCII()
        {
            // Each line reads the panel's current text and writes it back through the property
            // setter, which re-renders it in whichever view the flag now selects.
            this.PowerOnCommand = powerOnCommandEditPanel.CommandText;
            this.PowerOffCommand = powerOffCommandEditPanel.CommandText;
            this.SelectSource1Command = selectSource1CommandEditPanel.CommandText;
            this.SelectSource2Command = selectSource2CommandEditPanel.CommandText;
            this.MuteOnCommand = muteOnCommandEditPanel.CommandText;
            this.MuteOffCommand = muteOffCommandEditPanel.CommandText;
        }

        // convert attribute text to Hex
        private string ConvertToHex(string text)
        {
            // A null command becomes an empty string, so a null passed to a command setter clears
            // the panel.
            if (text == null)
            {
                return "";
            }

            // Splitting on single spaces keeps empty tokens when spaces repeat; those tokens match
            // neither length branch and are dropped, as are any tokens longer than two characters.
            string[] commandBytes = text.Split(' ');
            List<string> bytes = new List<string>();
            foreach (string b in commandBytes)
            {
                if (b.Length == 1)
                {
                    // A one-character token is treated as a literal character; casting to byte
                    // keeps the low 8 bits, e.g. "A" becomes 0x41, giving "41".
                    bytes.Add(((byte)b[0]).ToString("X2"));
                }
                else if (b.Length == 2)
                {
                    string hex = b.ToUpper();

                    // The names SP, LF and CR produced by ConvertToASCII are mapped back to their
                    // codes before hex parsing is tried, since none of them parse as hex.
                    if (hex == "SP")
                    {
                        bytes.Add("20");
                    }
                    else if (hex == "LF")
                    {
                        bytes.Add("0A");
                    }
                    else if (hex == "CR")
                    {
                        bytes.Add("0D");
                    }
                    else
                    {
                        byte code;
                        try
                        { 
                            // A two-character token that is not valid hex, such as "ZZ", throws
                            // here and is emitted as "00".
                            code = Convert.ToByte(hex,16);
                        }
                        catch
                        {
                            code = 0;
                        }
                        bytes.Add(code.ToString("X2"));
                    }
                }
            }
            // The result is always uppercase two-digit hex tokens separated by single spaces, e.g.
            // "A cr 1f" gives "41 0D 1F".
            return string.Join(" ", bytes.ToArray());
        }

        // convert attribute text to ASCII
        private string ConvertToASCII(string text)
        {
            if (text == null)
            {
                return "";
            }

            string[] commandBytes = text.Split(' ');
            List<string> bytes = new List<string>();
            foreach (string b in commandBytes)
            {
                // One-character tokens pass through unchanged, so text already in ASCII form keeps
                // its literal characters.
                if (b.Length == 1)
                {
                    bytes.Add(b);
                }
                else if (b.Length == 2)
                {
                    string hex = b.ToUpper();

                    // Spaces, line feeds and carriage returns get names, because a literal space
                    // would be lost in the space-separated token list and control codes do not
                    // display.
                    if (hex == "20")
                    {
                        bytes.Add("SP");
                    }
                    else if (hex == "0A")
                    {
                        bytes.Add("LF");
                    }
                    else if (hex == "0D")
                    {
                        bytes.Add("CR");
                    }
                    else
                    {
                        byte code;
                        try
                        {
                            // An unparsable two-character token becomes 0, which the range check
                            // below shows as "00".
                            code = Convert.ToByte(hex, 16);
                        }
                        catch
                        {
                            code = 0;
                        }

                        // Only codes 0x21 to 0x7E become characters; 0x20 was already named SP,
                        // and values like 0x00 or 0x7F stay as hex, e.g. "41 20 7f" gives "A SP
                        // 7F".
                        if (code > 0x20 && code < 127)
                        {
                            bytes.Add(((char)code).ToString());
                        }
                        else
                        {
                            bytes.Add(code.ToString("X2"));
                        }
                    }
                }
            }
            return string.Join(" ", bytes.ToArray());
        }

        /// <summary>
        /// Turns a command in either view into raw bytes; a null or empty command yields an empty
        /// array.
        /// </summary>
        private byte[] ConvertCommandToBytes(String command)
        {
            List<byte> codes = new List<byte>();
            // Running the text through ConvertToHex first turns either view into uniform hex
            // tokens, and RemoveEmptyEntries keeps an empty result from producing a stray token.
            string[] commandBytes = ConvertToHex(command).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string b in commandBytes)
            {
                byte code;
                try
                {
                    // Each token is two hex digits written by ConvertToHex, e.g. "A CR" becomes
                    // "41 0D" and then the bytes 0x41, 0x0D.
                    code = Convert.ToByte(b, 16);
                }
                catch
                {
                    code = 0;
                }
                codes.Add(code);
            }
            return codes.ToArray();
        }

        /// <summary>
        /// Produces hex-view text from bytes; a null or empty array gives an empty string, which
        /// clears the panel when passed to a command setter.
        /// </summary>
        private String ConvertBytesToCommand(byte[] bytes)
        {
            List<string> characters = new List<string>();
            if (bytes != null)
            {
                foreach (var b in bytes)
                {
                    // Each byte becomes two uppercase hex digits, e.g. { 0x02, 0xAB } gives "02
                    // AB".
                    characters.Add(b.ToString("X2"));
                }
            }
            return string.Join(" ", characters.ToArray());
        }
    }
}
