/*
 * Hosts six IR edit panels, one per projector command (power on/off, two source selections, mute
 * on/off), and holds the learned IR bytes for each, plus per-input source selections and a
 * power-off repeat flag. The constructor wires each panel's learn, delete and test clicks to
 * handlers. Learn and test handlers turn the click into a ProjectorCommand and raise this
 * control's own LearningClick or TestClick; delete handlers clear the stored bytes. The host
 * supplies data through the byte-array properties, whose setters refresh the matching panel's
 * status display, while the other settings raise PropertyChanged for bindings. The Apply button is
 * forwarded as ApplyButtonClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CalnoRix.Languages;

namespace CalnoRix
{
    /// <summary>
    /// IRPanel.xaml 的交互逻辑
    /// </summary>
    public partial class IRPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a panel's learn button is clicked. Only the command is passed, so learned
        /// bytes reach this control only if a subscriber sets the matching data property.
        /// </summary>
        public delegate void LearningClickEventHandler(ProjectorCommand projectCommand);
        public event LearningClickEventHandler LearningClick;
        /// <summary>
        /// Raised from a panel's test button with the command and its currently stored bytes, which
        /// may be null or empty when nothing has been learned.
        /// </summary>
        public delegate void TestClickEventHandler(ProjectorCommand projectCommand, byte[] data);
        public event TestClickEventHandler TestClick;
        /// <summary>
        /// Raised by the Apply button with this control as sender and the button's routed event
        /// args.
        /// </summary>
        public event EventHandler ApplyButtonClick;

        /// <summary>
        /// Learned IR code for each command, null until set; a null or zero-length array both count
        /// as no data.
        /// </summary>
        private byte[] _powerOnIRData = null;
        private byte[] _powerOffIRData = null;
        private byte[] _selectSource1IRData = null;
        private byte[] _selectSource2IRData = null;
        private byte[] _muteOnIRData = null;
        private byte[] _muteOffIRData = null;
        private bool _repeatForConfirmWhenPowerOff = false;

        /// <summary>
        /// Per-input source choices; each holds the enum's default value until set.
        /// </summary>
        private ProjectorSourceSelectForInputMode _sourceSelectForPC;
        private ProjectorSourceSelectForInputMode _sourceSelectForLaptop;
        private ProjectorSourceSelectForInputMode _sourceSelectForHDMI3;
        private ProjectorSourceSelectForInputMode _sourceSelectForVGA1;
        private ProjectorSourceSelectForInputMode _sourceSelectForVGA2;

        /// <summary>
        /// Combo box choices built once per instance from the localized Texts at construction; the
        /// list keeps the strings read at that moment.
        /// </summary>
        private List<string> _sourceSelectForInputModeCBItems = new List<string>() {
                                                                                      Texts.NotApplicable,
                                                                                      Texts.InputSelection1,
                                                                                      Texts.InputSelection2,
                                                                                  };

        public IRPanel()
        {
            // Must run before the subscriptions below, because it creates the named edit panels
            // they attach to.
            InitializeComponent();

            // Any binding in the markup without its own source resolves against this control's
            // properties.
            this.DataContext = this;

            // Each panel gets its own handler per click type, so the handler, not the sender,
            // decides which command or data slot is affected.
            this.powerOnIREditPanel.LearningClick += powerOnIREditPanel_LearningClick;
            this.powerOffIREditPanel.LearningClick += powerOffIREditPanel_LearningClick;
            this.selectSource1IREditPanel.LearningClick += selectSource1IREditPanel_LearningClick;
            this.selectSource2IREditPanel.LearningClick += selectSource2IREditPanel_LearningClick;
            this.muteOnIREditPanel.LearningClick += muteOnIREditPanel_LearningClick;
            this.muteOffIREditPanel.LearningClick += muteOffIREditPanel_LearningClick;

            this.powerOnIREditPanel.DeleteDataClick += powerOnIREditPanel_DeleteDataClick;
            this.powerOffIREditPanel.DeleteDataClick += powerOffIREditPanel_DeleteDataClick;
            this.selectSource1IREditPanel.DeleteDataClick += selectSource1IREditPanel_DeleteDataClick;
            this.selectSource2IREditPanel.DeleteDataClick += selectSource2IREditPanel_DeleteDataClick;
            this.muteOnIREditPanel.DeleteDataClick += muteOnIREditPanel_DeleteDataClick;
            this.muteOffIREditPanel.DeleteDataClick += muteOffIREditPanel_DeleteDataClick;

            this.powerOnIREditPanel.TestClick += powerOnIREditPanel_TestClick;
            this.powerOffIREditPanel.TestClick += powerOffIREditPanel_TestClick;
            this.selectSource1IREditPanel.TestClick += selectSource1IREditPanel_TestClick;
            this.selectSource2IREditPanel.TestClick += selectSource2IREditPanel_TestClick;
            this.muteOnIREditPanel.TestClick += muteOnIREditPanel_TestClick;
            this.muteOffIREditPanel.TestClick += muteOffIREditPanel_TestClick;
        }

        /// <summary>
        /// The setter stores the bytes and shows either a dark green data-exists status or a
        /// transparent no-data status on the power-on panel; it raises no PropertyChanged.
        /// </summary>
        public byte[] PowerOnIRData
        {
            get { return _powerOnIRData; }
            set
            {
                _powerOnIRData = value;
                // Null and an empty array are both shown as no data; e.g. new byte[0] gives the
                // Transparent brush and NoData text.
                if (_powerOnIRData != null && _powerOnIRData.Length > 0)
                {
                    this.powerOnIREditPanel.DataStatusBrush = System.Windows.Media.Brushes.DarkGreen;
                    this.powerOnIREditPanel.DataStatusText = Texts.DataExist;
                }
                else
                {
                    this.powerOnIREditPanel.DataStatusBrush = System.Windows.Media.Brushes.Transparent;
                    this.powerOnIREditPanel.DataStatusText = Texts.NoData;
                }
            }
        }

        public byte[] PowerOffIRData
        {
            get { return _powerOffIRData; }
            set
            {
                _powerOffIRData = value;
                // Passes true to the panel only for a non-null, non-empty array; the other data
                // setters below follow the same pattern for their own panels.
                this.powerOffIREditPanel.SetDataExist(_powerOffIRData != null && _powerOffIRData.Length > 0);
            }
        }

        public byte[] SelectSource1IRData
        {
            get { return _selectSource1IRData; }
            set
            {
                _selectSource1IRData = value;
                this.selectSource1IREditPanel.SetDataExist(_selectSource1IRData != null && _selectSource1IRData.Length > 0);
            }
        }

        public byte[] SelectSource2IRData
        {
            get { return _selectSource2IRData; }
            set
            {
                _selectSource2IRData = value;
                this.selectSource2IREditPanel.SetDataExist(_selectSource2IRData != null && _selectSource2IRData.Length > 0);
            }
        }

        public byte[] MuteOnIRData
        {
            get { return _muteOnIRData; }
            set
            {
                _muteOnIRData = value;
                this.muteOnIREditPanel.SetDataExist(_muteOnIRData != null && _muteOnIRData.Length > 0);
            }
        }

        public byte[] MuteOffIRData
        {
            get { return _muteOffIRData; }
            set
            {
                _muteOffIRData = value;
                this.muteOffIREditPanel.SetDataExist(_muteOffIRData != null && _muteOffIRData.Length > 0);
            }
        }

        public bool RepeatForConfirmWhenPowerOff
        {
            get { return _repeatForConfirmWhenPowerOff; }
            set
            {
                _repeatForConfirmWhenPowerOff = value;
                // Raised on every set, even when the value is unchanged.
                NotifyPropertyChanged("RepeatForConfirmWhenPowerOff");
            }
        }


        /// <summary>
        /// Read-only; returns the same list instance each time.
        /// </summary>
        public List<string> SourceSelectForInputModeCBItems
        {
            get
            {
                return _sourceSelectForInputModeCBItems;
            }
        }

        /// <summary>
        /// Each source-selection setter stores the value and notifies with the property's literal
        /// name, so renaming a property means updating that string too.
        /// </summary>
        public ProjectorSourceSelectForInputMode SourceSelectForPC
        {
            get { return _sourceSelectForPC; }
            set { _sourceSelectForPC = value; NotifyPropertyChanged("SourceSelectForPC"); }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForLaptop
        {
            get { return _sourceSelectForLaptop; }
            set { _sourceSelectForLaptop = value; NotifyPropertyChanged("SourceSelectForLaptop"); }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForHDMI3
        {
            get { return _sourceSelectForHDMI3; }
            set { _sourceSelectForHDMI3 = value; NotifyPropertyChanged("SourceSelectForHDMI3"); }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForVGA1
        {
            get { return _sourceSelectForVGA1; }
            set { _sourceSelectForVGA1 = value; NotifyPropertyChanged("SourceSelectForVGA1"); }
        }

        public ProjectorSourceSelectForInputMode SourceSelectForVGA2
        {
            get { return _sourceSelectForVGA2; }
            set { _sourceSelectForVGA2 = value; NotifyPropertyChanged("SourceSelectForVGA2"); }
        }

        /// <summary>
        /// Raised by the source-selection and repeat-flag setters; the IR data setters do not raise
        /// it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(string propertyName)
        {
            // The event is null when nothing has subscribed, so the call is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Events Handling

        /// <summary>
        /// Clears all six commands through the properties rather than the fields, so every panel's
        /// status display is reset as well.
        /// </summary>
        private void DeleteAllDataButton_Click(object sender, RoutedEventArgs e)
        {
            this.PowerOnIRData = null;
            this.PowerOffIRData = null;
            this.SelectSource1IRData = null;
            this.SelectSource2IRData = null;
            this.MuteOnIRData = null;
            this.MuteOffIRData = null;
        }

        /// <summary>
        /// Forwards a power-on learn request; the sender is ignored, and nothing happens when
        /// LearningClick has no subscribers. The other learn handlers differ only in the command.
        /// </summary>
        void powerOnIREditPanel_LearningClick(IREditPanel sender)
        {
            if (LearningClick != null)
            {
                LearningClick(ProjectorCommand.PowerOn);
            }
        }

        void powerOffIREditPanel_LearningClick(IREditPanel sender)
        {
            if (LearningClick != null)
            {
                LearningClick(ProjectorCommand.PowerOff);
            }
        }

        void selectSource1IREditPanel_LearningClick(IREditPanel sender)
        {
            if (LearningClick != null)
            {
                LearningClick(ProjectorCommand.SelectSource1);
            }
        }

        void selectSource2IREditPanel_LearningClick(IREditPanel sender)
        {
            if (LearningClick != null)
            {
                LearningClick(ProjectorCommand.SelectSource2);
            }
        }

        void muteOnIREditPanel_LearningClick(IREditPanel sender)
        {
            if (LearningClick != null)
            {
                LearningClick(ProjectorCommand.MuteOn);
            }
        }

        void muteOffIREditPanel_LearningClick(IREditPanel sender)
        {
            if (LearningClick != null)
            {
                LearningClick(ProjectorCommand.MuteOff);
            }
        }

        /// <summary>
        /// Each delete handler nulls one slot through its property, which also resets that panel's
        /// status.
        /// </summary>
        void powerOnIREditPanel_DeleteDataClick(IREditPanel sender)
        {
            this.PowerOnIRData = null;
        }

        void powerOffIREditPanel_DeleteDataClick(IREditPanel sender)
        {
            this.PowerOffIRData = null;
        }

        void selectSource1IREditPanel_DeleteDataClick(IREditPanel sender)
        {
            this.SelectSource1IRData = null;
        }

        void selectSource2IREditPanel_DeleteDataClick(IREditPanel sender)
        {
            this.SelectSource2IRData = null;
        }

        void muteOnIREditPanel_DeleteDataClick(IREditPanel sender)
        {
            this.MuteOnIRData = null;
        }

        void muteOffIREditPanel_DeleteDataClick(IREditPanel sender)
        {
            this.MuteOffIRData = null;
        }



        /// <summary>
        /// Test handlers read the data through the property at click time, so the subscriber
        /// receives whatever is stored then, possibly null.
        /// </summary>
        void powerOnIREditPanel_TestClick(IREditPanel sender)
        {
            if (this.TestClick != null)
            {
                this.TestClick(ProjectorCommand.PowerOn, this.PowerOnIRData);
            }
        }

        void powerOffIREditPanel_TestClick(IREditPanel sender)
        {
            if (this.TestClick != null)
            {
                this.TestClick(ProjectorCommand.PowerOff, this.PowerOffIRData);
            }
        }

        void selectSource1IREditPanel_TestClick(IREditPanel sender)
        {
            if (this.TestClick != null)
            {
                this.TestClick(ProjectorCommand.SelectSource1, this.SelectSource1IRData);
            }
        }

        void selectSource2IREditPanel_TestClick(IREditPanel sender)
        {
            if (this.TestClick != null)
            {
                this.TestClick(ProjectorCommand.SelectSource2, this.SelectSource2IRData);
            }
        }

        void muteOnIREditPanel_TestClick(IREditPanel sender)
        {
            if (this.TestClick != null)
            {
                this.TestClick(ProjectorCommand.MuteOn, this.MuteOnIRData);
            }
        }

        void muteOffIREditPanel_TestClick(IREditPanel sender)
        {
            if (this.TestClick != null)
            {
                this.TestClick(ProjectorCommand.MuteOff, this.MuteOffIRData);
            }
        }

        /// <summary>
        /// Re-raises the click as ApplyButtonClick with this control, not the button, as sender.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            if (ApplyButtonClick != null)
            {
                ApplyButtonClick(this, e);
            }
        }
        #endregion
    }
}
