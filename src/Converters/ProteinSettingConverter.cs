using System;
using System.Globalization;
using System.Windows.Data;

namespace Pegasus.Client.Core.CommonUI.Converters
{
    /// <summary>
    /// Supplies protein extinction settings text. Slot 0 is a user-entered number, slot 1 the
    /// protein type name, and the parameter selects which field is shown.
    /// </summary>
    public class ProteinSettingConverter : IMultiValueConverter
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
            try
            {
                // Both slots are needed; a missing one shows an empty field.
                if (values == null || values.Length < 2 || values[0] == null || values[1] == null)
                {
                    return "";
                }

                double o = 10.0;
                // A failed parse resets o to 0, so the 10.0 initializer never survives;
                // non-numeric input shows "0.00".
                double.TryParse(values[0].ToString(), out o);

                string s = values[1].ToString();

                // A null parameter throws and is turned into an empty string by the catch below.
                switch (parameter.ToString())
                {
                    case "ExtCoeff":
                        // Built-in proteins show fixed coefficients, and only the "other protein"
                        // types echo the user value.
                        switch (s)
                        {
                            case "Abs":
                                return "10.0";
                            case "Bsa":
                                return "6.7";
                            case "LgG":
                                return "13.7";
                            case "Lysozyme":
                                return "26.4";
                            case "OtherProteinE1":
                                return o.ToString("F2", CultureInfo.InvariantCulture);
                            case "OtherProteinEmw":
                                return "";
                        }
                        break;
                    case "ExtCoeff1000":
                        // This field and MolWeight are filled only for OtherProteinEmw and left
                        // blank for every other type.
                        switch (s)
                        {
                            case "Abs":
                                return "";
                            case "Bsa":
                                return "";
                            case "LgG":
                                return "";
                            case "Lysozyme":
                                return "";
                            case "OtherProteinE1":
                                return "";
                            case "OtherProteinEmw":
                                return o.ToString("F2", CultureInfo.InvariantCulture);
                        }
                        break;
                    case "MolWeight":
                        switch (s)
                        {
                            case "Abs":
                                return "";
                            case "Bsa":
                                return "";
                            case "LgG":
                                return "";
                            case "Lysozyme":
                                return "";
                            case "OtherProteinE1":
                                return "";
                            case "OtherProteinEmw":
                                return o.ToString("F2", CultureInfo.InvariantCulture);
                        }
                        break;
                }

                // An unknown parameter or protein name falls back to the user value with two
                // invariant-culture decimals, for example 5 gives "5.00".
                return o.ToString("F2", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Any failure is written to the console and shows an empty field instead of
                // breaking the binding.
                Console.WriteLine(ex);
                return "";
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
