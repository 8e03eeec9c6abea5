using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.CommonUI.Converters
{
    /// <summary>
    /// Formats nucleic acid concentration. Slot 0 is the value, slot 1 a NucleicAcidUnitsEnum and
    /// slot 2 an optional validity flag.
    /// </summary>
    public class NucleicAcidConcentrationConverter : IMultiValueConverter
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

            bool isValueValid = true;

            // The flag is honoured only for exactly three bound values; two-value bindings are
            // always treated as valid.
            if (values.Length == 3 && values[2] != null)
            {
                bool.TryParse(values[2].ToString(), out isValueValid);
            }

            // An unset value, before its binding resolves, shows blank whatever the flag says.
            if (values.Length == 0 || values[0] == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            string strConc = values[0].ToString();
            double valDouble;

            // Unparsable text is echoed when valid, such as a status word, and hidden when
            // invalid.
            if (!Double.TryParse(strConc, out valDouble))
            {
                if (isValueValid)
                {
                    return strConc;
                }

                return string.Empty;
            }

            if (valDouble == 0 && !isValueValid)
            {
                return string.Empty;
            }

            // Slot 1 must be a boxed NucleicAcidUnitsEnum; until the unit binding resolves the
            // cell shows blank.
            if (!(values[1] is NucleicAcidUnitsEnum))
            {
                return string.Empty;
            }

            if ((NucleicAcidUnitsEnum)values[1] == NucleicAcidUnitsEnum.Picogram)
            {
                // ng/ul
                return Math.Round(valDouble * 0.001, 3).ToString(culture);
            }
            else
            {
                // ng/ul
                return Math.Round(valDouble, 1).ToString(culture);
            }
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
