/*
 * Gives an operator manual up, down and stop control over a screen and an elevator lifter, and
 * lets them view, edit and send the settings that drive both lifters when a projector turns on or
 * off. SetRemoteControl links the panel to a JALRATRARemoteControl. After that, incoming
 * configuration events fill the twelve setting properties on the UI thread, and the buttons send
 * lifter commands through the same object. Each lifter has a stopwatch that times its travel from
 * the Down or Up press to the Stop press. On Stop, the timed whole seconds become both the
 * projector-on down time and the projector-off up time. Apply packs the current property values
 * into a ScreenElevatorConfiguration and sends it back.
 */
using ZendaNo.IWBAdmin;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using CalnoRix;

namespace CalnoRix
{
    /// <summary>
    /// ScreenElevatorConfigurationPanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ScreenElevatorConfigurationPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by SetRemoteControl, and every button handler dereferences it, so
        /// SetRemoteControl has to run before any button is clicked.
        /// </summary>
        private JALRATRARemoteControl remoteControl;

        /// <summary>
        /// These two flags only track manual button presses for the UI and are never copied into
        /// the configuration sent by Apply.
        /// </summary>
        private bool _isScreenDown = false;
        private bool _isElevatorDown = false;

        /// <summary>
        /// The twelve settings below mirror the fields of ScreenElevatorConfiguration one to one.
        /// The values are filled from it when it is received and copied back into a new one when
        /// Apply is clicked.
        /// </summary>
        private bool _isScreenControlEnabledWhenProjectorOn;
        private int _screenStartDelayWhenProjectorOn;
        private int _screenDownTimeWhenProjectorOn;
        private bool _isElevatorControlEnabledWhenProjectorOn;
        private int _elevatorStartDelayWhenProjectorOn;
        private int _elevatorDownTimeWhenProjectorOn;

        private bool _isScreenControlEnabledWhenProjectorOff;
        private int _screenStartDelayWhenProjectorOff;
        private int _screenUpTimeWhenProjectorOff;
        private bool _isElevatorControlEnabledWhenProjectorOff;
        private int _elevatorStartDelayWhenProjectorOff;
        private int _elevatorUpTimeWhenProjectorOff;

        /// <summary>
        /// Each stopwatch times one lifter from its Down press (or first Up press) until Stop, and
        /// the result is stored as whole seconds.
        /// </summary>
        private Stopwatch screenStopWatch = new Stopwatch();
        private Stopwatch elevatorStopWatch = new Stopwatch();

        public ScreenElevatorConfigurationPanel()
        {
            InitializeComponent();
            // With the panel as its own data context, the XAML bindings resolve directly to the
            // properties below and refresh when PropertyChanged is raised.
            DataContext = this;
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
            // Each call adds another subscription. If it is called twice on the same remote
            // control, every received configuration is applied twice.
            remoteControl.ScreenElevatorConfigurationGot += new JALRATRARemoteControl.ScreenElevatorConfigurationGotEventHandler(remoteControl_ScreenElevatorConfigurationGot);
        }

        #region variables

        /// <summary>
        /// 스크린 내림 여부(UI용)
        /// </summary>
        public bool IsScreenDown
        {
            get
            {
                return _isScreenDown;
            }

            set
            {
                // Like every setter here, this raises PropertyChanged even when the new value
                // equals the old one.
                _isScreenDown = value;
                NotifyPropertyChanged("IsScreenDown");
            }
        }

        /// <summary>
        /// 전동대 내림 여부(UI용)
        /// </summary>
        public bool IsElevatorDown
        {
            get
            {
                return _isElevatorDown;
            }

            set
            {
                _isElevatorDown = value;
                NotifyPropertyChanged("IsElevatorDown");
            }
        }

        /// <summary>
        /// 프로젝터 켜짐 시 스크린 제어 여부
        /// </summary>
        public bool IsScreenControlEnabledWhenProjectorOn
        {
            get
            {
                return _isScreenControlEnabledWhenProjectorOn;
            }

            set
            {
                _isScreenControlEnabledWhenProjectorOn = value;
                NotifyPropertyChanged("IsScreenControlEnabledWhenProjectorOn");
            }
        }

        /// <summary>
        /// 프로젝터 켜짐 시 스크린 제어가 활성화된 경우 스크린 내림 동작 시작하기 전까지 지연 시간
        /// </summary>
        public int ScreenStartDelayWhenProjectorOn
        {
            get
            {
                return _screenStartDelayWhenProjectorOn;
            }

            set
            {
                _screenStartDelayWhenProjectorOn = value;
                NotifyPropertyChanged("ScreenStartDelayWhenProjectorOn");
            }
        }

        /// <summary>
        /// 프로젝터 켜짐 시 스크린 제어가 활성화된 경우 스크린 내림 동작 시간
        /// </summary>
        public int ScreenDownTimeWhenProjectorOn
        {
            get
            {
                return _screenDownTimeWhenProjectorOn;
            }

            set
            {
                _screenDownTimeWhenProjectorOn = value;
                NotifyPropertyChanged("ScreenDownTimeWhenProjectorOn");
            }
        }

        /// <summary>
        /// 프로젝터 켜짐 시 전동대 제어 여부
        /// </summary>
        public bool IsElevatorControlEnabledWhenProjectorOn
        {
            get
            {
                return _isElevatorControlEnabledWhenProjectorOn;
            }

            set
            {
                _isElevatorControlEnabledWhenProjectorOn = value;
                NotifyPropertyChanged("IsElevatorControlEnabledWhenProjectorOn");
            }
        }

        /// <summary>
        /// 프로젝터 켜짐 시 전동대 제어가 활성화된 경우 전동대 내림 동작 시작하기 전까지 지연 시간
        /// </summary>
        public int ElevatorStartDelayWhenProjectorOn
        {
            get
            {
                return _elevatorStartDelayWhenProjectorOn;
            }

            set
            {
                _elevatorStartDelayWhenProjectorOn = value;
                NotifyPropertyChanged("ElevatorStartDelayWhenProjectorOn");
            }
        }

        /// <summary>
        /// 프로젝터 켜짐 시 전동대 제어가 활성화된 경우 전동대 내림 동작 시간
        /// </summary>
        public int ElevatorDownTimeWhenProjectorOn
        {
            get
            {
                return _elevatorDownTimeWhenProjectorOn;
            }

            set
            {
                _elevatorDownTimeWhenProjectorOn = value;
                NotifyPropertyChanged("ElevatorDownTimeWhenProjectorOn");
            }
        }

        /// <summary>
        /// 프로젝터 꺼짐 시 스크린 제어 여부
        /// </summary>
        public bool IsScreenControlEnabledWhenProjectorOff
        {
            get
            {
                return _isScreenControlEnabledWhenProjectorOff;
            }

            set
            {
                _isScreenControlEnabledWhenProjectorOff = value;
                NotifyPropertyChanged("IsScreenControlEnabledWhenProjectorOff");
            }
        }

        /// <summary>
        /// 프로젝터 꺼짐 시 스크린 제어가 활성화된 경우 스크린 올림 동작 시작하기 전까지 지연 시간
        /// </summary>
        public int ScreenStartDelayWhenProjectorOff
        {
            get
            {
                return _screenStartDelayWhenProjectorOff;
            }

            set
            {
                _screenStartDelayWhenProjectorOff = value;
                NotifyPropertyChanged("ScreenStartDelayWhenProjectorOff");
            }
        }

        /// <summary>
        /// 프로젝터 꺼짐 시 스크린 제어가 활성화된 경우 스크린 올림 동작 시간
        /// </summary>
        public int ScreenUpTimeWhenProjectorOff
        {
            get
            {
                return _screenUpTimeWhenProjectorOff;
            }

            set
            {
                _screenUpTimeWhenProjectorOff = value;
                NotifyPropertyChanged("ScreenUpTimeWhenProjectorOff");
            }
        }

        /// <summary>
        /// 프로젝터 꺼짐 시 전동대 제어 여부
        /// </summary>
        public bool IsElevatorControlEnabledWhenProjectorOff
        {
            get
            {
                return _isElevatorControlEnabledWhenProjectorOff;
            }

            set
            {
                _isElevatorControlEnabledWhenProjectorOff = value;
                NotifyPropertyChanged("IsElevatorControlEnabledWhenProjectorOff");
            }
        }

        /// <summary>
        /// 프로젝터 꺼짐 시 전동대 제어가 활성화된 경우 전동대 올림 동작 시작하기 전까지 지연 시간
        /// </summary>
        public int ElevatorStartDelayWhenProjectorOff
        {
            get
            {
                return _elevatorStartDelayWhenProjectorOff;
            }

            set
            {
                _elevatorStartDelayWhenProjectorOff = value;
                NotifyPropertyChanged("ElevatorStartDelayWhenProjectorOff");
            }
        }

        /// <summary>
        /// 프로젝터 꺼짐 시 전동대 제어가 활성화된 경우 전동대 올림 동작 시간
        /// </summary>
        public int ElevatorUpTimeWhenProjectorOff
        {
            get
            {
                return _elevatorUpTimeWhenProjectorOff;
            }

            set
            {
                _elevatorUpTimeWhenProjectorOff = value;
                NotifyPropertyChanged("ElevatorUpTimeWhenProjectorOff");
            }
        }
        #endregion

        #region UI

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no binding or other listener has subscribed, because the event field
        /// is null in that case.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            // Raise the PropertyChanged event, passing the name of the property whose value has changed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        void remoteControl_ScreenElevatorConfigurationGot(JALRATRARemoteControl sender, ScreenElevatorConfiguration screenElevatorConfig)
        {
            // The assignments are queued onto the panel's dispatcher, so the bound properties
            // change on the UI thread no matter which thread raises the event. BeginInvoke returns
            // at once, so the values appear a little after the handler exits.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Each assignment goes through a property setter, so one received
                    // configuration raises twelve PropertyChanged notifications.
                    IsScreenControlEnabledWhenProjectorOn = screenElevatorConfig.isScreenControlEnabledWhenProjectorOn;
                    IsElevatorControlEnabledWhenProjectorOn = screenElevatorConfig.isElevatorControlEnabledWhenProjectorOn;

                    IsScreenControlEnabledWhenProjectorOff = screenElevatorConfig.isScreenControlEnabledWhenProjectorOff;
                    IsElevatorControlEnabledWhenProjectorOff = screenElevatorConfig.isElevatorControlEnabledWhenProjectorOff;

                    ScreenStartDelayWhenProjectorOn = screenElevatorConfig.screenStartDelayWhenProjectorOn;
                    ScreenDownTimeWhenProjectorOn = screenElevatorConfig.screenDownTimeWhenProjectorOn;
                    ElevatorStartDelayWhenProjectorOn = screenElevatorConfig.elevatorStartDelayWhenProjectorOn;
                    ElevatorDownTimeWhenProjectorOn = screenElevatorConfig.elevatorDownTimeWhenProjectorOn;

                    ScreenStartDelayWhenProjectorOff = screenElevatorConfig.screenStartDelayWhenProjectorOff;
                    ScreenUpTimeWhenProjectorOff = screenElevatorConfig.screenUpTimeWhenProjectorOff;
                    ElevatorStartDelayWhenProjectorOff = screenElevatorConfig.elevatorStartDelayWhenProjectorOff;
                    ElevatorUpTimeWhenProjectorOff = screenElevatorConfig.elevatorUpTimeWhenProjectorOff;
                }));
        }

        #region 스크린 제어

        private void ScreenUpButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnScreen(LifterAction.Up);

            // Up only starts timing when the stopwatch is idle. After Down then Up, timing still
            // counts from the Down press, so the later Stop measures the whole run from Down.
            if (!screenStopWatch.IsRunning)
            {
                screenStopWatch.Reset();
                screenStopWatch.Start();
            }
        }

        /// <summary>
        /// Down always restarts timing from zero, even if an earlier Down or Up is still being
        /// timed, so the measured time always begins at the latest Down press.
        /// </summary>
        private void ScreenDownButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnScreen(LifterAction.Down);

            IsScreenDown = true;

            // Stop and Reset together clear any earlier run, so the next Stop reads only the time
            // since this press.
            if (screenStopWatch.IsRunning)
            {
                screenStopWatch.Stop();
            }
            screenStopWatch.Reset();
            screenStopWatch.Start();
        }

        /// <summary>
        /// The measured time is written whether the lifter was going up or down, so a Stop after an
        /// Up-only run also overwrites the down time.
        /// </summary>
        private void ScreenStopButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnScreen(LifterAction.Stop);

            IsScreenDown = false;

            // If Stop is pressed again while the stopwatch is already stopped, the elapsed time
            // does not change, and the same value is written again. If the stopwatch was never
            // started, the elapsed time is 0.
            screenStopWatch.Stop();
            // Integer division drops the fraction. For example, 12,900 ms becomes 12 and 999 ms
            // becomes 0. The long result is then cast to int.
            ScreenDownTimeWhenProjectorOn = ((int)(screenStopWatch.ElapsedMilliseconds / 1000));
            // The up time under projector-off is taken to equal the timed down time, so a single
            // manual run sets both travel times.
            ScreenUpTimeWhenProjectorOff = ScreenDownTimeWhenProjectorOn;
        }

        #endregion

        #region 전동대 제어

        /// <summary>
        /// Follows the same timing rules as ScreenUpButton_Click, but uses the elevator stopwatch
        /// and TurnElevator.
        /// </summary>
        private void ElevatorUpButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnElevator(LifterAction.Up);

            if (!elevatorStopWatch.IsRunning)
            {
                elevatorStopWatch.Reset();
                elevatorStopWatch.Start();
            }
        }

        /// <summary>
        /// Restarts elevator timing from zero on every press, in the same way as the screen Down
        /// handler.
        /// </summary>
        private void ElevatorDownButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnElevator(LifterAction.Down);

            IsElevatorDown = true;

            if (elevatorStopWatch.IsRunning)
            {
                elevatorStopWatch.Stop();
            }
            elevatorStopWatch.Reset();
            elevatorStopWatch.Start();
        }

        /// <summary>
        /// Stops the elevator and records the same truncated whole seconds into
        /// ElevatorDownTimeWhenProjectorOn and ElevatorUpTimeWhenProjectorOff.
        /// </summary>
        private void ElevatorStopButton_Click(object sender, RoutedEventArgs e)
        {
            remoteControl.TurnElevator(LifterAction.Stop);

            IsElevatorDown = false;

            elevatorStopWatch.Stop();
            // For example, 7,450 ms elapsed gives 7 seconds, which is then also copied to the
            // projector-off up time.
            ElevatorDownTimeWhenProjectorOn = ((int)(elevatorStopWatch.ElapsedMilliseconds / 1000));
            ElevatorUpTimeWhenProjectorOff = ElevatorDownTimeWhenProjectorOn;
        }

        #endregion

        #region 적용버튼

        /// <summary>
        /// Sends all twelve current settings at once, so values edited on screen and times measured
        /// by the Stop buttons go out together. Nothing is sent until this button is clicked.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // A new configuration object is built on each click and filled only from the bound
            // properties. IsScreenDown and IsElevatorDown are not part of it.
            ScreenElevatorConfiguration screenElevatorConfiguration = new ScreenElevatorConfiguration();
            screenElevatorConfiguration.isScreenControlEnabledWhenProjectorOn = IsScreenControlEnabledWhenProjectorOn;
            screenElevatorConfiguration.isElevatorControlEnabledWhenProjectorOn = IsElevatorControlEnabledWhenProjectorOn;

            screenElevatorConfiguration.isScreenControlEnabledWhenProjectorOff = IsScreenControlEnabledWhenProjectorOff;
            screenElevatorConfiguration.isElevatorControlEnabledWhenProjectorOff = IsElevatorControlEnabledWhenProjectorOff;

            screenElevatorConfiguration.screenStartDelayWhenProjectorOn = ScreenStartDelayWhenProjectorOn;
            screenElevatorConfiguration.screenDownTimeWhenProjectorOn = ScreenDownTimeWhenProjectorOn;
            screenElevatorConfiguration.elevatorStartDelayWhenProjectorOn = ElevatorStartDelayWhenProjectorOn;
            screenElevatorConfiguration.elevatorDownTimeWhenProjectorOn = ElevatorDownTimeWhenProjectorOn;

            screenElevatorConfiguration.screenStartDelayWhenProjectorOff = ScreenStartDelayWhenProjectorOff;
            screenElevatorConfiguration.screenUpTimeWhenProjectorOff = ScreenUpTimeWhenProjectorOff;
            screenElevatorConfiguration.elevatorStartDelayWhenProjectorOff = ElevatorStartDelayWhenProjectorOff;
            screenElevatorConfiguration.elevatorUpTimeWhenProjectorOff = ElevatorUpTimeWhenProjectorOff;

            // The confirmation box appears only when SetScreenElevatorConfiguration returns true.
            // A false result shows nothing in this handler.
            if (remoteControl.SetScreenElevatorConfiguration(screenElevatorConfiguration))
            {
                // Shows a Korean confirmation that the settings were applied, with no icon and a
                // single OK button.
                MainWindow.ShowMessageBox(CalnoRix.Languages.Texts.Information, "설정이 적용되었습니다.", MessageBoxImage.None, MessageBoxButton.OK);
            }
        }

        #endregion
    }
}
