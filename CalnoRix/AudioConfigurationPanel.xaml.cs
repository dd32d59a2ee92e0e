/*
 * Shows and edits the per-source audio settings of the connected controller. SetRemoteControl
 * subscribes to status updates, and SetForControllerModel fills the source list from the enum for
 * the controller model and selects the first entry. Each incoming status array is stored, and the
 * selected entry is copied into the bound fields. The setters for volume, bass, middle, treble,
 * default volume and mute store the value, notify the binding and, once a status array exists and
 * the index is in range, send it for the selected source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CalnoRix
{
    /// <summary>
    /// Interaction logic for AudioConfigurationPanel.xaml
    /// </summary>
    public partial class AudioConfigurationPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// SetForControllerModel reads this without a null check, so SetRemoteControl must be
        /// called first. The setters reach it only after a status array has arrived through its
        /// event.
        /// </summary>
        JALRATRARemoteControl remoteControl;

        // 장비가 보내온 오디오 소스별 상태 (JALRATRARemoteControl 이 보관하는 배열)
        AudioStatus[] audioStatus;

        List<string> _audioSourceLBItems = new List<string>();
        /// <summary>
        /// -1 means no source is selected. IsAudioSourceSelected rejects it, so nothing is shown or
        /// sent until SetForControllerModel sets 0.
        /// </summary>
        int _selectedAudioSourceIndex = -1;

        byte _volume;
        byte _bass;
        byte _middle;
        byte _treble;
        /// <summary>
        /// The flag and the default volume travel together in one SetAudioDefaultVolume call, so
        /// each of those two setters sends the other's stored value alongside its own.
        /// </summary>
        bool _usesDefaultVolume;
        byte _defaultVolume;
        bool _mute;

        public AudioConfigurationPanel()
        {
            InitializeComponent();

            this.DataContext = this;
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;

            // Status arrays arrive through this event and are applied on the UI thread.
            this.remoteControl.AudioStatusChanged += remoteControl_AudioStatusChanged;
        }

        public void SetForControllerModel()
        {
            Type audioSourceType;

            // Each model has its own source enum. Any model not matched here falls back to the
            // ZALBEFEN_1000 sources.
            if (remoteControl.ControllerModel == ControllerModel.ZALBEFEN_2000)
                audioSourceType = typeof(AudioSource_ZALBEFEN_2000);
            else if (remoteControl.ControllerModel == ControllerModel.RLC_3000)
                audioSourceType = typeof(AudioSource_RLC_3000);
            else if (remoteControl.ControllerModel == ControllerModel.BLED_SW86)
                audioSourceType = typeof(AudioSource_BLED_SW86);
            else
                audioSourceType = typeof(AudioSource_ZALBEFEN_1000);

            // The list is replaced before the index is set. Setting index 0 also runs
            // ShowAudioStatus, which shows entry 0 at once if a status array is already stored.
            // The position of a name in this list is the source number later sent to the remote
            // control.
            this.AudioSourceLBItems = new List<string>(Enum.GetNames(audioSourceType));
            this.SelectedAudioSourceIndex = 0;
        }

        public List<string> AudioSourceLBItems
        {
            get { return _audioSourceLBItems; }
            set
            {
                _audioSourceLBItems = value;
                NotifyPropertyChanged("AudioSourceLBItems");
            }
        }

        public int SelectedAudioSourceIndex
        {
            get { return _selectedAudioSourceIndex; }
            set
            {
                _selectedAudioSourceIndex = value;
                NotifyPropertyChanged("SelectedAudioSourceIndex");

                // Changing the selection only refreshes the displayed values from the stored
                // status and sends nothing to the device.
                ShowAudioStatus();
            }
        }

        public byte Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                NotifyPropertyChanged("Volume");

                // Before the first status array arrives, or while the index is outside the list,
                // the field and binding still change but nothing is sent.
                if (IsAudioSourceSelected)
                    remoteControl.SetAudioVolume(_selectedAudioSourceIndex, value);
            }
        }

        public byte Bass
        {
            get { return _bass; }
            set
            {
                _bass = value;
                NotifyPropertyChanged("Bass");

                if (IsAudioSourceSelected)
                    remoteControl.SetAudioBass(_selectedAudioSourceIndex, value);
            }
        }

        public byte Middle
        {
            get { return _middle; }
            set
            {
                _middle = value;
                NotifyPropertyChanged("Middle");

                if (IsAudioSourceSelected)
                    remoteControl.SetAudioMiddle(_selectedAudioSourceIndex, value);
            }
        }

        public byte Treble
        {
            get { return _treble; }
            set
            {
                _treble = value;
                NotifyPropertyChanged("Treble");

                if (IsAudioSourceSelected)
                    remoteControl.SetAudioTreble(_selectedAudioSourceIndex, value);
            }
        }

        public bool UsesDefaultVolume
        {
            get { return _usesDefaultVolume; }
            set
            {
                _usesDefaultVolume = value;
                NotifyPropertyChanged("UsesDefaultVolume");

                // The new flag goes out with the current default volume. For example, turning it
                // on while DefaultVolume is 40 sends (index, true, 40).
                if (IsAudioSourceSelected)
                    remoteControl.SetAudioDefaultVolume(_selectedAudioSourceIndex, value, _defaultVolume);
            }
        }

        public byte DefaultVolume
        {
            get { return _defaultVolume; }
            set
            {
                _defaultVolume = value;
                NotifyPropertyChanged("DefaultVolume");

                if (IsAudioSourceSelected)
                    remoteControl.SetAudioDefaultVolume(_selectedAudioSourceIndex, _usesDefaultVolume, value);
            }
        }

        public bool Mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                NotifyPropertyChanged("Mute");

                if (IsAudioSourceSelected)
                    remoteControl.SetAudioMute(_selectedAudioSourceIndex, value);
            }
        }

        bool IsAudioSourceSelected
        {
            // The index is checked against the list count, and ShowAudioStatus then uses the same
            // index into the status array. That array therefore needs at least as many entries as
            // the list has items.
            get { return audioStatus != null && _selectedAudioSourceIndex >= 0 && _selectedAudioSourceIndex < _audioSourceLBItems.Count; }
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

        void remoteControl_AudioStatusChanged(JALRATRARemoteControl sender, AudioStatus[] status)
        {
            // The event can come from a non-UI thread. BeginInvoke queues the store and refresh on
            // this control's dispatcher.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.audioStatus = status;

                ShowAudioStatus();
            }));
        }

        // 선택된 오디오 소스의 상태를 화면에 표시 (장비로 다시 보내지 않음)
        void ShowAudioStatus()
        {
            if (!IsAudioSourceSelected)
                return;

            AudioStatus status = audioStatus[_selectedAudioSourceIndex];

            // Writing the backing fields instead of the properties updates the display without the
            // setters sending every value straight back to the device.
            _volume = status.volume;
            _bass = status.bass;
            _middle = status.middle;
            _treble = status.treble;
            _usesDefaultVolume = status.usesDefaultVolume;
            _defaultVolume = status.defaultVolume;
            _mute = status.mute;

            NotifyPropertyChanged("Volume");
            NotifyPropertyChanged("Bass");
            NotifyPropertyChanged("Middle");
            NotifyPropertyChanged("Treble");
            NotifyPropertyChanged("UsesDefaultVolume");
            NotifyPropertyChanged("DefaultVolume");
            NotifyPropertyChanged("Mute");
        }
    }
}
