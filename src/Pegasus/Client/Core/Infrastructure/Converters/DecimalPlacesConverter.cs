using System;
using System.Globalization;
using System.Windows.Data;

namespace Pegasus.Client.Core.Infrastructure.Converters
{
    /// <summary>
    /// Slot 0 is a number, slot 1 a flag (IsSample, IsStandard). The number is formatted with the
    /// parameter (e.g. "F2") when the flag is set, and left blank otherwise.
    /// </summary>
    public class DecimalPlacesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[1] is bool flag) || !flag)
            {
                return string.Empty;
            }

            if (values[0] is IFormattable number)
            {
                return number.ToString(parameter as string, culture);
            }

            return values[0]?.ToString() ?? string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
