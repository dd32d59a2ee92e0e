/*
 * Keeps an integer Value in a dependency property whose coerce callback clamps it between MinValue
 * and MaxValue. A change to either bound re-runs that coercion, so Value follows the bounds.
 * Buttons taken from the template step Value by one within the bounds, and Value binds two-way by
 * default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelriMex.WPFControls
{
    /// <summary>
    /// A whole number between MinValue and MaxValue, typed in or stepped by 1 with the up / down buttons.
    /// Value is kept within its bounds, and brought back within them when the bounds change.
    /// </summary>
    [TemplatePart(Name = PART_UpButton, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PART_DownButton, Type = typeof(ButtonBase))]
    public class NumericUpDown : Control
    {
        private const string PART_UpButton = "PART_UpButton";
        private const string PART_DownButton = "PART_DownButton";

        /// <summary>
        /// WPF keeps the value set or bound as the base value and coerces from it, so widening
        /// bounds can restore it: with bounds 0 to 100, setting 150 shows 100, and raising MaxValue
        /// to 200 then gives 150.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDown), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(int), typeof(NumericUpDown), new FrameworkPropertyMetadata(0, OnMinMaxValueChanged));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int), typeof(NumericUpDown), new FrameworkPropertyMetadata(100, OnMinMaxValueChanged));

        private ButtonBase upButton;
        private ButtonBase downButton;

        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // Handlers are removed from the previous template's buttons first, so after a template
            // change old buttons no longer step Value.
            if (upButton != null) upButton.Click -= UpButton_Click;
            if (downButton != null) downButton.Click -= DownButton_Click;

            base.OnApplyTemplate();

            // A missing part, or one that isn't a ButtonBase, leaves its field null, and the
            // checks below then leave that direction without a handler.
            upButton = this.GetTemplateChild(PART_UpButton) as ButtonBase;
            downButton = this.GetTemplateChild(PART_DownButton) as ButtonBase;

            if (upButton != null) upButton.Click += UpButton_Click;
            if (downButton != null) downButton.Click += DownButton_Click;
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // The check only skips a redundant set at the top bound; coercion would clamp an
            // overshoot anyway.
            if (Value < MaxValue) Value = Value + 1;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            if (Value > MinValue) Value = Value - 1;
        }

        private static object CoerceValue(DependencyObject element, object baseValue)
        {
            var numericUpDown = element as NumericUpDown;
            var value = (int)baseValue;

            // Max is applied before min, so if the bounds cross, MinValue wins: with bounds 10 to
            // 5, a value of 7 becomes 5, then 10.
            if (value > numericUpDown.MaxValue) value = numericUpDown.MaxValue;
            if (value < numericUpDown.MinValue) value = numericUpDown.MinValue;

            return value;
        }

        private static void OnMinMaxValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only Value is re-coerced; the bounds themselves are stored as given, even if
            // MinValue exceeds MaxValue.
            sender.CoerceValue(ValueProperty);
        }
    }
}
