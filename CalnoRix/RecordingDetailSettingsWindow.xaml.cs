/*
 * Window for the device's recording start countdown and its three quality profiles.
 * SetRemoteControl reads the countdown at once and asks the device for the profiles. The reply
 * arrives as an event and becomes a fixed list of high, medium and low items on the dispatcher.
 * Apply sends the countdown, and the three profiles if they have arrived, then reports one
 * combined result. Dispose detaches the event handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using CalnoRix.Languages;

namespace CalnoRix
{
    /// <summary>
    /// 녹화 상세 설정: 화질별 프로파일(프레임레이트, 비트레이트)과 녹화 시작 카운트다운
    /// </summary>
    public partial class RecordingDetailSettingsWindow : Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Editable row for one quality profile; Name is the localized quality label, not a device
        /// value.
        /// </summary>
        public class RecordingProfileItem
        {
            public string Name { get; set; }
            public FrameRate FrameRate { get; set; }
            public int BitrateKbps { get; set; }
        }

        /// <summary>
        /// Frame rate choices offered to the view, each with its display text; only these two rates
        /// are listed.
        /// </summary>
        private static readonly Dictionary<FrameRate, string> frameRates =
            new Dictionary<FrameRate, string>
            {
                { FrameRate.FR_30fps, "30 fps" },
                { FrameRate.FR_60fps, "60 fps" },
            };

        private JALRATRARemoteControl remoteControl;

        public RecordingDetailSettingsWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
            remoteControl.RecordingProfileConfigurationGot += remoteControl_RecordingProfileConfigurationGot;

            // The countdown is read synchronously, while the profiles arrive later through
            // remoteControl_RecordingProfileConfigurationGot.
            CountDownSeconds = remoteControl.GetStreamingRecordingCountDownSeconds();
            remoteControl.SendRecordingProfileConfigurationQuery();
        }

        public void Dispose()
        {
            // Null when SetRemoteControl was never called, in which case there is nothing to
            // detach.
            if (remoteControl != null)
            {
                remoteControl.RecordingProfileConfigurationGot -= remoteControl_RecordingProfileConfigurationGot;
            }
        }

        #region Properties
        public IEnumerable<KeyValuePair<FrameRate, string>> FrameRates
        {
            get { return frameRates; }
        }

        private List<RecordingProfileItem> _profiles;
        public List<RecordingProfileItem> Profiles
        {
            get { return _profiles; }
            set
            {
                _profiles = value;
                NotifyPropertyChanged("Profiles");
            }
        }

        private int _countDownSeconds;
        public int CountDownSeconds
        {
            get { return _countDownSeconds; }
            set
            {
                _countDownSeconds = value;
                NotifyPropertyChanged("CountDownSeconds");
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

        private void remoteControl_RecordingProfileConfigurationGot(JALRATRARemoteControl sender, RecordingProfileConfiguration recordingProfileConfig)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A new list is assigned rather than filling the old one, so the Profiles setter
                // notifies the view. The order high, medium, low must match the indexes 0, 1 and 2
                // used in ApplyButton_Click.
                Profiles = new List<RecordingProfileItem>
                {
                    ToItem(Texts.QualityHigh, recordingProfileConfig.highQualityProfile),
                    ToItem(Texts.QualityMedium, recordingProfileConfig.mediumQualityProfile),
                    ToItem(Texts.QualityLow, recordingProfileConfig.lowQualityProfile),
                };
            }));
        }

        private static RecordingProfileItem ToItem(string name, VideoQualityProfile profile)
        {
            return new RecordingProfileItem { Name = name, FrameRate = profile.frameRate, BitrateKbps = profile.bitrateKbps };
        }

        private static VideoQualityProfile ToProfile(RecordingProfileItem item)
        {
            // BitrateKbps is cast to ushort, so values over 65535 wrap: 70000 becomes 4464.
            return new VideoQualityProfile { frameRate = item.FrameRate, bitrateKbps = (ushort)item.BitrateKbps };
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            bool applied = remoteControl.SetStreamingRecordingCountDownSeconds(CountDownSeconds);

            // Profiles stays null until the device answers the query; in that case only the
            // countdown is sent.
            if (Profiles != null)
            {
                RecordingProfileConfiguration recordingProfileConfig = new RecordingProfileConfiguration();
                recordingProfileConfig.highQualityProfile = ToProfile(Profiles[0]);
                recordingProfileConfig.mediumQualityProfile = ToProfile(Profiles[1]);
                recordingProfileConfig.lowQualityProfile = ToProfile(Profiles[2]);
                // The profile call is placed before && applied, so it is always sent even when the
                // countdown failed; applied ends true only if both calls succeeded.
                applied = remoteControl.SetRecordingProfileConfiguration(recordingProfileConfig) && applied;
            }

            if (applied)
                MessageBoxDisplay(Texts.Information, Texts.SettingsApplied);
            else
                MessageBoxDisplay(Texts.Error, Texts.Failed, MessageBoxImage.Error);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private MessageBoxResult MessageBoxDisplay(string title, string message, MessageBoxImage icon = MessageBoxImage.None, MessageBoxButton button = MessageBoxButton.OK)
        {
            return messageBox.Show(title, message, icon, button);
        }
    }
}
