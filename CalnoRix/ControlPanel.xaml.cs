/*
 * Main control page. It binds the device's input selection, projector and AV player selection, and
 * volume and mute for four channels to its own properties, and sends each user change to the
 * remote control. Status reports arrive through StatusChanged and are written into the backing
 * fields on the UI thread before change notifications, so the displayed values refresh without
 * being sent back. Buttons pass the enum value in their Tag to the matching remote-control
 * command, and power on or off is sent only after the user confirms with OK.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CalnoRix
{
    /// <summary>
    /// Interaction logic for ControlPanel.xaml
    /// </summary>
    public partial class ControlPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Every setter calls this without a null check, so SetRemoteControl must run before any
        /// binding writes a value.
        /// </summary>
        JALRATRARemoteControl remoteControl;

        /// <summary>
        /// These stay at -1 until the first status arrives. The selection setters compare against
        /// them to skip sending an unchanged value.
        /// </summary>
        int _inputSelection = -1;
        int _selectedProjector = -1;
        int _selectedAVPlayer = -1;

        /// <summary>
        /// The volume and mute setters, unlike the selections, send on every write, even when the
        /// value is the same as before.
        /// </summary>
        byte _gooseneckVolume;
        bool _isGooseneckMuted;
        byte _mic1Volume;
        bool _isMic1Muted;
        byte _mic2Volume;
        bool _isMic2Muted;
        byte _hdmiLineVolume;
        bool _isHDMILineMuted;

        public ControlPanel()
        {
            InitializeComponent();

            this.DataContext = this;
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;

            this.remoteControl.StatusChanged += remoteControl_StatusChanged;
        }

        #region Properties

        public int InputSelection
        {
            get { return _inputSelection; }
            set
            {
                // A repeated value is not sent again: selecting input 2 twice sends once. The
                // notification is raised either way, so the binding rereads the field.
                if (_inputSelection != value)
                {
                    _inputSelection = value;
                    remoteControl.SetInputSelection(value);
                }
                NotifyPropertyChanged("InputSelection");
            }
        }

        public int SelectedProjector
        {
            get { return _selectedProjector; }
            set
            {
                // Same rule as InputSelection: the projector index goes out only when it differs
                // from the stored one.
                if (_selectedProjector != value)
                {
                    _selectedProjector = value;
                    remoteControl.SelectProjector(value);
                }
                NotifyPropertyChanged("SelectedProjector");
            }
        }

        public int SelectedAVPlayer
        {
            get { return _selectedAVPlayer; }
            set
            {
                // Same rule again for the AV player index.
                if (_selectedAVPlayer != value)
                {
                    _selectedAVPlayer = value;
                    remoteControl.SelectAVPlayer(value);
                }
                NotifyPropertyChanged("SelectedAVPlayer");
            }
        }

        public byte GooseneckVolume
        {
            get { return _gooseneckVolume; }
            set
            {
                // Every set sends, so writing the same volume twice sends it twice.
                _gooseneckVolume = value;
                remoteControl.SetGooseneckVolume(value);
                NotifyPropertyChanged("GooseneckVolume");
            }
        }

        public bool IsGooseneckMuted
        {
            get { return _isGooseneckMuted; }
            set
            {
                _isGooseneckMuted = value;
                remoteControl.SetGooseneckMute(value);
                NotifyPropertyChanged("IsGooseneckMuted");
            }
        }

        public byte Mic1Volume
        {
            get { return _mic1Volume; }
            set
            {
                _mic1Volume = value;
                remoteControl.SetMic1Volume(value);
                NotifyPropertyChanged("Mic1Volume");
            }
        }

        public bool IsMic1Muted
        {
            get { return _isMic1Muted; }
            set
            {
                _isMic1Muted = value;
                remoteControl.SetMic1Mute(value);
                NotifyPropertyChanged("IsMic1Muted");
            }
        }

        public byte Mic2Volume
        {
            get { return _mic2Volume; }
            set
            {
                _mic2Volume = value;
                remoteControl.SetMic2Volume(value);
                NotifyPropertyChanged("Mic2Volume");
            }
        }

        public bool IsMic2Muted
        {
            get { return _isMic2Muted; }
            set
            {
                _isMic2Muted = value;
                remoteControl.SetMic2Mute(value);
                NotifyPropertyChanged("IsMic2Muted");
            }
        }

        public byte HDMILineVolume
        {
            get { return _hdmiLineVolume; }
            set
            {
                _hdmiLineVolume = value;
                remoteControl.SetHDMILineVolume(value);
                NotifyPropertyChanged("HDMILineVolume");
            }
        }

        public bool IsHDMILineMuted
        {
            get { return _isHDMILineMuted; }
            set
            {
                _isHDMILineMuted = value;
                remoteControl.SetHDMILineMute(value);
                NotifyPropertyChanged("IsHDMILineMuted");
            }
        }

        #endregion Properties

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // 장비가 알려 온 상태를 표시만 한다. (장비로 다시 보내지 않음)
        void remoteControl_StatusChanged(JALRATRARemoteControl sender, ZALBEFENStatus status)
        {
            // Status can arrive on a non-UI thread. The fields are changed on the dispatcher so
            // the bindings read them on the UI thread.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // After this, a selection setter sends only if the user picks a value different
                // from the one just reported. For example, reported input 1 followed by a user
                // choice of 1 sends nothing.
                _inputSelection = status.inputSelection;
                _selectedProjector = status.indexSelectedProjector;
                _selectedAVPlayer = status.indexSelectedAVPlayer;

                _gooseneckVolume = status.volumeGooseneck;
                _isGooseneckMuted = status.muteGooseneck;
                _mic1Volume = status.volumeMic1;
                _isMic1Muted = status.muteMic1;
                _mic2Volume = status.volumeMic2;
                _isMic2Muted = status.muteMic2;
                _hdmiLineVolume = status.volumeHDMILine;
                _isHDMILineMuted = status.muteHDMILine;

                // All eleven properties are notified, since any of them may have changed in one
                // report.
                NotifyPropertyChanged("InputSelection");
                NotifyPropertyChanged("SelectedProjector");
                NotifyPropertyChanged("SelectedAVPlayer");
                NotifyPropertyChanged("GooseneckVolume");
                NotifyPropertyChanged("IsGooseneckMuted");
                NotifyPropertyChanged("Mic1Volume");
                NotifyPropertyChanged("IsMic1Muted");
                NotifyPropertyChanged("Mic2Volume");
                NotifyPropertyChanged("IsMic2Muted");
                NotifyPropertyChanged("HDMILineVolume");
                NotifyPropertyChanged("IsHDMILineMuted");
            }));
        }

        void ProjectorControlButton_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves every projector button. The Tag must hold a ProjectorCommand, or
            // the cast throws.
            remoteControl.ControlProjector((ProjectorCommand)((Button)sender).Tag);
        }

        void AVPlayerControlButton_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, with an AVPlayerControl value in the Tag.
            remoteControl.ControlAVPlayer((AVPlayerControl)((Button)sender).Tag);
        }

        void ScreenButton_Click(object sender, RoutedEventArgs e)
        {
            // Screen and elevator buttons both carry a LifterAction in their Tag and differ only
            // in the command they call.
            remoteControl.TurnScreen((LifterAction)((Button)sender).Tag);
        }

        void ElevatorButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnElevator((LifterAction)((Button)sender).Tag);
        }

        void LightOnButton_Click(object sender, RoutedEventArgs e)
        {
            // The light keeps no state here: on and off are separate buttons sending true or
            // false.
            remoteControl.TurnLight(true);
        }

        void LightOffButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnLight(false);
        }

        void PowerOnButton_Click(object sender, RoutedEventArgs e)
        {
            // Power is sent only when the user picks OK. Cancel or closing the box sends nothing.
            if (MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Confirm, "전원이 켜집니다.", MessageBoxImage.Information, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                this.remoteControl.SendPowerControl(true);
        }

        void PowerOffButton_Click(object sender, RoutedEventArgs e)
        {
            // Same confirmation for power off, which sends false.
            if (MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Confirm, "전원이 꺼집니다.", MessageBoxImage.Information, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                this.remoteControl.SendPowerControl(false);
        }
    }
}
