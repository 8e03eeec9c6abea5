using System;
using System.Globalization;
using System.Windows.Data;

namespace Pegasus.Client.Core.CommonUI.Converters
{
    /// <summary>
    /// Shows the sloping dye correction flag in slot 0 as "On" or "Off"; slot 1 is IsSample, and
    /// rows that are not samples (or carry no flag) show blank.
    /// </summary>
    public class SlopingDyeCorrectionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is bool isSloping) || !(values[1] is bool isSample) || !isSample)
            {
                return string.Empty;
            }

            return isSloping ? "On" : "Off";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
