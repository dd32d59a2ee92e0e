/*
 * Chains WPF value converters. Convert passes the value through each converter in list order, each
 * output feeding the next, and ConvertBack runs the converters' ConvertBack in the opposite order.
 * An empty list returns the value unchanged.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace CalnoRix
{
    public class ValueConverters : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The list itself is reversed in place for the duration of the call; the finally block
            // restores the original order even if a converter throws.
            Reverse();
            try
            {
                return this.Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
            }
            finally
            {
                Reverse();
            }
        }
    }
}
