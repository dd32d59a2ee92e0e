/*
 * A user control that edits one command's text, repeat count and send interval through two-way
 * bindings to its own properties. It raises TestClick with itself as sender so the owner can read
 * those values and send the command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace CalnoRix
{
    /// <summary>
    /// Interaction logic for CommandEditPanel.xaml
    /// </summary>
    public partial class CommandEditPanel : UserControl, INotifyPropertyChanged
    {
        public delegate void TestClickEventHandler(CommandEditPanel sender);
        public event TestClickEventHandler TestClick;

        string _commandText;

        /// <summary>
        /// Fixed choices for the two combo boxes; the selections are kept as the chosen strings,
        /// not as numbers, in SendRepeat and SendInterval.
        /// </summary>
        List<string> _sendRepeatCBItems = new List<string>(new string[] { "1", "2", "3", "4" });
        List<string> _sendIntervalCBItems = new List<string>(new string[] { "0.5", "1", "1.5", "2", "2.5", "3", "3.5", "4", "4.5", "5" });

        string _sendRepeat;
        string _sendInterval;

        public CommandEditPanel()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this control's own properties.
            this.DataContext = this;
        }

        public string CommandText
        {
            get { return _commandText; }
            set
            {
                _commandText = value;
                NotifyPropertyChanged("CommandText");
            }
        }

        public List<string> SendRepeatCBItems
        {
            get { return _sendRepeatCBItems; }
        }

        public List<string> SendIntervalCBItems
        {
            get { return _sendIntervalCBItems; }
        }

        public string SendRepeat {
            get { return _sendRepeat; }
            set
            {
                _sendRepeat = value;
                NotifyPropertyChanged("SendRepeat");
            }
        }

        public string SendInterval {
            get { return _sendInterval; }
            set
            {
                _sendInterval = value;
                NotifyPropertyChanged("SendInterval");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave it null.
        /// </summary>
        void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        void testButton_Click(object sender, RoutedEventArgs e)
        {
            if (TestClick != null)
                TestClick(this);
        }
    }
}
