/*
 * Backs a panel with learn, delete and test buttons and a status badge showing whether data is
 * stored. Each button forwards to an event that carries the panel itself, so one handler can serve
 * several panels. The learn button also switches the badge to a learning state. Owners call
 * SetDataExist to report the outcome, which gives the badge either the stored-data look or the
 * no-data look.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace CalnoRix
{
    public partial class IREditPanel : UserControl, INotifyPropertyChanged
    {
        #region event
        public delegate void LearningClickEventHandler(IREditPanel sender);
        public event LearningClickEventHandler LearningClick;

        public delegate void DeleteDataClickEventHandler(IREditPanel sender);
        public event DeleteDataClickEventHandler DeleteDataClick;

        public delegate void TestClickEventHandler(IREditPanel sender);
        public event TestClickEventHandler TestClick;
        #endregion

        /// <summary>
        /// The start state matches SetDataExist(false): a transparent badge with the no-data text.
        /// </summary>
        private Brush _dataStatusBrush = Brushes.Transparent;

        private string _dataStatusText = CalnoRix.Languages.Texts.NoData;

        public IREditPanel()
        {
            InitializeComponent();

            this.DataContext = this;
        }

        /// <summary>
        /// Overwrites whatever badge state is current, including the learning state set by the
        /// learn button.
        /// </summary>
        public void SetDataExist(bool exist)
        {
            if (exist)
            {
                this.DataStatusBrush = Brushes.DarkGreen;
                this.DataStatusText = CalnoRix.Languages.Texts.DataExist;
            }
            else
            {
                this.DataStatusBrush = Brushes.Transparent;
                this.DataStatusText = CalnoRix.Languages.Texts.NoData;
            }
        }

        public Brush DataStatusBrush
        {
            get
            {
                return _dataStatusBrush;
            }
            set
            {
                _dataStatusBrush = value;

                NotifyPropertyChanged("DataStatusBrush");
            }
        }

        public string DataStatusText
        {
            get
            {
                return _dataStatusText;
            }
            set
            {
                _dataStatusText = value;

                NotifyPropertyChanged("DataStatusText");
            }
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// The event is raised before the status changes, so if a handler calls SetDataExist
        /// synchronously, the learning state set below overwrites its result.
        /// </summary>
        private void learningButton_Click(object sender, RoutedEventArgs e)
        {
            if (LearningClick != null)
            {
                LearningClick(this);
            }
            this.DataStatusBrush = Brushes.DarkRed;
            this.DataStatusText = CalnoRix.Languages.Texts.Learning;
        }

        /// <summary>
        /// Only forwards the click; the badge stays as it is until the owner calls SetDataExist.
        /// </summary>
        private void deleteDataButton_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteDataClick != null)
            {
                DeleteDataClick(this);
            }
        }

        private void testButton_Click(object sender, RoutedEventArgs e)
        {
            if (TestClick != null)
            {
                TestClick(this);
            }
        }

    }
}
