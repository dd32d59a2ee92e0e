/*
 * Drives the controller's system-configuration page. It shows firmware, RMS and IWB board versions
 * reported by a JALRATRARemoteControl, loads and saves the whole configuration as XML, resets the
 * controller to factory defaults, and runs updates. Manual main-board and RMS micom flashing run
 * on a BackgroundWorker behind a modal window. RMS app and IWB app updates instead start a remote
 * update and wait for the matching reply event to close their window. The automatic update is a
 * state machine in ProcessAutoUpdate, ticked about once a second by a threading timer through the
 * Dispatcher. The remote-control event handlers, also marshalled to the Dispatcher, set the got*
 * flags and infoAutoUpdate fields that each state polls. SetRemoteControl must be called before
 * SetForControllerModel or any button, since every path dereferences remoteControl.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CalnoRix.Languages;
using System.ComponentModel;

namespace CalnoRix
{
    /// <summary>
    /// SystemConfigurationPanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SystemConfigurationPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Recreated for each manual flash; DoWork passes it to UpdateFirmware and reads its
        /// CancellationPending.
        /// </summary>
        BackgroundWorker updateWorker;
        JALRATRARemoteControl remoteControl;
        /// <summary>
        /// Baudrate saved before a manual flash or before the auto-update disconnect, and used
        /// afterwards to restore the port speed or to reconnect.
        /// </summary>
        int baudrateConnected;
        /// <summary>
        /// Set while a manual RMS app update waits. RMSVersionGot and the disconnect handler close
        /// and null it, and whether it is non-null tells RMSVersionGot to show the completion box.
        /// </summary>
        ModalWindow modalWindowForRMSUpdate;
        /// <summary>
        /// Set while a manual or ended IWB update waits; IWBUpdateResultGot or a disconnect closes
        /// it and shows the result when present.
        /// </summary>
        ModalWindow modalWindowForIWBUpdate;
        /// <summary>
        /// Shown while the auto update checks the USB memories. It is closed by the ConfirmUpdate
        /// step, by the timer callback when the run stops before confirmation, or on disconnect.
        /// </summary>
        ModalWindow modalWindowForAutoUpdateFileCheck;
        /// <summary>
        /// Progress window of a confirmed auto update; whether it exists when the run stops selects
        /// the summary message in TimerCallback_AutoUpdateTimeout.
        /// </summary>
        ModalWindow modalWindowForAutoUpdate;
        /// <summary>
        /// Ticks ProcessAutoUpdate roughly once a second; it is disposed and nulled when the state
        /// machine stops or the link drops.
        /// </summary>
        Timer timerForAutoUpdate;
        /// <summary>
        /// Tells the shared BackgroundWorker handlers to use the RMS micom file and progress bar
        /// instead of the main firmware ones.
        /// </summary>
        bool forRMSMicom;
        /// <summary>
        /// Last board presence reported by IWBInformationGot; when false, the auto update skips the
        /// IWB check.
        /// </summary>
        bool isIWBBoardPresent;
        /// <summary>
        /// Mutable struct held in a field, so the state machine and the handlers change it in
        /// place; copying it into a local would detach those changes.
        /// </summary>
        AutoUpdateInfo infoAutoUpdate;
        /// <summary>
        /// Each got* flag is cleared before a request and set by the matching reply handler on the
        /// Dispatcher; the auto-update states poll these flags once per tick.
        /// </summary>
        bool gotIWBUpdateFileInfo;
        bool gotRMSUSBMemoryStatus;
        bool gotRMSVersion;
        bool gotIWBUpdateResult;
        bool gotFirmwareVersion;
        bool gotUpdateConfirm;
        /// <summary>
        /// Answer to the auto-update confirmation box, valid only once gotUpdateConfirm is true.
        /// </summary>
        MessageBoxResult resultUpdateConfirm;


        public SystemConfigurationPanel()
        {
            InitializeComponent();
            // Binds the XAML to this control's own properties, which raise PropertyChanged.
            this.DataContext = this;

        }
        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;

            // Each reply from the controller is routed to a handler that updates the bound
            // properties and the auto-update flags.
            remoteControl.FirmwareVersionGot += new JALRATRARemoteControl.FirmwareVersionGotEventHandler(remoteControl_FirmwareVersionGot);
            remoteControl.RMSVersionGot += new JALRATRARemoteControl.RMSVersionGotEventHandler(remoteControl_RMSVersionGot);
            remoteControl.RMSUSBMemoryStatusGot += new JALRATRARemoteControl.RMSUSBMemoryStatusGotEventHandler(remoteControl_RMSUSBMemoryStatusGot);
            remoteControl.IWBInformationGot += new JALRATRARemoteControl.IWBInformationGotEventHandler(remoteControl_IWBInformationGot);
            remoteControl.IWBInstalledApplicationInfoGot += new JALRATRARemoteControl.IWBInstalledApplicationInfoGotEventHandler(remoteControl_IWBInstalledApplicationInfoGot);
            remoteControl.IWBUpdateFileInfoGot += new JALRATRARemoteControl.IWBUpdateFileInfoGotEventHandler(remoteControl_IWBUpdateFileInfoGot);
            remoteControl.IWBUpdateResultGot += new JALRATRARemoteControl.IWBUpdateResultGotEventHandler(remoteControl_IWBUpdateResultGot);
            remoteControl.ConnectionStatusChanged += new JALRATRARemoteControl.ConnectionStatusChangedEventHandler(remoteControl_ConnectionStatusChanged);

            // Restores the last files chosen; they are saved only when an update with them is
            // started.
            FirmwareFilename = Settings.systemSettings.RecentFirmwareFile;
            RMSMicomFilename = Settings.systemSettings.RecentRMSMicomFile;
        }
        public void SetForControllerModel()
        {
			// The RMS micom update group is hidden for the BLED_SW86 model and shown for every
			// other model.
			if (remoteControl.ControllerModel == ControllerModel.BLED_SW86) {
                groupboxRMSMicomUpdate.Visibility = Visibility.Collapsed;
            } else {
                groupboxRMSMicomUpdate.Visibility = Visibility.Visible;
            }
            // Auto update is offered only on a serial link whose port is not CDC, and only for the
            // two listed models. For example, a ZALBEFEN_2000 on a CDC port, or any model on a
            // non-serial link, hides the grid.
            if (remoteControl.ConnectionType == ConnectionType.Serial && !remoteControl.IsPortTypeCDC &&
                    (remoteControl.ControllerModel == ControllerModel.ZALBEFEN_2000 || remoteControl.ControllerModel == ControllerModel.BLED_SW86)) {
                gridAutoUpdate.Visibility = Visibility.Visible;
            } else {
                gridAutoUpdate.Visibility = Visibility.Collapsed;
            }
        }
        #region Properties

        /// <summary>
        /// Each property raises PropertyChanged on every set so the bound XAML refreshes; setting
        /// an unchanged value still raises it.
        /// </summary>
        public string FirmwareVersion { get { return _firmwareVersion; } set { _firmwareVersion = value; NotifyPropertyChanged("FirmwareVersion"); } }
        string _firmwareVersion;
        
        

        public string FirmwareFilename { get { return _firmwareFilename; } set { _firmwareFilename = value; NotifyPropertyChanged("FirmwareFilename"); } }
        string _firmwareFilename;

        

        public int UpdateProgress { get { return _updateProgress; } set { _updateProgress = value; NotifyPropertyChanged("UpdateProgress"); } }
        int _updateProgress;

        

        /// <summary>
        /// Starts true so the main update controls begin enabled; it is cleared while a main
        /// firmware flash runs.
        /// </summary>
        public bool IsNotUpdating { get { return _isNotUpdating; } set { _isNotUpdating = value; NotifyPropertyChanged("IsNotUpdating"); } }
        bool _isNotUpdating = true;
        

        public string RMSMicomVersion { get { return _rmsMicomVersion; } set { _rmsMicomVersion = value; NotifyPropertyChanged("RMSMicomVersion"); } }
        string _rmsMicomVersion;



        public string RMSMicomFilename { get { return _rmsMicomFilename; } set { _rmsMicomFilename = value; NotifyPropertyChanged("RMSMicomFilename"); } }
        string _rmsMicomFilename;



        /// <summary>
        /// Bound progress of the RMS micom flash, 0 to 100, fed by the shared worker when
        /// forRMSMicom is set.
        /// </summary>
        public int UpdateRMSMicomProgress { get { return _updateRMSMicomProgress; } set { _updateRMSMicomProgress = value; NotifyPropertyChanged("UpdateRMSMicomProgress"); } }
        int _updateRMSMicomProgress;


        public bool IsRMSMicomNotUpdating { get { return _isRMSMicomNotUpdating; } set { _isRMSMicomNotUpdating = value; NotifyPropertyChanged("IsRMSMicomNotUpdating"); } }
        /// <summary>
        /// Same role as IsNotUpdating for the RMS micom flash.
        /// </summary>
        bool _isRMSMicomNotUpdating = true;


        /// <summary>
        /// Becomes true on an RMS version reply and is reset by each firmware version reply; the
        /// auto update reads it to decide whether to query the RMS USB memory.
        /// </summary>
        public bool IsRMSBoardInstalled { get { return _isRMSBoardInstalled; } set { _isRMSBoardInstalled = value; NotifyPropertyChanged("IsRMSBoardInstalled"); } }
        bool _isRMSBoardInstalled;


        public string RMSAppVersion { get { return _rmsAppVersion; } set { _rmsAppVersion = value; NotifyPropertyChanged("RMSAppVersion"); } }
        string _rmsAppVersion;


        public string RMSUSBMemoryStatus { get { return _rmsUSBMemoryStatus; } set { _rmsUSBMemoryStatus = value; NotifyPropertyChanged("RMSUSBMemoryStatus"); } }
        string _rmsUSBMemoryStatus;


        /// <summary>
        /// Enabled only when the RMS USB check finds a usable RMS app file; ProcessAutoUpdate also
        /// reads it to count the RMS app as an update target.
        /// </summary>
        public bool IsRMSAppUpdateEnabled { get { return _isRMSAppUpdateEnabled; } set { _isRMSAppUpdateEnabled = value; NotifyPropertyChanged("IsRMSAppUpdateEnabled"); } }
        bool _isRMSAppUpdateEnabled;


        public bool IsIWBBoardInstalled { get { return _isIWBBoardInstalled; } set { _isIWBBoardInstalled = value; NotifyPropertyChanged("IsIWBBoardInstalled"); } }
        bool _isIWBBoardInstalled;


        public string IWBApplicationVersion { get { return _iwbApplicationVersion; } set { _iwbApplicationVersion = value; NotifyPropertyChanged("IWBApplicationVersion"); } }
        string _iwbApplicationVersion;


        public string IWBUSBMemoryStatus { get { return _iwbUSBMemoryStatus; } set { _iwbUSBMemoryStatus = value; NotifyPropertyChanged("IWBUSBMemoryStatus"); } }
        string _iwbUSBMemoryStatus;


        /// <summary>
        /// Set by a successful IWB file check; ProcessAutoUpdate reads it as the verdict of that
        /// check.
        /// </summary>
        public bool IsIWBUpdateEnabled { get { return _isIWBUpdateEnabled; } set { _isIWBUpdateEnabled = value; NotifyPropertyChanged("IsIWBUpdateEnabled"); } }
        bool _isIWBUpdateEnabled;

        #endregion Properties        

        #region Notification

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no listener is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// A firmware version reply, which also arrives after a reconnect, clears every RMS and IWB
        /// display. Stale values therefore stay hidden until their own replies arrive.
        /// gotFirmwareVersion tells the UpdateFirmware state that the main board answered again.
        /// </summary>
        void remoteControl_FirmwareVersionGot(JALRATRARemoteControl sender, byte major, byte minor)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Two version bytes, for example 3 and 12, display as 3.12.
                FirmwareVersion = String.Format("{0}.{1}", major, minor);
                IsRMSBoardInstalled = false;
                IsRMSAppUpdateEnabled = false;
                RMSMicomVersion = "";
                RMSAppVersion = "";
                RMSUSBMemoryStatus = "";
                IsIWBBoardInstalled = false;
                IsIWBUpdateEnabled = false;
                IWBApplicationVersion = "";
                IWBUSBMemoryStatus = "";
                gotFirmwareVersion = true;
            }));
        }
        /// <summary>
        /// Reports the RMS app version as four bytes and its micom version as two; receiving it
        /// marks the RMS board as installed.
        /// </summary>
        void remoteControl_RMSVersionGot(JALRATRARemoteControl sender, byte major, byte minor, byte micro, byte nano, byte micomMajor, byte micomMinor)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                IsRMSBoardInstalled = true;
                RMSMicomVersion = String.Format("{0}.{1}", micomMajor, micomMinor);
                RMSAppVersion = String.Format("{0}.{1}.{2}.{3}", major, minor, micro, nano);
                // Only a manual RMS app update opens this window, so the completion box appears
                // only on that path; the auto update polls gotRMSVersion instead.
                if (modalWindowForRMSUpdate != null)
                {
                    modalWindowForRMSUpdate.AllowClose = true;
                    modalWindowForRMSUpdate.Close();
                    modalWindowForRMSUpdate = null;
                    MainWindow.ShowMessageBox(Texts.Information, "업데이트 완료", MessageBoxImage.None, MessageBoxButton.OK);
                }
                gotRMSVersion = true;
            }));
        }
        /// <summary>
        /// Parses the RMS USB memory check, where a check result of 0 means the file for that
        /// device is usable. The firmware and RMS micom findings only feed infoAutoUpdate, while
        /// the RMS app finding is also shown in the panel and enables its update button.
        /// </summary>
        void remoteControl_RMSUSBMemoryStatusGot(JALRATRARemoteControl sender, RMSUSBUpdateFileInfo info)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (info.deviceFlags.HasFlag(UpdateDeviceFlags.Firmware) && info.firmwareVersionCheckResult == 0)
                {
                    infoAutoUpdate.isFirmwareUpdateEnabled = true;
                    infoAutoUpdate.versionFirmware = new byte[2];
                    infoAutoUpdate.versionFirmware[0] = info.firmwareVersionMajor;
                    infoAutoUpdate.versionFirmware[1] = info.firmwareVersionMinor;
                }
                // RMS micom files count only on the ZALBEFEN_2000 model; on other models the micom
                // flag stays false.
                if (info.deviceFlags.HasFlag(UpdateDeviceFlags.RMSMicom) && info.rmsMicomVersionCheckResult == 0
						&& remoteControl.ControllerModel == ControllerModel.ZALBEFEN_2000)
                {
                    infoAutoUpdate.isRMSMicomUpdateEnabled = true;
                    infoAutoUpdate.versionRMSMicom = new byte[2];
                    infoAutoUpdate.versionRMSMicom[0] = info.rmsMicomVersionMajor;
                    infoAutoUpdate.versionRMSMicom[1] = info.rmsMicomVersionMinor;
                }
                if (info.deviceFlags.HasFlag(UpdateDeviceFlags.RMSApp))
                {
                    if (info.rmsAppVersionCheckResult == 0)
                    {
                        RMSUSBMemoryStatus = String.Format("v{0}.{1}.{2}.{3}", info.rmsAppVersionMajor, info.rmsAppVersionMinor, info.rmsAppVersionMicro, info.rmsAppVersionNano);
                        IsRMSAppUpdateEnabled = true;
                        infoAutoUpdate.versionRMSApp = new byte[4];
                        infoAutoUpdate.versionRMSApp[0] = info.rmsAppVersionMajor;
                        infoAutoUpdate.versionRMSApp[1] = info.rmsAppVersionMinor;
                        infoAutoUpdate.versionRMSApp[2] = info.rmsAppVersionMicro;
                        infoAutoUpdate.versionRMSApp[3] = info.rmsAppVersionNano;
                    }
                    else
                    {
                        // A nonzero result is shown as its raw code and leaves the RMS app update
                        // disabled.
                        RMSUSBMemoryStatus = String.Format("ERROR:{0}", info.rmsAppVersionCheckResult);
                    }
                }
                // Set even when no device flag matched, so a polling state treats an empty USB
                // memory as an answered check.
                gotRMSUSBMemoryStatus = true;
            }));
        }

        void remoteControl_IWBInformationGot(JALRATRARemoteControl sender, IWBInformation iwbInfo)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Only recorded here; the CheckIWBUSBMemory state reads it to decide whether to
                // query the IWB board.
                isIWBBoardPresent = iwbInfo.isIWBBoardPresent;
            }));
        }

        void remoteControl_IWBInstalledApplicationInfoGot(JALRATRARemoteControl sender, byte[] version)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                IsIWBBoardInstalled = true;
                // A version of 0.0.0 is taken to mean no application is installed; the array must
                // hold at least three bytes.
                if (version[0] == 0 && version[1] == 0 && version[2] == 0)
                {
                    IWBApplicationVersion = "애플리케이션이 설치되어 있지 않습니다.";
                }
                else
                {
                    IWBApplicationVersion = String.Format("{0}.{1}.{2}", version[0], version[1], version[2]);
                }
            }));
        }

        void remoteControl_IWBUpdateFileInfoGot(JALRATRARemoteControl sender, string result, string filename, byte[] version)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // A null result means the USB file is usable. Its name and version are shown, the
                // update is enabled, and the first three version bytes are copied for the
                // confirmation message.
                if (result == null)
                {
                    IWBUSBMemoryStatus = String.Format("{0} : v{1}.{2}.{3}", filename, version[0], version[1], version[2]);
                    IsIWBUpdateEnabled = true;
                    infoAutoUpdate.versionIWBApp = new byte[3];
                    Array.Copy(version, infoAutoUpdate.versionIWBApp, 3);
                }
                else
                {
                    // Any other result is error text, with the file found appended when a
                    // non-empty name was given.
                    IWBUSBMemoryStatus = result;
                    if (filename != "")
                    {
                        IWBUSBMemoryStatus += String.Format(" -> {0} : v{1}.{2}.{3}", filename, version[0], version[1], version[2]);
                    }
                }
                // Set in both outcomes so polling states see that a reply came; they judge success
                // through IsIWBUpdateEnabled.
                gotIWBUpdateFileInfo = true;
            }));
        }        

        void remoteControl_IWBUpdateResultGot(JALRATRARemoteControl sender, bool success, string result)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Appends the result to the status line, for example turning "file : v1.0.2" into
                // "file : v1.0.2 -> result".
                IWBUSBMemoryStatus += String.Format(" -> {0}", result);
                if (modalWindowForIWBUpdate != null)
                {
                    modalWindowForIWBUpdate.AllowClose = true;
                    modalWindowForIWBUpdate.Close();
                    modalWindowForIWBUpdate = null;
                    MainWindow.ShowMessageBox(success ? Texts.Information : Texts.Error, result, success ? MessageBoxImage.None : MessageBoxImage.Error, MessageBoxButton.OK);
                }
                // Recorded for manual and automatic updates alike; the UpdateIWBBoardApp state
                // reads it together with gotIWBUpdateResult.
                infoAutoUpdate.progressStateIWBApp = success ? UpdateProgressState.Success : UpdateProgressState.Failed;
                gotIWBUpdateResult = true;
            }));
        }   

        void remoteControl_ConnectionStatusChanged(JALRATRARemoteControl sender, ConnectionStatus connectionStatus)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // On disconnect every waiting modal window is closed, with AllowClose set first
                // because each was opened with closing disabled.
                if (connectionStatus == ConnectionStatus.Disconnected)
                {
                    if (modalWindowForRMSUpdate != null)
                    {
                        modalWindowForRMSUpdate.AllowClose = true;
                        modalWindowForRMSUpdate.Close();
                        modalWindowForRMSUpdate = null;
                    }
                    if (modalWindowForIWBUpdate != null)
                    {
                        modalWindowForIWBUpdate.AllowClose = true;
                        modalWindowForIWBUpdate.Close();
                        modalWindowForIWBUpdate = null;
                    }
                    // Closing the file-check window also stops the timer, so ProcessAutoUpdate no
                    // longer ticks without a connection.
                    if (modalWindowForAutoUpdateFileCheck != null)
                    {
                        modalWindowForAutoUpdateFileCheck.AllowClose = true;
                        modalWindowForAutoUpdateFileCheck.Close();
                        modalWindowForAutoUpdateFileCheck = null;
                        if (timerForAutoUpdate != null)
                        {
                            timerForAutoUpdate.Dispose();
                            timerForAutoUpdate = null;
                        }
                    }
                    // the main board firmware step disconnects and reconnects itself
                    if (modalWindowForAutoUpdate != null && infoAutoUpdate.state != AutoUpdateState.UpdateFirmware)
                    {
                        // Outside the firmware step, losing the link ends the run and stops the
                        // timer; the window is nulled, so no summary is shown.
                        modalWindowForAutoUpdate.AllowClose = true;
                        modalWindowForAutoUpdate.Close();
                        modalWindowForAutoUpdate = null;
                        if (timerForAutoUpdate != null)
                        {
                            timerForAutoUpdate.Dispose();
                            timerForAutoUpdate = null;
                        }
                    }
                }
            }));
        }
        #region Events

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            // Only picks the path; the file is validated when the update starts.
            var dialog = new System.Windows.Forms.OpenFileDialog();

            dialog.Filter = "Firmware File|*.bin";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FirmwareFilename = dialog.FileName;
            }
        }

        private void initializeButton_Click(object sender, RoutedEventArgs e)
        {
            // A factory reset needs a Yes answer; the controller is then told to initialize its
            // setup and the link is closed.
            MessageBoxResult answer = MainWindow.ShowMessageBox(Texts.Confirm, Texts.FactoryDefaultWarning + Environment.NewLine +
                                                                Texts.ConnnectionLostWarning + Environment.NewLine + Texts.DoYouWantToProceed, MessageBoxImage.Warning, MessageBoxButton.YesNo);
            if (answer == MessageBoxResult.Yes)
            {
                remoteControl.SendAppsTestCommand(JALRATRARemoteControl.AppsTestCommand.InitializeSetup, null);

                // The 2 s sleep runs on the UI thread, so the disconnect does not follow the
                // command at once and the window stays unresponsive meanwhile.
                Mouse.OverrideCursor = Cursors.Wait;
                System.Threading.Thread.Sleep(2000);

                MainWindow.DisconnectCommand.Execute(null, this);
                Mouse.OverrideCursor = null;
            }
        }

        private void loadFromFileButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();

            dialog.Filter = "XML File|*.xml";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Loading runs on the UI thread under a wait cursor; a false return shows a
                // generic failure box.
                bool loaded = remoteControl.LoadAllConfiguration(dialog.FileName);
                Mouse.OverrideCursor = null;
                if (!loaded)
                {
                    MainWindow.ShowMessageBox(Texts.Error, Texts.Failed, MessageBoxImage.Error, MessageBoxButton.OK);
                }
            }
        }

        private void saveToFileButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.SaveFileDialog();

            dialog.Filter = "XML File|*.xml";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Same as loading, but without a wait cursor.
                if (!remoteControl.SaveAllConfiguration(dialog.FileName))
                {
                    MainWindow.ShowMessageBox(Texts.Error, Texts.Failed, MessageBoxImage.Error, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Validates and flashes the main-board firmware. The preconditions are checked in order: a
        /// serial connection, an existing file, and a file whose embedded VTOR tag decodes to
        /// 0x8020000. The worker starts before ShowDialog, and DoWork closes the modal window in
        /// its finally block, so ShowDialog returns only when the flash has ended.
        /// </summary>
        private void updateButton_Click(object sender, RoutedEventArgs e)
        {
            ModalWindow modalWindow;

            if (remoteControl.ConnectionType != ConnectionType.Serial)
            {
                MainWindow.ShowMessageBox(Texts.Error, Texts.FirmwareUpdateAsSerialNotification, MessageBoxImage.Error, MessageBoxButton.OK);
                return;
            }
            if (!File.Exists(FirmwareFilename))
            {
                MainWindow.ShowMessageBox(Texts.Error, Texts.FirmwareFileNotFound, MessageBoxImage.Error, MessageBoxButton.OK);
                return;
            }
            // A tag VTOR:0802, for example, yields 0x8020000 and passes; a file of 256 KiB or
            // more, or one without the tag, yields 0 and is rejected.
            UInt32 startAddress = DetermineFirmwareStartAddress(FirmwareFilename);
            if (startAddress != 0x8020000)     // Flash iROM1 start address
            {
                MainWindow.ShowMessageBox(Texts.Error, "잘못된 펌웨어 파일입니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                return;
            }

            // Remembered only once the file has passed validation.
            Settings.systemSettings.RecentFirmwareFile = FirmwareFilename;

            modalWindow = new ModalWindow(false, null);

            IsNotUpdating = false;
            UpdateProgress = 0;
            // Must be set before RunWorkerAsync, because the shared worker handlers read it to
            // pick the file and progress bar.
            forRMSMicom = false;

            updateWorker = new BackgroundWorker();
            updateWorker.WorkerReportsProgress = true;
            updateWorker.WorkerSupportsCancellation = true;
            updateWorker.DoWork += new DoWorkEventHandler(updateWorker_DoWork);
            updateWorker.ProgressChanged += new ProgressChangedEventHandler(updateWorker_ProgressChanged);
            updateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateWorker_RunWorkerCompleted);
            // The modal window is the worker argument so DoWork can close it.
            updateWorker.RunWorkerAsync(modalWindow);


            // Closing is disabled so the user cannot dismiss the window while flashing.
            modalWindow.AllowClose = false;
            modalWindow.ShowDialog();
        }

        /// <summary>
        /// Runs on a worker thread. The result is true only when UpdateFirmware succeeds and no
        /// cancellation is pending. Any exception becomes false instead of reaching
        /// RunWorkerCompleted as an error.
        /// </summary>
        void updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Saved before flashing so RunWorkerCompleted can restore the port speed
                // afterwards.
                baudrateConnected = remoteControl.Baudrate;

                string source;
                if (forRMSMicom)
                {
                    source = RMSMicomFilename;
                }
                else
                {
                    source = FirmwareFilename;
                }

                // The worker is passed so UpdateFirmware can report progress and see cancellation
                // requests.
                if (remoteControl.UpdateFirmware(source, forRMSMicom, updateWorker))
                {
                    if (updateWorker.CancellationPending)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        e.Result = true;
                    }
                }
                else
                {
                    e.Result = false;
                }
            }
            catch (Exception)
            {
                e.Result = false;
            }
            finally
            {
                // Runs in every outcome. Invoke waits until the window is closed on the UI thread,
                // which ends the ShowDialog call in the button handler.
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)(() =>
                {
                    ModalWindow modalWindow = e.Argument as ModalWindow;
                    modalWindow.AllowClose = true;
                    modalWindow.Close();
                }));
            }


           
        }

        /// <summary>
        /// Routes the percentage to whichever progress bar forRMSMicom selects.
        /// </summary>
        void updateWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
            (Action)(() =>
            {
                if (forRMSMicom)
                {
                    UpdateRMSMicomProgress = e.ProgressPercentage;
                }
                else
                {
                    UpdateProgress = e.ProgressPercentage;
                }
            }));
        }

        /// <summary>
        /// Shows the outcome, re-enables the matching controls and restores the saved baudrate.
        /// !e.Cancelled is tested first, since reading Result from a cancelled run throws.
        /// </summary>
        void updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
            (Action)(() =>
            {


                if (!e.Cancelled && (bool)e.Result)
                {
                    if (forRMSMicom)
                    {
                        UpdateRMSMicomProgress = 100;
                    }
                    else
                    {
                        UpdateProgress = 100;
                    }
                    MainWindow.ShowMessageBox(Texts.Information, Texts.UpdateComplete, MessageBoxImage.None, MessageBoxButton.OK);
                }
                else
                {
                    MainWindow.ShowMessageBox(Texts.Error, Texts.UpdateFailed, MessageBoxImage.Error, MessageBoxButton.OK);
                }
                if (forRMSMicom)
                {
                    IsRMSMicomNotUpdating = true;
                }
                else
                {
                    IsNotUpdating = true;
                }
                // Restored whether or not the flash succeeded.
                remoteControl.Baudrate = baudrateConnected;
                // After a success, a second box asks the user to reconnect once the controller has
                // rebooted.
                if (!e.Cancelled && (bool)e.Result)
                {
                    MainWindow.ShowMessageBox(Texts.Information, Texts.UpdateAfterWarning + Environment.NewLine + Texts.PleaseReconnectAfterRebootProperly, MessageBoxImage.Asterisk, MessageBoxButton.OK);
                }

            }));
            
        }

        private void browseRMSMicomButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();

            dialog.Filter = "Firmware File|*.bin";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                RMSMicomFilename = dialog.FileName;
            }
        }

        /// <summary>
        /// Same flow as updateButton_Click, but for the RMS micom. The VTOR tag must decode to
        /// 0x8010000, for example VTOR:0801, and forRMSMicom is set true so the shared handlers use
        /// the RMS file and progress bar.
        /// </summary>
        private void updateRMSMicomButton_Click(object sender, RoutedEventArgs e)
        {
            if (remoteControl.ConnectionType != ConnectionType.Serial)
            {
                MainWindow.ShowMessageBox(Texts.Error, Texts.FirmwareUpdateAsSerialNotification, MessageBoxImage.Error, MessageBoxButton.OK);
                return;
            }
            if (!File.Exists(RMSMicomFilename))
            {
                MainWindow.ShowMessageBox(Texts.Error, Texts.FirmwareFileNotFound, MessageBoxImage.Error, MessageBoxButton.OK);
                return;
            }
            UInt32 startAddress = DetermineFirmwareStartAddress(RMSMicomFilename);
            if (startAddress != 0x8010000)     // Flash RMS iROM start address
            {
                MainWindow.ShowMessageBox(Texts.Error, "잘못된 펌웨어 파일입니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                return;
            }

            Settings.systemSettings.RecentRMSMicomFile = RMSMicomFilename;

            ModalWindow modalWindow = new ModalWindow(false, null);

            IsRMSMicomNotUpdating = false;
            UpdateRMSMicomProgress = 0;
            forRMSMicom = true;

            updateWorker = new BackgroundWorker();
            updateWorker.WorkerReportsProgress = true;
            updateWorker.WorkerSupportsCancellation = true;
            updateWorker.DoWork += new DoWorkEventHandler(updateWorker_DoWork);
            updateWorker.ProgressChanged += new ProgressChangedEventHandler(updateWorker_ProgressChanged);
            updateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateWorker_RunWorkerCompleted);
            updateWorker.RunWorkerAsync(modalWindow);

            modalWindow.AllowClose = false;
            modalWindow.ShowDialog();
        }

        /// <summary>
        /// Only sends the request; the status text is replaced when RMSUSBMemoryStatusGot arrives.
        /// </summary>
        private void checkRMSUSBMemoryButton_Click(object sender, RoutedEventArgs e)
        {
            RMSUSBMemoryStatus = "확인 중...";
            IsRMSAppUpdateEnabled = false;
            // Asks for the RMS app item only, unlike the auto update, which asks for all items.
            remoteControl.CheckRMSUSBMemory(RMSUSBCheckingItem.RMSApp);
        }

        /// <summary>
        /// Opens a modal window that RMSVersionGot closes when the board reports its new version. A
        /// true return from ShowDialogUntilTimeout(180) is treated as a timeout, and an error
        /// advising a power cycle is shown.
        /// </summary>
        private void updateRMSAppButton_Click(object sender, RoutedEventArgs e)
        {
            modalWindowForRMSUpdate = new ModalWindow(false, null);
            remoteControl.StartRMSUpdate(RMSUSBUpdateItem.RMSApp);
            if (modalWindowForRMSUpdate.ShowDialogUntilTimeout(180))
            {
                MainWindow.ShowMessageBox(Texts.Error, "대기시간이 초과되었습니다.\nRMS 보드 펌웨어 업데이트 중 문제가 생겼을 수 있습니다.\n컨트롤러 전원을 껐다가 켠 후 다시 시도해 주시기 바랍니다.", MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }


        /// <summary>
        /// Sends the IWB USB check; IWBUpdateFileInfoGot later fills the status and enables the
        /// update.
        /// </summary>
        private void checkIWBUSBMemoryButton_Click(object sender, RoutedEventArgs e)
        {
            IWBUSBMemoryStatus = "확인 중...";
            IsIWBUpdateEnabled = false;
            remoteControl.CheckIWBUSBMemory();
        }

        /// <summary>
        /// Waits in a modal window until IWBUpdateResultGot or a disconnect closes it; this path
        /// has no timeout.
        /// </summary>
        private void updateIWBButton_Click(object sender, RoutedEventArgs e)
        {
            modalWindowForIWBUpdate = new ModalWindow(false, null);
            remoteControl.StartIWBApplicationUpdate();
            modalWindowForIWBUpdate.AllowClose = false;
            modalWindowForIWBUpdate.ShowDialog();
        }
        /// <summary>
        /// Reads the firmware file and looks for the ASCII tag VTOR: followed by four decimal
        /// digits. Each digit is shifted in as one hex nibble, and the result is then shifted left
        /// 16 bits. For example, VTOR:0802 gives 0x0802 and then 0x08020000. Files of 256 KiB or
        /// more are not scanned and give 0. A non-digit among the four places resets the value to 0
        /// before the shift. The value is not reset between matches, so a second tag is shifted
        /// onto the first.
        /// </summary>
        UInt32 DetermineFirmwareStartAddress(string filename)
        {
            UInt32 startAddress = 0;
            FileStream fs = File.OpenRead(filename);
            if (fs.Length < 256 * 1024)
            {
                byte[] raw = new byte[fs.Length];
                int len = (int)fs.Length;
                fs.Read(raw, 0, len);

                byte[] checkVtor = Encoding.ASCII.GetBytes("VTOR:");
                // Limits the start index so the five tag bytes fit inside the buffer.
                len -= checkVtor.Length;
                for (int i = 0; i < len; i++)
                {
                    int j;
                    for (j = 0; j < checkVtor.Length; j++)
                    {
                        if (raw[i + j] != checkVtor[j])
                        {
                            break;
                        }
                    }
                    if (j == checkVtor.Length)
                    {
                        for (j = 0; j < 4; j++)
                        {
                            if (raw[i + checkVtor.Length + j] >= '0' && raw[i + checkVtor.Length + j] <= '9')
                            {
                                // Shifting in the digits 0, 8, 0, 2 gives 0x0, 0x08, 0x080 and
                                // finally 0x0802.
                                startAddress <<= 4;
                                startAddress |= (UInt32)(raw[i + checkVtor.Length + j] - '0');
                            }
                            else
                            {
                                startAddress = 0;
                                break;
                            }

                        }
                        startAddress <<= 16;
                    }
                }
            }

            fs.Close();

            return startAddress;
        }

        /// <summary>
        /// Starts the automatic update. Every per-device flag, result and counter is cleared and
        /// the machine is put at its first state. The timer fires 100 ms later and then every 1000
        /// ms, so countWaiting counts roughly seconds. The file-check window is shown modally, and
        /// ProcessAutoUpdate keeps running through BeginInvoke while it is open.
        /// </summary>
        private void updateAutoButton_Click(object sender, RoutedEventArgs e)
        {
            infoAutoUpdate.isIWBUpdateEnabled = false;
            infoAutoUpdate.isRMSAppUpdateEnabled = false;
            infoAutoUpdate.isRMSMicomUpdateEnabled = false;
            infoAutoUpdate.isFirmwareUpdateEnabled = false;

            infoAutoUpdate.progressStateIWBApp = UpdateProgressState.NoStart;
            infoAutoUpdate.progressStateRMSApp = UpdateProgressState.NoStart;
            infoAutoUpdate.progressStateRMSMicom = UpdateProgressState.NoStart;
            infoAutoUpdate.progressStateFirmware = UpdateProgressState.NoStart;

            infoAutoUpdate.numofUpdateDevice = 0;
            infoAutoUpdate.countUpdatingDevice = 0;

            infoAutoUpdate.state = AutoUpdateState.CheckIWBUSBMemory;
            infoAutoUpdate.isStateStarting = true;
            // The single-argument Timer constructor passes the timer itself as the callback state,
            // which the callback uses to dispose it.
            timerForAutoUpdate = new System.Threading.Timer(TimerCallback_AutoUpdateTimeout);
            timerForAutoUpdate.Change(100, 1000);
            modalWindowForAutoUpdateFileCheck = new ModalWindow(false, "업데이트 파일을 확인 중 입니다.\n\n잠시만 기다려 주십시오.");
            modalWindowForAutoUpdateFileCheck.AllowClose = false;
            modalWindowForAutoUpdateFileCheck.ShowDialog();
        }

        /// <summary>
        /// Runs on a thread-pool thread and hands each tick to the Dispatcher, so ProcessAutoUpdate
        /// and the reply handlers never run at the same time. When a tick returns false, the timer
        /// is disposed and the outcome is reported.
        /// </summary>
        private void TimerCallback_AutoUpdateTimeout(object state)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (!ProcessAutoUpdate())
                {
                    ((Timer)state).Dispose();
                    timerForAutoUpdate = null;

                    // A confirmed run has a progress window. Zero targets means nothing to update,
                    // and equal counts mean every target succeeded. Otherwise each enabled device
                    // is listed as succeeded, failed or not run.
                    if (modalWindowForAutoUpdate != null)
                    { 
                        modalWindowForAutoUpdate.AllowClose = true;
                        modalWindowForAutoUpdate.Close();
                        modalWindowForAutoUpdate = null;
                        if(infoAutoUpdate.numofUpdateDevice == 0)
                        {
                            MainWindow.ShowMessageBox(Texts.Information, "업데이트 할 파일이 없습니다.", MessageBoxImage.None, MessageBoxButton.OK);
                        }
                        else if(infoAutoUpdate.countUpdatingDevice == infoAutoUpdate.numofUpdateDevice)
                        {
                            MainWindow.ShowMessageBox(Texts.Information, "업데이트 완료", MessageBoxImage.None, MessageBoxButton.OK);
                        }
                        else
                        {
                            // NoStart maps to the not-run text, for example when a timeout stopped
                            // the run before that device's step.
                            Func<UpdateProgressState, string> GetProgressStateString = (UpdateProgressState progressState) =>
                            {
                                return progressState == UpdateProgressState.Success ? "완료\n" :
                                    progressState == UpdateProgressState.Failed ? "실패\n" : "실행 안 함\n";
                            };
                            string strFail = "모든 업데이트를 완료하지 못했습니다.\n\n";
                            if (infoAutoUpdate.isFirmwareUpdateEnabled)
                            {
                                strFail += String.Format("- 메인 보드 마이컴 펌웨어 : ");
                                strFail += GetProgressStateString(infoAutoUpdate.progressStateFirmware);
                            }
                            if (infoAutoUpdate.isRMSMicomUpdateEnabled)
                            {
                                strFail += String.Format("- RMS 보드 마이컴 펌웨어 : ");
                                strFail += GetProgressStateString(infoAutoUpdate.progressStateRMSMicom);
                            }
                            if (infoAutoUpdate.isRMSAppUpdateEnabled)
                            {
                                strFail += String.Format("- RMS 보드 펌웨어 : ");
                                strFail += GetProgressStateString(infoAutoUpdate.progressStateRMSApp);
                            }
                            if (infoAutoUpdate.isIWBUpdateEnabled)
                            {
                                strFail += String.Format("- IWB 앱 : ");
                                strFail += GetProgressStateString(infoAutoUpdate.progressStateIWBApp);
                            }
                            MainWindow.ShowMessageBox(Texts.Error, strFail, MessageBoxImage.Error, MessageBoxButton.OK);
                        }
                    }
                    else if (modalWindowForAutoUpdateFileCheck != null)
                    {
                        // With no progress window, the run stopped before confirmation: zero
                        // targets means nothing was found, and anything else means the check
                        // itself failed. If the user answered No, both windows are already null
                        // and nothing is shown.
                        modalWindowForAutoUpdateFileCheck.AllowClose = true;
                        modalWindowForAutoUpdateFileCheck.Close();
                        modalWindowForAutoUpdateFileCheck = null;
                        if (infoAutoUpdate.numofUpdateDevice == 0)
                            MainWindow.ShowMessageBox(Texts.Information, "업데이트 할 파일이 없습니다.", MessageBoxImage.None, MessageBoxButton.OK);
                        else
                            MainWindow.ShowMessageBox(Texts.Error, "업데이트 파일을 확인할 수 없습니다.", MessageBoxImage.Error, MessageBoxButton.OK);
                    }                    
                }
            }));
        }
        /// <summary>
        /// Order of the auto-update steps. Each step moves to the next listed state, and a device
        /// with nothing to update passes through its state on the following tick.
        /// </summary>
        enum AutoUpdateState
        {
            Idle = 0x00,
            CheckIWBUSBMemory,
            CheckRMSUSBMemory,
            ConfirmUpdate,
            PrepareUpdate,
            UpdateRMSApp,
            UpdateRMSMicom,
            RecheckRMSUSBMemory,
            UpdateFirmware,            
            WaitingIWBServiceReady,
            RecheckIWBUSBMemory,
            UpdateIWBBoardApp,
            FinalizeUpdate
        }
        /// <summary>
        /// Per-device outcome used in the failure summary.
        /// </summary>
        enum UpdateProgressState
        {
            NoStart = 0x00,
            Success,
            Failed
        }
        /// <summary>
        /// Shared record of one auto-update run. countWaiting counts timer ticks within the current
        /// state, numofUpdateDevice is the number of devices to update, and countUpdatingDevice is
        /// how many of them finished successfully.
        /// </summary>
        struct AutoUpdateInfo
        {
            public AutoUpdateState state;
            public bool isStateStarting;
            public int countWaiting;

            public bool isIWBUpdateEnabled;
            public byte[] versionIWBApp;
            public UpdateProgressState progressStateIWBApp;

            public bool isRMSAppUpdateEnabled;
            public byte[] versionRMSApp;
            public UpdateProgressState progressStateRMSApp;

            public bool isRMSMicomUpdateEnabled;
            public byte[] versionRMSMicom;
            public UpdateProgressState progressStateRMSMicom;

            public bool isFirmwareUpdateEnabled;
            public byte[] versionFirmware;
            public UpdateProgressState progressStateFirmware;

            public int numofUpdateDevice;
            public int countUpdatingDevice;
        }
        /// <summary>
        /// One tick of the auto-update state machine, called on the Dispatcher about once a second.
        /// In each state, the starting tick (isStateStarting true) sends the state's request and
        /// resets countWaiting. The waiting ticks then poll the reply flags set by the event
        /// handlers or time out by tick count. Returning false stops the timer and lets the
        /// callback report the result.
        /// </summary>
        bool ProcessAutoUpdate()
        {
            bool timerContinue = true;
            switch (infoAutoUpdate.state)
            {
                case AutoUpdateState.CheckIWBUSBMemory :
                    if (infoAutoUpdate.isStateStarting)
                    {
                        // Without an IWB board, the state changes while isStateStarting stays
                        // true, so the RMS check starts on the next tick.
                        if(isIWBBoardPresent)
                        {
                            gotIWBUpdateFileInfo = false;
                            IsIWBUpdateEnabled = false;
                            remoteControl.CheckIWBUSBMemory();
                            infoAutoUpdate.isStateStarting = false;
                            infoAutoUpdate.countWaiting = 0;
                        }
                        else
                        {
                            infoAutoUpdate.state = AutoUpdateState.CheckRMSUSBMemory;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        // A reply, or 8 ticks with none, ends the wait.
                        if (gotIWBUpdateFileInfo || infoAutoUpdate.countWaiting == 8) // 8 seconds timeout
                        {
                            // A usable IWB file counts as one update target.
                            if (IsIWBUpdateEnabled)
                            {
                                infoAutoUpdate.isIWBUpdateEnabled = true;
                                infoAutoUpdate.numofUpdateDevice++;
                            }
                            else if(infoAutoUpdate.countWaiting < 4)
                            {
                                // retry
                                gotIWBUpdateFileInfo = false;
                                // An unusable reply before the fourth tick is retried. For
                                // example, a negative reply at tick 2 resends the check, while one
                                // at tick 5 is accepted as no IWB update.
                                remoteControl.CheckIWBUSBMemory();
                                break;
                            }
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.state = AutoUpdateState.CheckRMSUSBMemory;
                        }
                    }
                    break;
                case AutoUpdateState.CheckRMSUSBMemory:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        if (IsRMSBoardInstalled)
                        {
                            gotRMSUSBMemoryStatus = false;
                            IsRMSAppUpdateEnabled = false;
                            // Asks for all items at once, so RMSUSBMemoryStatusGot also sets the
                            // firmware and RMS micom flags that ConfirmUpdate counts.
                            remoteControl.CheckRMSUSBMemory(RMSUSBCheckingItem.All);
                            infoAutoUpdate.isStateStarting = false;
                            infoAutoUpdate.countWaiting = 0;
                        }
                        else
                        {
                            infoAutoUpdate.state = AutoUpdateState.ConfirmUpdate;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        if (gotRMSUSBMemoryStatus || infoAutoUpdate.countWaiting == 8) // 8 seconds timeout
                        {
                            if (IsRMSAppUpdateEnabled)
                            {
                                infoAutoUpdate.isRMSAppUpdateEnabled = true;
                                infoAutoUpdate.numofUpdateDevice++;
                            }
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.state = AutoUpdateState.ConfirmUpdate;
                        }
                    }
                    break;
                // The main-board firmware and RMS micom targets are counted here, because the RMS
                // check only set their flags. For example, IWB 1 + RMS app 1 + firmware 1 gives 3.
                case AutoUpdateState.ConfirmUpdate:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        if (infoAutoUpdate.isFirmwareUpdateEnabled)
                        {
                            infoAutoUpdate.numofUpdateDevice++;
                        }
                        if (infoAutoUpdate.isRMSMicomUpdateEnabled)
                        {
                            infoAutoUpdate.numofUpdateDevice++;
                        }
                        // No targets stops the run; the callback then reports that there is
                        // nothing to update.
                        if(infoAutoUpdate.numofUpdateDevice == 0)
                        {
                            timerContinue = false;
                        }
                        else
                        {
                            gotUpdateConfirm = false;
                            // The confirmation box runs through BeginInvoke so this tick returns
                            // at once. Later ticks keep executing inside the message loops of the
                            // box and the progress window, and they poll gotUpdateConfirm.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                modalWindowForAutoUpdateFileCheck.AllowClose = true;
                                modalWindowForAutoUpdateFileCheck.Close();
                                modalWindowForAutoUpdateFileCheck = null;
                                string msg = "업데이트 파일이 확인되었습니다.\n\n";
                                if (infoAutoUpdate.isFirmwareUpdateEnabled)
                                {
                                    msg += String.Format("- 메인 보드 마이컴 펌웨어 버전 : v{0}.{1}\n",
                                        infoAutoUpdate.versionFirmware[0], infoAutoUpdate.versionFirmware[1]);
                                }
                                if (infoAutoUpdate.isRMSMicomUpdateEnabled)
                                {
                                    msg += String.Format("- RMS 보드 마이컴 펌웨어 버전 : v{0}.{1}\n",
                                        infoAutoUpdate.versionRMSMicom[0], infoAutoUpdate.versionRMSMicom[1]);
                                }
                                if (infoAutoUpdate.isRMSAppUpdateEnabled)
                                {
                                    msg += String.Format("- RMS 보드 펌웨어 버전 : v{0}.{1}.{2}.{3}\n",
                                        infoAutoUpdate.versionRMSApp[0], infoAutoUpdate.versionRMSApp[1], infoAutoUpdate.versionRMSApp[2], infoAutoUpdate.versionRMSApp[3]);
                                }
                                if (infoAutoUpdate.isIWBUpdateEnabled)
                                {
                                    msg += String.Format("- IWB 앱 버전 : v{0}.{1}.{2}\n",
                                        infoAutoUpdate.versionIWBApp[0], infoAutoUpdate.versionIWBApp[1], infoAutoUpdate.versionIWBApp[2]);
                                }
                                msg += "\n업데이트를 진행하시겠습니까?";

                                resultUpdateConfirm = MainWindow.ShowMessageBox(Texts.Information, msg, MessageBoxImage.Question, MessageBoxButton.YesNo);
                                // Set before the progress window opens, because ShowDialog does
                                // not return until the run ends.
                                gotUpdateConfirm = true;
                                if(resultUpdateConfirm == MessageBoxResult.Yes)
                                {
                                    modalWindowForAutoUpdate = new ModalWindow(true, null);
                                    modalWindowForAutoUpdate.AllowClose = false;
                                    modalWindowForAutoUpdate.ShowDialog();
                                }
                            }));
                            infoAutoUpdate.isStateStarting = false;
                            infoAutoUpdate.countWaiting = 0;
                        }
                    }
                    else
                    {
                        // No timeout here; the run waits as long as the box stays open.
                        infoAutoUpdate.countWaiting++;
                        if (gotUpdateConfirm)
                        {
                            if (resultUpdateConfirm == MessageBoxResult.Yes)
                            {
                                infoAutoUpdate.isStateStarting = true;
                                infoAutoUpdate.state = AutoUpdateState.PrepareUpdate;
                            }
                            else
                            {
                                // A No answer stops the run; both windows are null by then, so the
                                // callback shows nothing.
                                timerContinue = false;
                            }                            
                        }
                    }
                    break;
                case AutoUpdateState.PrepareUpdate:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        // Shows 10 percent, then waits two ticks before the first device step.
                        modalWindowForAutoUpdate.SetProgress("업데이트를 준비 중입니다...", 10);
                        infoAutoUpdate.isStateStarting = false;
                        infoAutoUpdate.countWaiting = 0;
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        if (infoAutoUpdate.countWaiting == 2)
                        {
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.state = AutoUpdateState.UpdateRMSApp;
                        }
                    }
                    break;
                case AutoUpdateState.UpdateRMSApp:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        if (infoAutoUpdate.isRMSAppUpdateEnabled)
                        { 
                            gotRMSVersion = false;
                            remoteControl.StartRMSUpdate(RMSUSBUpdateItem.RMSApp);
                            infoAutoUpdate.isStateStarting = false;
                            infoAutoUpdate.countWaiting = 0;

                            string strProgress = string.Format("{0}/{1} RMS 보드 펌웨어 업데이트 중...", infoAutoUpdate.countUpdatingDevice + 1, infoAutoUpdate.numofUpdateDevice);
                            // Progress runs from 10 to 100 in equal shares, and numofUpdateDevice
                            // is at least 1 here because ConfirmUpdate stops at zero. With 3
                            // targets and none finished this gives 10; after one it gives 10 +
                            // 90/3 = 40.
                            int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                            modalWindowForAutoUpdate.SetProgress(strProgress, percentProgress);
                        }
                        else
                        {
                            // Preloading 15 makes UpdateRMSMicom start on its first tick, instead
                            // of pausing 16 ticks as it does after an RMS app update.
                            infoAutoUpdate.countWaiting = 15;
                            infoAutoUpdate.state = AutoUpdateState.UpdateRMSMicom;
                        }
                        
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        // RMSVersionGot sets this when the board reports its version after the
                        // update.
                        if (gotRMSVersion)
                        {
                            infoAutoUpdate.countUpdatingDevice++;
                            infoAutoUpdate.progressStateRMSApp = UpdateProgressState.Success;
                            int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                            modalWindowForAutoUpdate.SetProgress(percentProgress);
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.countWaiting = 0;
                            infoAutoUpdate.state = AutoUpdateState.UpdateRMSMicom;
                        }
                        else if(infoAutoUpdate.countWaiting == 240) // 4 minutes timeout
                        {
                            // 240 ticks without a reply marks the RMS app as failed and stops the
                            // run.
                            infoAutoUpdate.progressStateRMSApp = UpdateProgressState.Failed;
                            timerContinue = false; 
                        }
                    }
                    break;
                case AutoUpdateState.UpdateRMSMicom:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        if (infoAutoUpdate.isRMSMicomUpdateEnabled)
                        {
                            // Counts up to 16 before starting: 0 after a finished RMS app update
                            // gives a 16-tick pause, while the 15 preloaded after a skip gives
                            // none.
                            infoAutoUpdate.countWaiting++;
                            if(infoAutoUpdate.countWaiting == 16)
                            {
                                gotRMSVersion = false;
                                remoteControl.StartRMSUpdate(RMSUSBUpdateItem.RMSMicom);
                                infoAutoUpdate.isStateStarting = false;
                                infoAutoUpdate.countWaiting = 0;

                                string strProgress = string.Format("{0}/{1} RMS 보드 마이컴 펌웨어 업데이트 중...", infoAutoUpdate.countUpdatingDevice + 1, infoAutoUpdate.numofUpdateDevice);
                                int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                                modalWindowForAutoUpdate.SetProgress(strProgress, percentProgress);
                            }
                        }
                        else
                        {
                            // Skipping keeps isStateStarting true, so the recheck state starts on
                            // the next tick.
                            infoAutoUpdate.countWaiting = 0;
                            infoAutoUpdate.state = AutoUpdateState.RecheckRMSUSBMemory;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        if (gotRMSVersion)
                        {
                            infoAutoUpdate.countUpdatingDevice++;
                            infoAutoUpdate.progressStateRMSMicom = UpdateProgressState.Success;
                            int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                            modalWindowForAutoUpdate.SetProgress(percentProgress);
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.countWaiting = 0;
                            infoAutoUpdate.state = AutoUpdateState.RecheckRMSUSBMemory;
                        }
                        else if (infoAutoUpdate.countWaiting == 120) // 2 minutes timeout
                        {
                            // Fails after 120 ticks without a version reply.
                            infoAutoUpdate.progressStateRMSMicom = UpdateProgressState.Failed;
                            timerContinue = false;
                        }
                    }
                    break;
                // Before the main-board update, SelectDeviceLinkToExternalUSB(true) is called at
                // tick 1. At tick 8 the USB is checked again with the firmware flag cleared, and
                // RMSUSBMemoryStatusGot sets the flag back only if the firmware file is still
                // usable.
                case AutoUpdateState.RecheckRMSUSBMemory:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        if (infoAutoUpdate.isFirmwareUpdateEnabled)
                        {
                            infoAutoUpdate.countWaiting++;
                            if (infoAutoUpdate.countWaiting == 1)
                            {
                                remoteControl.SelectDeviceLinkToExternalUSB(true);
                            }
                            else if (infoAutoUpdate.countWaiting == 8)
                            {
                                gotRMSUSBMemoryStatus = false;
                                infoAutoUpdate.isFirmwareUpdateEnabled = false;
                                remoteControl.CheckRMSUSBMemory(RMSUSBCheckingItem.All);
                                infoAutoUpdate.isStateStarting = false;
                                infoAutoUpdate.countWaiting = 0;
                            }
                        }
                        else
                        {
                            // With no firmware target, UpdateFirmware is entered with
                            // isStateStarting still true and passes straight through.
                            infoAutoUpdate.state = AutoUpdateState.UpdateFirmware;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        if (gotRMSUSBMemoryStatus)
                        {
                            if (infoAutoUpdate.isFirmwareUpdateEnabled)
                            {
                                infoAutoUpdate.isStateStarting = true;
                                infoAutoUpdate.countWaiting = 0;
                                infoAutoUpdate.state = AutoUpdateState.UpdateFirmware;
                            }
                            else
                            { 
                                // The flag is restored so the failure summary still lists the
                                // firmware, whose state is still NoStart.
                                infoAutoUpdate.isFirmwareUpdateEnabled = true;
                                timerContinue = false;
                            }
                        }
                        else if (infoAutoUpdate.countWaiting == 8) // 8 seconds timeout
                        {
                            infoAutoUpdate.isFirmwareUpdateEnabled = true;
                            timerContinue = false;
                        }
                    }
                    break;
                case AutoUpdateState.UpdateFirmware:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        if (infoAutoUpdate.isFirmwareUpdateEnabled)
                        {
                            infoAutoUpdate.countWaiting++;
                            // Waits 8 ticks after the recheck before asking the RMS board to start
                            // the main-board update.
                            if (infoAutoUpdate.countWaiting == 8)
                            {
                                gotFirmwareVersion = false;
                                remoteControl.StartRMSUpdate(RMSUSBUpdateItem.Firmware);
                                infoAutoUpdate.isStateStarting = false;
                                infoAutoUpdate.countWaiting = 0;

                                string strProgress = string.Format("{0}/{1} 메인 보드 펌웨어 업데이트 중...", infoAutoUpdate.countUpdatingDevice + 1, infoAutoUpdate.numofUpdateDevice);
                                int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                                modalWindowForAutoUpdate.SetProgress(strProgress, percentProgress);                                
                            }
                        }
                        else
                        {
                            infoAutoUpdate.state = AutoUpdateState.WaitingIWBServiceReady;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        // The main board reboots during its update. At tick 2 the current baudrate
                        // is saved and the link is closed, and from tick 16 a reconnect is tried
                        // every 4 ticks (16, 20, 24 and so on). The disconnect handler leaves the
                        // progress window open in this state.
                        if (infoAutoUpdate.countWaiting == 2)
                        { // 2 seconds later
                            baudrateConnected = remoteControl.Baudrate;
                            MainWindow.DisconnectCommand.Execute(null, this);
                        }
                        else if (infoAutoUpdate.countWaiting >= 16 && infoAutoUpdate.countWaiting % 4 == 0)
                        {
                            remoteControl.Connect(Settings.remoteSettings.SerialPort, baudrateConnected, false);
                        }
                        // FirmwareVersionGot after a reconnect marks success; 120 ticks without it
                        // marks a failure.
                        if (gotFirmwareVersion)
                        {
                            infoAutoUpdate.countUpdatingDevice++;
                            infoAutoUpdate.progressStateFirmware = UpdateProgressState.Success;
                            int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                            modalWindowForAutoUpdate.SetProgress(percentProgress);
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.state = AutoUpdateState.WaitingIWBServiceReady;
                        }
                        else if (infoAutoUpdate.countWaiting == 120) // 2 minutes timeout
                        {
                            infoAutoUpdate.progressStateFirmware = UpdateProgressState.Failed;
                            timerContinue = false;
                        }
                    }
                    break;
                case AutoUpdateState.WaitingIWBServiceReady:
                    if(infoAutoUpdate.isStateStarting)
                    {
                        // With an IWB update pending, the next ticks wait for the IWB service on
                        // the reconnected controller.
                        if (infoAutoUpdate.isIWBUpdateEnabled)
                        {
                            infoAutoUpdate.isStateStarting = false;
                            infoAutoUpdate.countWaiting = 0;
                        }
                        else
                        {
                            infoAutoUpdate.state = AutoUpdateState.RecheckIWBUSBMemory;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        // Polled each tick. If the service is not ready after 40 ticks, the run
                        // stops without setting the IWB result, so the summary reports it as not
                        // run.
                        if (remoteControl.IsIWBServiceReady)
                        {
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.state = AutoUpdateState.RecheckIWBUSBMemory;
                        }
                        else if (infoAutoUpdate.countWaiting == 40)
                        {
                            timerContinue = false;
                        }
                    }
                    break;
                case AutoUpdateState.RecheckIWBUSBMemory:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        // Checks the IWB USB again; the verdict is read from IsIWBUpdateEnabled,
                        // which this starting tick clears.
                        if (infoAutoUpdate.isIWBUpdateEnabled)
                        {
                            gotIWBUpdateFileInfo = false;
                            IsIWBUpdateEnabled = false;
                            remoteControl.CheckIWBUSBMemory();
                            infoAutoUpdate.isStateStarting = false;
                            infoAutoUpdate.countWaiting = 0;
                        }
                        else
                        {
                            infoAutoUpdate.state = AutoUpdateState.UpdateIWBBoardApp;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        // An unusable reply before tick 4 is retried, and a later one stops the
                        // run, as do 8 ticks without any reply.
                        if (gotIWBUpdateFileInfo)
                        {
                            if (IsIWBUpdateEnabled)
                            {
                                infoAutoUpdate.isStateStarting = true;
                                infoAutoUpdate.state = AutoUpdateState.UpdateIWBBoardApp;
                            }
                            else if (infoAutoUpdate.countWaiting < 4)
                            {
                                // retry
                                gotIWBUpdateFileInfo = false;
                                remoteControl.CheckIWBUSBMemory();
                            }
                            else
                            {
                                timerContinue = false;
                            }
                        }
                        else if (infoAutoUpdate.countWaiting == 8) // 8 seconds timeout
                        {
                            timerContinue = false;
                        }
                    }
                    break;
                case AutoUpdateState.UpdateIWBBoardApp:
                    if (infoAutoUpdate.isStateStarting)
                    {
                        if (infoAutoUpdate.isIWBUpdateEnabled)
                        { 
                            gotIWBUpdateResult = false;
                            // IWBUpdateResultGot sets both gotIWBUpdateResult and
                            // progressStateIWBApp.
                            remoteControl.StartIWBApplicationUpdate();
                            infoAutoUpdate.isStateStarting = false;
                            infoAutoUpdate.countWaiting = 0;

                            string strProgress = string.Format("{0}/{1} IWB App 업데이트 중...", infoAutoUpdate.countUpdatingDevice + 1, infoAutoUpdate.numofUpdateDevice);
                            int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                            modalWindowForAutoUpdate.SetProgress(strProgress, percentProgress);
                        }
                        else
                        {
                            infoAutoUpdate.state = AutoUpdateState.FinalizeUpdate;
                        }
                    }
                    else
                    {
                        infoAutoUpdate.countWaiting++;
                        // Success needs both the reply and a Success state recorded by the
                        // handler; a failure reply, or 240 ticks without one, stops the run.
                        if (gotIWBUpdateResult && infoAutoUpdate.progressStateIWBApp == UpdateProgressState.Success)
                        {
                            infoAutoUpdate.countUpdatingDevice++;
                            infoAutoUpdate.progressStateIWBApp = UpdateProgressState.Success;
                            int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                            modalWindowForAutoUpdate.SetProgress(percentProgress);
                            infoAutoUpdate.isStateStarting = true;
                            infoAutoUpdate.state = AutoUpdateState.FinalizeUpdate;
                        }
                        else if (gotIWBUpdateResult || infoAutoUpdate.countWaiting == 240) // failed, or 4 minutes timeout
                        {
                            infoAutoUpdate.progressStateIWBApp = UpdateProgressState.Failed;
                            timerContinue = false;
                        }
                    }
                    break;
                case AutoUpdateState.FinalizeUpdate:
                    // Shows the final percentage for one tick, then stops. With all 3 targets
                    // done, for example, this is 10 + 3*90/3 = 100, and the callback reports
                    // completion.
                    if (infoAutoUpdate.isStateStarting)
                    {
                        int percentProgress = 10 + infoAutoUpdate.countUpdatingDevice * 90 / infoAutoUpdate.numofUpdateDevice;
                        modalWindowForAutoUpdate.SetProgress("업데이트를 마무리하는 중입니다...", percentProgress);
                        infoAutoUpdate.isStateStarting = false;
                        infoAutoUpdate.countWaiting = 0;
                    }
                    else
                    {
                        timerContinue = false;
                    }
                    break;
            }
            return timerContinue;
        }

        #endregion Events       
    }
}
