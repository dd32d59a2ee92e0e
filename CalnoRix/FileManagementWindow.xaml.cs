/*
 * Shows the recording files reported by a remote controller, moves the selected ones to the
 * controller's USB storage one at a time, and starts the erase of all recordings. SetRemoteControl
 * must be called after construction: it subscribes to the controller's events and asks for the
 * disk information. Controller events arrive off the UI thread, so each handler hands its work to
 * the Dispatcher. The move loop runs inside a progress window's Start callback and gets each
 * controller reply through the shared movingFileResult wait handle. Closing the window
 * unsubscribes from the controller and, if it is still connected, releases its USB link.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace CalnoRix
{
    public partial class FileManagementWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Outcome of a move run. The end of MoveToUSBMemoryButton_Click turns anything other than
        /// Success into an error message.
        /// </summary>
        private enum MovingFileResult
        {
            Success,
            NoResponse,
            StopedUnexpectedly,
            ErrorOccured,
        }

        /// <summary>
        /// Latest move reply from the controller. result is 0 for stopped, 1 for started and 2 for
        /// error, with errorCode holding the reason. The handler writes the fields and then signals
        /// waitResult so the move loop can read them.
        /// </summary>
        private struct MovingRecordingFileResult
        {
            public AutoResetEvent waitResult;
            public byte result;
            public byte errorCode;
        }

        #region Members
        private JALRATRARemoteControl remoteControl;
        private CollectionViewSource selectedFilesCVS;
        private string _informationForNoItems;
        private string _usbMemoryRemainedCapacity;
        private bool _isEraseButtonEnabled;
        /// <summary>
        /// The event starts unsignalled, and the move loop resets it before each request, so only a
        /// reply to that request can release the wait.
        /// </summary>
        private MovingRecordingFileResult movingFileResult = new MovingRecordingFileResult { waitResult = new AutoResetEvent(false) };
        #endregion

        #region PublicMethods
        public FileManagementWindow()
        {
            InitializeComponent();
            
            RecordingFiles = new ObservableCollection<RecordingFileInfo>();
            // The view wraps RecordingFiles itself, so removing an item from the list also drops
            // it from SelectedFiles.
            selectedFilesCVS = new CollectionViewSource() { Source = RecordingFiles };
            SelectedFiles = selectedFilesCVS.View;
            // The filter keeps only items whose IsSelected is true. A view does not re-run its
            // filter when an item's property changes, which is why recordingFile_SelectionChanged
            // calls Refresh.
            SelectedFiles.Filter = delegate(Object item) { return ((RecordingFileInfo)item).IsSelected; };
            // Tracks items as they are added and removed, so that each file's property changes can
            // refresh the selection view.
            RecordingFiles.CollectionChanged += new NotifyCollectionChangedEventHandler(recordingFiles_CollectionChanged);
            // XAML bindings resolve against this window's own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Must run before the window closes, because Window_Closing uses remoteControl without a
        /// null check. The disk information request sent here is answered through
        /// RecordingDiskInformationGot, which fills the list and replaces the "checking"
        /// placeholder text.
        /// </summary>
        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
            remoteControl.RecordingDiskInformationGot += new JALRATRARemoteControl.RecordingDiskInformationGotEventHandler(remoteControl_RecordingDiskInformationGot);
            remoteControl.MovingRecordingFileResultGot += new JALRATRARemoteControl.MovingRecordingFileResultGotEventHandler(remoteControl_MovingRecordingFileResultGot);
            remoteControl.RMSBoardNotificationGot += new JALRATRARemoteControl.RMSBoardNotificationGotEventHandler(remoteControl_RMSBoardNotificationGot);
            remoteControl.ConnectionStatusChanged += new JALRATRARemoteControl.ConnectionStatusChangedEventHandler(remoteControl_ConnectionStatusChanged);
            remoteControl.GetRecordingDiskInformation();
            InformationForNoItems = "녹화 파일 정보 확인하고 있습니다...";
        }
        #endregion

        #region Properties
        public ObservableCollection<RecordingFileInfo> RecordingFiles { get; set; }
        public ICollectionView SelectedFiles { get; set; }

        public string InformationForNoItems
        {
            get { return _informationForNoItems; }
            set
            {
                _informationForNoItems = value;
                NotifyPropertyChanged("InformationForNoItems");
            }
        }

        public string USBMemoryRemainedCapacity
        {
            get { return _usbMemoryRemainedCapacity; }
            set
            {
                _usbMemoryRemainedCapacity = value;
                NotifyPropertyChanged("USBMemoryRemainedCapacity");
            }
        }

        public bool IsEraseButtonEnabled
        {
            get { return _isEraseButtonEnabled; }
            set
            {
                _isEraseButtonEnabled = value;
                NotifyPropertyChanged("IsEraseButtonEnabled");
            }
        }
        #endregion

        #region INotifyPropertyChanged member
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when something is listening. The bindings on
        /// InformationForNoItems, USBMemoryRemainedCapacity and IsEraseButtonEnabled rely on it.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Note the argument order: title comes before message. The defaults give an OK button and
        /// no icon.
        /// </summary>
        private MessageBoxResult MessageBoxDisplay(string title, string message, MessageBoxImage icon = MessageBoxImage.None, MessageBoxButton button = MessageBoxButton.OK)
        {
            return this.messageBox.Show(title, message, icon, button);
        }
        #endregion

        #region Event handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Unsubscribing stops the controller from calling into this window after it has closed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            remoteControl.RecordingDiskInformationGot -= remoteControl_RecordingDiskInformationGot;
            remoteControl.MovingRecordingFileResultGot -= remoteControl_MovingRecordingFileResultGot;
            remoteControl.RMSBoardNotificationGot -= remoteControl_RMSBoardNotificationGot;
            remoteControl.ConnectionStatusChanged -= remoteControl_ConnectionStatusChanged;

            // The USB link release is sent only while a connection exists. On a disconnect-driven
            // close it is skipped whenever IsConnected is already false.
            if (remoteControl.IsConnected)
                remoteControl.SelectDeviceLinkToExternalUSB(false);
        }

        /// <summary>
        /// Every reply replaces the whole file list, whatever the error code. Codes 1 and 2 mean
        /// there is no usable USB storage. Codes 5 to 8 mean the controller is busy, so the
        /// capacity is still shown but the empty-list text changes. Example: errorCode 6 formats
        /// the capacity, shows the live-broadcast error and sets the busy placeholder. Any other
        /// non-zero code shows the undefined-error message containing that code.
        /// </summary>
        private void remoteControl_RecordingDiskInformationGot(JALRATRARemoteControl sender, RecordingDiskInformation recordingDiskInfo)
        {
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                RecordingFiles.Clear();
                foreach (RecordingFileInfo recordingFile in recordingDiskInfo.files)
                    RecordingFiles.Add(recordingFile);

                string messageBoxMessage = "";
                string informationForNoItems = Languages.Texts.ThereAreNoRecordingFiles;
                if (recordingDiskInfo.errorCode == 0)
                {
                    USBMemoryRemainedCapacity = Utilities.FormatStringForFileSize(recordingDiskInfo.usbRemainedCapacity);
                }
                else if (recordingDiskInfo.errorCode == 1)
                {
                    USBMemoryRemainedCapacity = Languages.Texts.NoUSBStorage;
                    messageBoxMessage = "USB 저장장치가 연결 되지 않았습니다.";
                }
                else if (recordingDiskInfo.errorCode == 2)
                {
                    USBMemoryRemainedCapacity = Languages.Texts.NoUSBStorage;
                    messageBoxMessage = "USB 저장장치의 파일 시스템을 지원하지 않습니다.\n'extFAT' 파일 시스템으로 포맷된 USB 저장장치를 사용하시기 바랍니다.";
                }
                else
                {
                    USBMemoryRemainedCapacity = Utilities.FormatStringForFileSize(recordingDiskInfo.usbRemainedCapacity);
                    if (recordingDiskInfo.errorCode == 5)
                    {
                        messageBoxMessage = "녹화 중이라 이동 할 수 없습니다.";
                        informationForNoItems = "다른 작업 중입니다.";
                    }
                    else if (recordingDiskInfo.errorCode == 6)
                    {
                        messageBoxMessage = "생방송 중이라 이동 할 수 없습니다.";
                        informationForNoItems = "다른 작업 중입니다.";
                    }
                    else if (recordingDiskInfo.errorCode == 7)
                    {
                        messageBoxMessage = "FTP서버로 파일을 전송 중이라 이동할 수 없습니다.";
                        informationForNoItems = "다른 작업 중입니다.";
                    }
                    else if (recordingDiskInfo.errorCode == 8)
                    {
                        messageBoxMessage = "이미 다른 파일을 USB 저장장치로 이동 중입니다.";
                        informationForNoItems = "다른 작업 중입니다.";
                    }
                    else
                    {
                        messageBoxMessage = string.Format("정의 되지 않은 에러가 발생하였습니다.<{0}>", recordingDiskInfo.errorCode);
                    }
                }

                // Set on every reply, so the "checking" text never stays after the information has
                // arrived.
                InformationForNoItems = informationForNoItems;
                if (!string.IsNullOrEmpty(messageBoxMessage))
                    MessageBoxDisplay(Languages.Texts.Error, messageBoxMessage, MessageBoxImage.Error);

                // Re-enables the erase button, which RecheckButton_Click and the end of a move run
                // turn off while waiting for fresh information.
                IsEraseButtonEnabled = true;
            });
        }

        /// <summary>
        /// The fields are written before Set, so the waiting move loop sees this reply's values as
        /// soon as it wakes.
        /// </summary>
        private void remoteControl_MovingRecordingFileResultGot(JALRATRARemoteControl sender, byte result, byte errorCode)
        {
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                movingFileResult.result = result;
                movingFileResult.errorCode = errorCode;
                movingFileResult.waitResult.Set();
            });
        }

        /// <summary>
        /// Only the delete-all result is handled here. data[0] gives the outcome: 0 leads to
        /// waiting for the SSD format, 1 means every file was deleted, and 2 is a failure whose
        /// reason is in data[1]. data[1] is read only in that last case.
        /// </summary>
        private void remoteControl_RMSBoardNotificationGot(JALRATRARemoteControl sender, RMSBoardNotification item, byte[] data)
        {
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                if (item == RMSBoardNotification.DELETE_ALL_RECORDING_FILES_RESULT)
                {
                    if (data[0] == 0)
                    {
                        // This wait blocks the dispatcher callback until the format finishes or
                        // times out, and only then is a message box shown.
                        if (WaitForFormattingSSD())
                            MessageBoxDisplay(Languages.Texts.Information, "SSD포맷이 완료되었습니다.");
                        else
                            MessageBoxDisplay(Languages.Texts.Error, "대기시간이 초과되었습니다.\nSSD포맷 중 문제가 생겼을 수 있습니다.\n컨트롤러 전원을 껐다가 켠 후 다시 시도해 주시기 바랍니다.", MessageBoxImage.Error);
                    }
                    else if (data[0] == 1)
                    {
                        MessageBoxDisplay(Languages.Texts.Information, "모든 파일이 삭제되었습니다.", MessageBoxImage.None);
                    }
                    else if (data[0] == 2)
                    {
                        if (data[1] == 1)
                            MessageBoxDisplay(Languages.Texts.Error, "녹화 중에는 파일을 삭제할 수 없습니다.", MessageBoxImage.Error);
                        else if (data[1] == 2)
                            MessageBoxDisplay(Languages.Texts.Error, "파일 전송 중에는 파일을 삭제할 수 없습니다.", MessageBoxImage.Error);
                        else if (data[1] == 3)
                            MessageBoxDisplay(Languages.Texts.Error, "파일 시스템 점검 중 입니다.\n잠시 후 다시 시도해 주시기 바랍니다.", MessageBoxImage.Error);
                        else
                            MessageBoxDisplay(Languages.Texts.Error, "파일 삭제 중 오류가 발생하였습니다.", MessageBoxImage.Error);
                    }
                }
            });
        }

        /// <summary>
        /// Treats the next RMSVersionGot event from the controller as the sign that the SSD format
        /// has finished. It checks once per second for up to 240 seconds. The success flag is set
        /// inside the progress window's callback and read after the using block. Any exception is
        /// swallowed, and the method then returns false like a timeout.
        /// </summary>
        private bool WaitForFormattingSSD()
        {
            const int MaxTimeoutInSeconds = 240;
            bool success = false;
            try
            {
                using (CountingProgressWindow progressWindow = new CountingProgressWindow())
                {
                    progressWindow.Owner = this;
                    progressWindow.InformationText = "SSD를 포맷하고 있습니다...";
                    progressWindow.ProgressSubVisibility = System.Windows.Visibility.Collapsed;
                    progressWindow.Start(obj =>
                    {
                        // This flag is written by the event handler and read by the polling loop;
                        // both share it through the closures.
                        bool gotRMSVersion = false;
                        JALRATRARemoteControl.RMSVersionGotEventHandler handler = (JALRATRARemoteControl remote, byte major, byte minor, byte micro, byte nano, byte micomMajor, byte micomMinor) =>
                        {
                            gotRMSVersion = true;
                        };
                        remoteControl.RMSVersionGot += handler;

                        for (int x = 0; x < MaxTimeoutInSeconds; x++)
                        {
                            // The bar advances one step per second. For example, x = 119 gives 120
                            // * 100 / 240 = 50 percent.
                            progressWindow.SetProgress((x + 1) * 100 / MaxTimeoutInSeconds);
                            if (gotRMSVersion)
                            {
                                // Jumps to 100 percent and pauses 400 ms, so the finished bar is
                                // visible before the window closes.
                                progressWindow.SetProgress(100);
                                Thread.Sleep(400);
                                success = true;
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }

                        // Unsubscribes on both timeout and success, so a later version reply
                        // cannot touch this finished wait.
                        remoteControl.RMSVersionGot -= handler;
                    }); 
                }
            }
            catch (Exception)
            {
            }

            return success;
        }

        /// <summary>
        /// Closing the window on a disconnect runs Window_Closing, which removes the controller
        /// subscriptions.
        /// </summary>
        private void remoteControl_ConnectionStatusChanged(JALRATRARemoteControl sender, ConnectionStatus connectionStatus)
        {
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                if (connectionStatus == ConnectionStatus.Disconnected)
                {
                    this.Close();
                }
            });
        }

        /// <summary>
        /// Clears the list and disables erase until RecordingDiskInformationGot delivers the fresh
        /// information.
        /// </summary>
        private void RecheckButton_Click(object sender, RoutedEventArgs e)
        {
            RecordingFiles.Clear();
            remoteControl.GetRecordingDiskInformation();
            InformationForNoItems = "녹화 파일 정보 확인하고 있습니다...";
            IsEraseButtonEnabled = false;
        }

        private void EraseRecordingFilesButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends the erase request only. Its outcome comes back as
            // DELETE_ALL_RECORDING_FILES_RESULT in remoteControl_RMSBoardNotificationGot.
            remoteControl.EraseRecordingFiles();
        }

        private void DeleteRecordingFilesButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the per-item subscriptions in step with the collection: removed items are unhooked
        /// and added items are hooked.
        /// </summary>
        void recordingFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (RecordingFileInfo item in e.OldItems)
                    item.PropertyChanged -= new PropertyChangedEventHandler(recordingFile_SelectionChanged);
            }

            if (e.NewItems != null)
            {
                foreach (RecordingFileInfo item in e.NewItems)
                    item.PropertyChanged += new PropertyChangedEventHandler(recordingFile_SelectionChanged);
            }
        }
        
        /// <summary>
        /// Runs for any property change on a file, not only IsSelected, and re-filters the whole
        /// view each time.
        /// </summary>
        void recordingFile_SelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            SelectedFiles.Refresh();
        }

        /// <summary>
        /// Moves the selected files one by one. For each file it sends a move request, waits for
        /// the start reply, then waits for completion while polling for progress, and finally
        /// removes the file from the list on the UI thread. The first failure stops the run.
        /// Whatever the outcome, the list is re-fetched afterwards.
        /// </summary>
        private void MoveToUSBMemoryButton_Click(object sender, RoutedEventArgs e)
        {
            MovingFileResult result = MovingFileResult.Success;

            //Has to wait for close window(U.I. thread) in progress thread to delete animation while copying
            AutoResetEvent waitUIThread = new AutoResetEvent(false);
            // Any exception raised while running the move loop is reported as an unexpected stop.
            try
            {
                using (CountingProgressWindow progressWindow = new CountingProgressWindow())
                {
                    progressWindow.Owner = this;
                    progressWindow.InformationText = "파일을 USB 저장장치로 이동하고 있습니다...";
                    progressWindow.Start(obj =>
                    {
                        // Copies the selection into a list first, because removing moved files
                        // from RecordingFiles also changes the SelectedFiles view.
                        List<RecordingFileInfo> selectedFiles = new List<RecordingFileInfo>();
                        foreach (RecordingFileInfo item in SelectedFiles)
                            selectedFiles.Add(item);

                        int percent = 0;

                        int count = selectedFiles.Count();
                        int progress = 0;
                        int countWait;
                        foreach (RecordingFileInfo item in selectedFiles)
                        {
                            // The index is looked up again for each file, because earlier removals
                            // shift positions. The controller is asked for the file at that
                            // current index.
                            int index = RecordingFiles.IndexOf(item);
                            progress++;
                            progressWindow.SetProgressText(string.Format("{0} / {1}", progress, count));
                            
                            // Resets the event so that a signal left over from an earlier reply is
                            // not taken as the answer to this request.
                            movingFileResult.waitResult.Reset();
                            remoteControl.MoveToUSBMemory(index);
                            // The first reply must arrive within one second. Result 1 means the
                            // copy has started; 0 and 2 end the run.
                            if (movingFileResult.waitResult.WaitOne(1000) == false)
                            {
                                result = MovingFileResult.NoResponse;
                                break;
                            }
                            else if (movingFileResult.result == 0)
                            {
                                result = MovingFileResult.StopedUnexpectedly;
                                break;
                            }
                            else if (movingFileResult.result == 1)
                            {
                                //Move to USB Memory of file start
                                progressWindow.SetProgressSub(0);
                            }
                            else if (movingFileResult.result == 2)
                            {
                                result = MovingFileResult.ErrorOccured;
                                break;
                            }

                            // Each progress report updates the file's bar and resets countWait to
                            // zero, which keeps the completion wait going for as long as reports
                            // arrive. Example: 300 of 1200 bytes copied gives 25 percent. A file
                            // with size 0 reports 100 percent.
                            JALRATRARemoteControl.MovingRecordingFileStatusGotEventHandler gotStatus = (remote, copying, sizeCopied) =>
                            {
                                percent = item.Size > 0 ? (int)((sizeCopied * 100) / item.Size) : 100;
                                progressWindow.SetProgressSub(percent);
                                countWait = 0;
                            };
                            remoteControl.MovingRecordingFileStatusGot += gotStatus;

                            // Each pass waits up to one second for the completion reply and asks
                            // for the copy status when it times out. countWait can reach 4 only
                            // after three timeouts in a row with no progress report in between.
                            // Leaving early through a reply leaves it between 1 and 3.
                            countWait = 0;
                            while (++countWait < 4)
                            {
                                bool gotResult = movingFileResult.waitResult.WaitOne(1000);
                                if (gotResult)
                                    break;

                                remoteControl.GetMovingRecordingFileStatus();
                            }

                            // The status handler is removed before checking the outcome, so a late
                            // report cannot change this file's bar or the next file's counter.
                            remoteControl.MovingRecordingFileStatusGot -= gotStatus;

                            // A countWait of 4 means no completion reply arrived. A reply with
                            // result 2 reports a failure during the copy.
                            if (countWait == 4)
                            {
                                result = MovingFileResult.NoResponse;
                                break;
                            }
                            else if (movingFileResult.result == 2)
                            {
                                result = MovingFileResult.ErrorOccured;
                                break;
                            }
                            progressWindow.SetProgressSub(100);

                            // Overall progress is based on files done. For example, the 2nd of 5
                            // files gives 40 percent.
                            percent = (progress * 100) / count;
                            progressWindow.SetProgress(percent);

                            // The item is removed on the UI thread. The worker waits for that
                            // removal before the next IndexOf, so the next index matches the
                            // updated list.
                            waitUIThread.Reset();
                            this.Dispatcher.BeginInvoke((Action)delegate()
                            {
                                RecordingFiles.RemoveAt(index);
                                waitUIThread.Set();
                            });
                            // Pauses 400 ms before waiting on the UI thread, which gives the
                            // finished file's bar time to show.
                            Thread.Sleep(400);
                            waitUIThread.WaitOne();
                        }
                    });
                }
            }
            catch (Exception)
            {
                result = MovingFileResult.StopedUnexpectedly;
            }

            // NoResponse and StopedUnexpectedly get fixed messages. ErrorOccured picks its message
            // from the errorCode of the last move reply.
            if (result != MovingFileResult.Success)
            {
                if (result == MovingFileResult.NoResponse)
                {
                    MessageBoxDisplay(Languages.Texts.Error, Languages.Texts.NoResponse, MessageBoxImage.Error);
                }
                else if (result == MovingFileResult.StopedUnexpectedly)
                {
                    MessageBoxDisplay(Languages.Texts.Error, "복사가 중단 되었습니다.", MessageBoxImage.Error);
                }
                else if (result == MovingFileResult.ErrorOccured)
                {
                    string messageBoxMessage = "";
                    switch (movingFileResult.errorCode)
                    {
                        case 1: messageBoxMessage = "복사 할 파일이 없습니다."; break;
                        case 2: messageBoxMessage = "USB 저장장치의 남은 용량이 부족합니다."; break;
                        case 3: messageBoxMessage = "복사 중 에러가 발생하였습니다."; break;
                        case 5: messageBoxMessage = "녹화 중이라 이동 할 수 없습니다."; break;
                        case 6: messageBoxMessage = "생방송 중이라 이동 할 수 없습니다."; break;
                        case 7: messageBoxMessage = "FTP서버로 파일을 전송 중이라 이동할 수 없습니다."; break;
                        case 8: messageBoxMessage = "이미 다른 파일을 USB 저장장치로 이동 중입니다."; break;
                        default:
                            messageBoxMessage = "정의 되지 않은 에러가 발생하였습니다.";
                            break;
                    }
                    MessageBoxDisplay(Languages.Texts.Error, messageBoxMessage, MessageBoxImage.Error);
                }
            }

            // Always re-fetches the list after a run, successful or not, and keeps erase disabled
            // until the new information arrives.
            RecordingFiles.Clear();
            remoteControl.GetRecordingDiskInformation();
            InformationForNoItems = "녹화 파일 정보 확인하고 있습니다...";
            IsEraseButtonEnabled = false;
        }
        #endregion
    }
}
