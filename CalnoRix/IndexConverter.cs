using System;
using System.Globalization;
using System.Windows.Data;

namespace CalnoRix
{
    /// <summary>
    /// int, bool 또는 enum 값을 화면의 선택으로 바꾸는 변환기
    /// </summary>
    /// <remarks>
    /// ConverterParameter 가 없으면 값 &lt;-&gt; ComboBox.SelectedIndex,
    /// ConverterParameter 가 있으면 (값 == ConverterParameter) &lt;-&gt; RadioButton.IsChecked
    /// </remarks>
    public class IndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = System.Convert.ToInt32(value);

            if (parameter == null)
                return index;

            // With a parameter, the result is true only when both convert to the same int, e.g.
            // value 2 with parameter 2 checks that RadioButton.
            return index == System.Convert.ToInt32(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                // An unchecked RadioButton writes nothing back, so only the newly checked one in a
                // group updates the source.
                if (!(bool)value)
                    return Binding.DoNothing;

                value = parameter;
            }

            int index = System.Convert.ToInt32(value);

            // Enum targets go through Enum.ToObject because Convert.ChangeType cannot turn an int
            // into an enum type.
            if (targetType.IsEnum)
                return Enum.ToObject(targetType, index);

            return System.Convert.ChangeType(index, targetType);
        }
    }
}
