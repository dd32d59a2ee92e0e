/*
 * List entry for one recording file with a selectable check state. Only IsSelected raises
 * PropertyChanged, and only when its value actually changes. Name and Size do not notify, and
 * SizeString is computed from Size on each read.
 */
using System;
using System.ComponentModel;

namespace CalnoRix
{
    public class RecordingFileInfo : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public Int64 Size { get; set; }
        public string SizeString
        {
            get
            {
                return Utilities.FormatStringForFileSize(Size);
            }
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Skipping equal values avoids extra notifications when the same state is written
                // again.
                if (value == _isSelected)
                    return;
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        #region INotifyPropertyChanged member
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
