/*
 * A combo box whose items are a stepped ladder of integer font sizes, clipped to the
 * MinFontSize–MaxFontSize range, with a length cap on its editable text box. OnApplyTemplate finds
 * the template's text box, applies the cap, fills the list and makes it the ItemsSource. Later Min
 * or Max changes rebuild that same collection in place, so the bound items follow through its
 * change notifications. A length change that arrives before the template exists is applied later
 * by OnApplyTemplate.
 */
namespace VelriMex.WPFControls
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    [TemplatePart(Name = PART_EditableTextBox, Type = typeof(TextBox))]
    public class FontSizeComboBox : ComboBox
    {
        private const string PART_EditableTextBox = "PART_EditableTextBox";

        public static readonly DependencyProperty MinFontSizeProperty
            = DependencyProperty.Register("MinFontSize", typeof(int), typeof(FontSizeComboBox), new FrameworkPropertyMetadata(6, FrameworkPropertyMetadataOptions.AffectsRender, OnMinMaxFontSizePropertyChanged));

        public static readonly DependencyProperty MaxFontSizeProperty
            = DependencyProperty.Register("MaxFontSize", typeof(int), typeof(FontSizeComboBox), new FrameworkPropertyMetadata(96, FrameworkPropertyMetadataOptions.AffectsRender, OnMinMaxFontSizePropertyChanged));

        public static readonly DependencyProperty TextBoxMaxLengthProperty
            = DependencyProperty.Register("TextBoxMaxLength", typeof(int), typeof(FontSizeComboBox), new FrameworkPropertyMetadata(0, OnTextBoxMaxLengthPropertyChanged));

        static FontSizeComboBox()
        {
            // Reuses the ComboBox style as the default look, so this type needs no theme style of
            // its own.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FontSizeComboBox), new FrameworkPropertyMetadata(typeof(ComboBox)));
        }

        private ObservableCollection<int> fontSizeList = new ObservableCollection<int>();

        [Browsable(false)]
        [Bindable(true)]
        public int MinFontSize
        {
            get { return (int)this.GetValue(FontSizeComboBox.MinFontSizeProperty); }
            set { this.SetValue(FontSizeComboBox.MinFontSizeProperty, value); }
        }

        [Bindable(true)]
        [Browsable(false)]
        public int MaxFontSize
        {
            get { return (int)this.GetValue(FontSizeComboBox.MaxFontSizeProperty); }
            set { this.SetValue(FontSizeComboBox.MaxFontSizeProperty, value); }
        }

        [Browsable(false)]
        [Bindable(true)]
        public int TextBoxMaxLength
        {
            get { return (int)this.GetValue(FontSizeComboBox.TextBoxMaxLengthProperty); }
            set { this.SetValue(FontSizeComboBox.TextBoxMaxLengthProperty, value); }
        }

        /// <summary>
        /// Rebuilds the list in place from fixed bands: 1–11 by 1, 12–18 by 2, 20–44 by 4, 48–66 by
        /// 6 and 72–96 by 8. Values below MinFontSize are skipped, and the first value above
        /// MaxFontSize ends that band. With the defaults 6 and 96 the list runs 6, 7, … 11, 12, 14,
        /// … 88, 96. If MinFontSize is greater than MaxFontSize the list ends up empty.
        /// </summary>
        private void InitFontSizeList()
        {
            fontSizeList.Clear();

            for (int i = 1; i < 12; ++i)
            {
                if (i < MinFontSize) { continue; }
                if (i > MaxFontSize) { break; }
                fontSizeList.Add(i);
            }
            for (int i = 12; i < 20; i += 2)
            {
                if (i < MinFontSize) { continue; }
                if (i > MaxFontSize) { break; }
                fontSizeList.Add(i);
            }
            for (int i = 20; i < 48; i += 4)
            {
                if (i < MinFontSize) { continue; }
                if (i > MaxFontSize) { break; }
                fontSizeList.Add(i);
            }
            for (int i = 48; i < 72; i += 6)
            {
                if (i < MinFontSize) { continue; }
                if (i > MaxFontSize) { break; }
                fontSizeList.Add(i);
            }
            for (int i = 72; i <= 96; i += 8)
            {
                if (i < MinFontSize) { continue; }
                if (i > MaxFontSize) { break; }
                fontSizeList.Add(i);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            textBox = this.GetTemplateChild(PART_EditableTextBox) as TextBox;
            if (textBox != null) textBox.MaxLength = TextBoxMaxLength;

            InitFontSizeList();
            // The same collection instance is assigned each time, so later rebuilds show up
            // without ItemsSource being set again.
            this.ItemsSource = fontSizeList;
        }

        private static void OnMinMaxFontSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FontSizeComboBox fontSizeComboBox = sender as FontSizeComboBox;
            // Equal old and new values return early, so the list is not cleared and refilled for
            // no change.
            if ((int)e.NewValue == (int)e.OldValue) return;

            fontSizeComboBox.InitFontSizeList();
        }

        /// <summary>
        /// Editable text box taken from the template; it is null until OnApplyTemplate runs, or
        /// when the template has no part with that name.
        /// </summary>
        private TextBox textBox;
        private static void OnTextBoxMaxLengthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FontSizeComboBox fontSizeComboBox = sender as FontSizeComboBox;
            // Before the template is applied, the new length is only stored here; OnApplyTemplate
            // copies it onto the text box later.
            if (fontSizeComboBox.textBox == null) return;
            fontSizeComboBox.textBox.MaxLength = (int)e.NewValue;
        }
    }
}
