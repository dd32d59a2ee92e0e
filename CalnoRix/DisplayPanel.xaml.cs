/*
 * Builds the list of display layouts a panel offers and tracks which one is selected, exposing
 * both as bindable properties. SetItems looks up each requested preset id in a fixed preset table
 * to get a main source and an optional picture-in-picture source. It turns those sources into
 * display names through a second table and publishes the new list. SelectedIndex is the position
 * in that list, while SelectedID translates between that position and a preset id, so SetItems
 * must run before SelectedID is assigned. The control is its own DataContext, and changes reach
 * the view through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CalnoRix
{
    public partial class DisplayPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One preset layout: the source that fills the main area and the one shown
        /// picture-in-picture.
        /// </summary>
        private struct DisplayTemplatePreset{
             public DisplaySource main;
             public DisplaySource PIP;
        }
        
        /// <summary>
        /// The property system stores a string, and the getter casts the stored value back to
        /// string even though the wrapper is typed as object.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DisplayPanel), new UIPropertyMetadata((PropertyChangedCallback)null));
        public object Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Starts as Hidden until a caller or a binding sets it.
        /// </summary>
        public static readonly DependencyProperty StudentModeVisibilityProperty = DependencyProperty.Register("StudentModeVisibility", typeof(Visibility), typeof(DisplayPanel), new UIPropertyMetadata(Visibility.Hidden));
        public Visibility StudentModeVisibility
        {
            get { return (Visibility)GetValue(StudentModeVisibilityProperty); }
            set { SetValue(StudentModeVisibilityProperty, value); }
        }
        
        /// <summary>
        /// The position of each entry here is the preset id that SetItems accepts and SelectedID
        /// returns, so reordering or inserting entries changes what existing ids mean.
        /// </summary>
        private List<DisplayPanel.DisplayTemplatePreset> listDTP = new List<DisplayTemplatePreset>(){
            new DisplayTemplatePreset(){main = DisplaySource.LecturerCamera, PIP = DisplaySource.None},
            new DisplayTemplatePreset(){main = DisplaySource.WritingBoard, PIP = DisplaySource.None},
            new DisplayTemplatePreset(){main = DisplaySource.WritingBoard, PIP = DisplaySource.LecturerCamera},
            new DisplayTemplatePreset(){main = DisplaySource.StudentDeviceScreen, PIP = DisplaySource.None},
            new DisplayTemplatePreset(){main = DisplaySource.StudentDeviceScreen, PIP = DisplaySource.StudentDeviceCamera},
            new DisplayTemplatePreset(){main = DisplaySource.StudentDeviceScreen, PIP = DisplaySource.LecturerCamera},
            new DisplayTemplatePreset(){main = DisplaySource.StudentDeviceScreen, PIP = DisplaySource.StudentCamera},
            new DisplayTemplatePreset(){main = DisplaySource.WritingBoard, PIP = DisplaySource.StudentCamera},
            new DisplayTemplatePreset(){main = DisplaySource.StudentCamera, PIP = DisplaySource.None}
        };

        /// <summary>
        /// Entries are looked up by casting a DisplaySource value to int, so the enum's numeric
        /// values must line up with the order of these entries.
        /// </summary>
        private List<string> listDisplaySourceName = new List<string>(){
            "",
            CalnoRix.Languages.Texts.LecturerCamera,
            CalnoRix.Languages.Texts.WritingBoard,
            CalnoRix.Languages.Texts.StudentDeviceScreen,
            CalnoRix.Languages.Texts.StudentDeviceCamera,
            CalnoRix.Languages.Texts.StudentCamera
        };
        
        public DisplayPanel()
        {
            InitializeComponent();
            // Bindings in the panel's XAML resolve against this control's own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Example: ids {0, 2, 20} yield two items. Id 0 becomes LecturerCamera with the PIP
        /// collapsed, and id 2 becomes WritingBoard with LecturerCamera in a visible PIP. Id 20 is
        /// dropped because it is not below the 9 presets.
        /// </summary>
        public void SetItems(List<int> ids)
        {
            List<DisplayTemplate> list = new List<DisplayTemplate>();
            // Items keep the input order, and duplicate ids produce duplicate items.
            foreach(int t in ids)
            {
                if(t < listDTP.Count)
                {
                    DisplayTemplate item = new DisplayTemplate();
                    item.id = t;
                    item.MainSource = listDisplaySourceName[(int)listDTP[t].main];
                    item.PIPSource = listDisplaySourceName[(int)listDTP[t].PIP];
                    // The PIP area is collapsed rather than hidden when a preset has no second
                    // source, so it takes no layout space.
                    if (listDTP[t].PIP != DisplaySource.None)
                        item.PIPVisibility = Visibility.Visible;
                    else
                        item.PIPVisibility = Visibility.Collapsed;
                    list.Add(item);
                }
            }
            // A new list is assigned instead of editing the old one, because a plain List raises
            // no change events of its own and only this setter's notification refreshes the
            // bindings.
            DisplayTemplateItems = list;
        }

        public int SelectedID
        {
            get
            {
                // Returns -1 when there is no selection, no list yet, or an index past the end of
                // the current list, for example after SetItems has shrunk it.
                if (_selectedIndex == -1 || _displayTemplateItems == null || _selectedIndex >= _displayTemplateItems.Count)
                    return -1;
                else
                    return _displayTemplateItems[_selectedIndex].id;
            }
            set
            {
                // Needs DisplayTemplateItems to be set. Every match reassigns SelectedIndex, so
                // with duplicate ids the last one wins, and an id that is not in the list leaves
                // the selection unchanged.
                for (int i = 0; i < _displayTemplateItems.Count; i++)
                    if (_displayTemplateItems[i].id == value)
                        this.SelectedIndex = i;
            }
        }

        private List<DisplayTemplate> _displayTemplateItems = null;
        public List<DisplayTemplate> DisplayTemplateItems
        {
            get
            {
                return _displayTemplateItems;
            }
            set
            {
                _displayTemplateItems = value;

                NotifyPropertyChanged("DisplayTemplateItems");
            }
        }

        /// <summary>
        /// Starts at 0, so the first item counts as selected as soon as a list exists.
        /// </summary>
        private int _selectedIndex = 0;
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;

                // Only SelectedIndex is announced; SelectedID has no change notification of its
                // own.
                NotifyPropertyChanged("SelectedIndex");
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
    }

    public class DisplayTemplate
    {
        /// <summary>
        /// A plain field read by SelectedID, unlike the other members, which are properties.
        /// </summary>
        public int id;
        public string MainSource { get; set; }
        public string PIPSource { get; set; }
        public Visibility PIPVisibility { get; set; }
    }
}
