using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pegasus.Client.Core.CommonUI.Converters
{
    /// <summary>
    /// Formats a dye concentration as the value with two decimals followed by the unit text from
    /// slot 1; slot 2 is an optional validity flag.
    /// </summary>
    public class DyeConcentrationConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null)
                return "";

            var isValueValid = true;

            // The validity flag is read only when exactly three values are bound; other lengths
            // leave it true.
            if (values.Length == 3 && values[2] != null)
            {
                bool.TryParse(values[2].ToString(), out isValueValid);
            }

            // Short-circuit order matters: the length check must come before indexing, and slot 1
            // must exist whenever slot 0 is set.
            var emptyResult = values.Length == 0 || 
                              values[0] == DependencyProperty.UnsetValue ||
                              values[1] == DependencyProperty.UnsetValue ||
                              !isValueValid;
            if(emptyResult)
               return string.Empty;

            double num;
            // A non-numeric value shows blank here, unlike the concentration converters, which
            // echo the text.
            if (!double.TryParse(values[0].ToString(), out num))
                return string.Empty;

            // Slot 1 is already known not to be UnsetValue at this point, so dyeUnits is always
            // values[1].
            object dyeUnits = (values[1] == DependencyProperty.UnsetValue) ? "" : values[1];
            // Example: 3.14159 and "mg/L" give "3.14 mg/L". The number is formatted with the
            // current thread culture, not the binding culture.
            return string.Format("{0} {1}", Math.Round(num, 2).ToString("F2"), dyeUnits);
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
