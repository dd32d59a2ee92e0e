/*
 * Turns a bound value into a bool for one-way bindings: null gives false and any reference-type
 * object gives true. Converting back always throws NotSupportedException, so the binding must not
 * write back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VelriMex.WPFControls.Core.Converters
{
	public class ObjectToBoolConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return false;

            var valueType = value.GetType();

            if (!valueType.IsValueType)
                return true;

            if (value.Equals(Activator.CreateInstance(valueType)))
                return true;

            return false;
        }

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
