/*
 * Lets the user move a camera, recall and store numbered presets, and keep a named list of those
 * presets. Button handlers and ControlCamera all go through SendCameraControl, which tags each
 * command with this control's ID and hands it to the remote control object supplied by
 * SetRemoteControl. The preset list lives in an observable collection bound to the UI, and
 * SelectedPresetIndex picks which item the run, save, delete and edit actions use. The CameraInfo
 * property packs speed and presets out of the control or loads them back in.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using ZendaNo.IWBAdmin;

namespace CalnoRix
{
    public partial class CameraControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The control shows no dialogs itself; a subscriber to MessageBoxDisplay shows them, and
        /// the only raise here is when the preset list is full. With no subscriber, the ?.Invoke
        /// call skips the message.
        /// </summary>
        public event MessageBoxDisplayEventHandler MessageBoxDisplay;
        public delegate MessageBoxResult MessageBoxDisplayEventHandler(
            CameraControl sender,
            string title, string message,
            MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxButton button = MessageBoxButton.OK);

        /// <summary>
        /// Set through SetRemoteControl; every SendCameraControl call dereferences it, so it must
        /// be assigned before any button click or ControlCamera call.
        /// </summary>
        private JALRATRARemoteControl remoteControl;

        private double _speed;
        private int _selectedPresetIndex;
        private bool _isPresetEditPopupOpened;

        /// <summary>
        /// Each item's Id is the preset slot number sent to the camera and is independent of the
        /// item's position in this list.
        /// </summary>
        private ObservableCollection<ZendaNo.IWBAdmin.CameraPresetInfo> _presetCBItems = new ObservableCollection<ZendaNo.IWBAdmin.CameraPresetInfo>();

        public CameraControl()
        {
            InitializeComponent();
            // Makes XAML bindings resolve to this control's own properties such as Speed and
            // PresetCBItems.
            DataContext = this;
        }
        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
        }

        /// <summary>
        /// Each read builds a new snapshot, truncating Speed to int (7.8 becomes 7). Setting
        /// replaces the whole preset collection and selects the first item, but an empty list
        /// leaves SelectedPresetIndex at its old value.
        /// </summary>
        public CameraInfo CameraInfo
        {
            get
            {
                var cameraInfo = new CameraInfo()
                {
                    Speed = (int)_speed,
                };
                cameraInfo.Presets.AddRange(PresetCBItems.ToList());
                return cameraInfo;
            }
            set
            {
                var cameraInfo = value;
                PresetCBItems = new ObservableCollection<ZendaNo.IWBAdmin.CameraPresetInfo>(cameraInfo.Presets);
                if (cameraInfo.Presets.Count > 0)
                {
                    this.SelectedPresetIndex = 0;
                }
                this.Speed = cameraInfo.Speed;
            }
        }
        /// <summary>
        /// A null command does nothing; the Move action sends the current speed truncated to a
        /// byte, and any other action sends 0.
        /// </summary>
        public void ControlCamera(CameraControlCommand? command, CameraControlAction action)
        {
            if (command != null)
            {
                SendCameraControl(command.Value, (byte)(action == CameraControlAction.Move
                        ? this.Speed
                        : 0));
            }
        }

        /// <summary>
        /// A dependency property so XAML can bind it; its value identifies the camera in every
        /// command sent.
        /// </summary>
        public static readonly DependencyProperty IDProperty =
        DependencyProperty.Register("ID", typeof(int), typeof(CameraControl));
        public int ID
        {
            get { return (int)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }

        public double Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                NotifyPropertyChanged("Speed");
            }
        }
        public ObservableCollection<ZendaNo.IWBAdmin.CameraPresetInfo> PresetCBItems
        {
            get { return _presetCBItems; }
            set
            {
                _presetCBItems = value;
                NotifyPropertyChanged("PresetCBItems");
            }
        }
        public int SelectedPresetIndex
        {
            get { return _selectedPresetIndex; }
            set
            {
                _selectedPresetIndex = value;
                NotifyPropertyChanged("SelectedPresetIndex");
            }
        }
        public bool IsPresetEditPopupOpened
        {
            get { return _isPresetEditPopupOpened; }
            set
            {
                _isPresetEditPopupOpened = value;
                NotifyPropertyChanged("IsPresetEditPopupOpened");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(
                  this,
                  new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Every camera command leaves through here with this control's ID attached; param defaults
        /// to 0.
        /// </summary>
        private void SendCameraControl(CameraControlCommand command, byte param = 0)
        {
            remoteControl.SendCameraControl(ID, command, param);
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            // Default Home Position으로 이동
            SendCameraControl(CameraControlCommand.HOME, 0);
        }

        private void PresetRunButton_Click(object sender, RoutedEventArgs e)
        {
            // The range check skips the send when nothing is selected (-1) or the index is past
            // the end of the list.
            if (SelectedPresetIndex >= 0 && SelectedPresetIndex < _presetCBItems.Count)
            {
                // The preset's Id goes to the camera, not its list index.
                SendCameraControl(CameraControlCommand.PRESET_RECALL, (byte)_presetCBItems[SelectedPresetIndex].Id);
            }
        }

        private void PresetSaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPresetIndex >= 0 && SelectedPresetIndex < _presetCBItems.Count)
            {
                // PRESET_SET asks the camera to store its current position under this preset Id.
                SendCameraControl(CameraControlCommand.PRESET_SET, (byte)_presetCBItems[SelectedPresetIndex].Id);
            }
        }

        private void PresetAddButton_Click(object sender, RoutedEventArgs e)
        {
            // Opening the popup raises PresetEditPopup_Opened, which fills in the name box.
            IsPresetEditPopupOpened = true;
        }

        /// <summary>
        /// After removal the selection stays near the deleted spot: deleting index 2 of 3 items
        /// leaves 2 items, so 2 is out of range and index 1 is chosen; deleting the only item
        /// leaves -1; with no selection (-1) nothing is removed and -1 stays.
        /// </summary>
        private void PresetDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var deleteItemIndex = SelectedPresetIndex;
            if (deleteItemIndex >= 0 && deleteItemIndex < _presetCBItems.Count)
            {
                _presetCBItems.RemoveAt(deleteItemIndex);
            }

            if (deleteItemIndex < _presetCBItems.Count)
            {
                SelectedPresetIndex = deleteItemIndex;
            }
            else
            {
                deleteItemIndex -= 1;
                if (deleteItemIndex >= 0 && deleteItemIndex < _presetCBItems.Count)
                {
                    SelectedPresetIndex = deleteItemIndex;
                }
                else
                {
                    SelectedPresetIndex = -1;
                }
            }
        }

        private void PresetEditPopup_Opened(object sender, System.EventArgs e)
        {
            // Prefilling the selected name means pressing OK unchanged finds that preset by name
            // and overwrites its stored position.
            if (SelectedPresetIndex >= 0 && SelectedPresetIndex < _presetCBItems.Count)
            {
                tbPresetName.Text = _presetCBItems[SelectedPresetIndex].Name;
            }
            else
            {
                tbPresetName.Text = "";
            }
            // Focus plus select-all lets typing replace the prefilled name at once.
            tbPresetName.Focus();
            tbPresetName.SelectAll();
        }

        private void PresetEditPopupOKButton_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only name does nothing and leaves the popup open.
            if (!string.IsNullOrWhiteSpace(tbPresetName.Text))
            {
                // 이름을 기준으로 Preset항목을 검색하고 있고,
                // 검색된 항목이 있으면 PTZ 위치만 저장,
                // 없으면 리스트에 추가한 뒤 PTZ 위치 저장을 함.
                var text = tbPresetName.Text;
                // The trimmed name is used both for matching and for storage, so " Door " matches
                // an existing "Door".
                text = text.Trim();
                bool found = false;
                // Matching is exact and case-sensitive; the first match wins.
                for (int i = 0; i < _presetCBItems.Count; i++)
                {
                    if (_presetCBItems[i].Name == text)
                    {
                        SelectedPresetIndex = i;
                        found = true;
                        SendCameraControl(CameraControlCommand.PRESET_SET, (byte)_presetCBItems[i].Id);
                        break;
                    }
                }
                if (!found)
                {
                    if (_presetCBItems.Count < CameraInfo.MaxNumOfPresets)
                    {
                        // The flags mark the Ids already in use, and the lowest free one is taken:
                        // with Ids 0, 1 and 3 in the list, the new preset gets Id 2.
                        bool[] exist = new bool[CameraInfo.MaxNumOfPresets];
                        foreach (var item in _presetCBItems)
                        {
                            exist[item.Id] = true;
                        }
                        for (int i = 0; i < CameraInfo.MaxNumOfPresets; i++)
                        {
                            if (!exist[i])
                            {
                                var newItem = new ZendaNo.IWBAdmin.CameraPresetInfo()
                                {
                                    Name = text,
                                    Id = i,
                                };
                                _presetCBItems.Add(newItem);
                                // The item was just appended, so this is its last position, which
                                // becomes the selection.
                                var newItemIndex = _presetCBItems.IndexOf(newItem);
                                SelectedPresetIndex = newItemIndex;
                                SendCameraControl(CameraControlCommand.PRESET_SET, (byte)newItem.Id);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // 연결할 수 있는 최대 카메라의 수가 16대라서 최대 16개로 닫아 둠.
                        // 만약 키우 필요가 있으면 ID 할당을 16개로 늘려야 함.
                        MessageBoxDisplay?.Invoke(this, Languages.Texts.Error, "더 이상 추가할 수 없습니다.", MessageBoxImage.Error);
                    }
                }
                // The popup closes whether the preset was found, added, or refused because the
                // list was full.
                IsPresetEditPopupOpened = false;
            }
        }

        private void PresetEditPopupCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup without touching the preset list or the camera.
            IsPresetEditPopupOpened = false;
        }
    }

    /// <summary>
    /// A separate type from ZendaNo.IWBAdmin.CameraPresetInfo; every preset reference in
    /// CameraControl names the ZendaNo.IWBAdmin type, so this one is not stored in PresetCBItems.
    /// </summary>
    public class CameraPresetInfo
    {
        public CameraPresetInfo()
        {
            Name = "Name";
        }
        public string Name { get; set; }
        public int ID { get; set; }
    }
}
