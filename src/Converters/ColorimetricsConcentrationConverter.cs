using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Pegasus.Common.Constants;


namespace Pegasus.Client.Core.CommonUI.Converters
{
	/// <summary>
	/// Multi-binding converter for colorimetric concentrations. Slot 0 is the value, slot 1 the
	/// unit enum, slot 2 an optional validity flag, slot 3 a low limit and slot 4 an optional
	/// limit-mode flag.
	/// </summary>
	public class ColorimetricsConcentrationConverter : IMultiValueConverter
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
            // A null values array yields an empty string instead of throwing.
            if (values == null)
                return "";

		    // Missing or unparsable flags default to valid; a failed bool.TryParse sets the flag
		    // to false, so any non-boolean text in slot 2 counts as invalid.
		    bool isValueValid = true;
		    if (values.Length >= 3 && values[2] != null)
		    {
		        bool.TryParse(values[2].ToString(), out isValueValid);
		    }

		    bool isDNALimitMode = false;
		    // Limit mode only applies when at least five values are bound; otherwise it stays off.
		    if (values.Length >= 5 && values[4] != null)
		    {
		        bool.TryParse(values[4].ToString(), out isDNALimitMode);
		    }

		    // Slot 1 must hold a boxed ProteinUnitsEnum; until the unit binding resolves the cell
		    // shows blank.
		    if (!(values[1] is ProteinUnitsEnum))
		    {
		        return string.Empty;
		    }

		    string converted;
		    if (isValueValid)
            {
                // An unset or null value, before its binding resolves, shows blank.
                if (values[0] == null || values[0] == DependencyProperty.UnsetValue)
                {
                    return string.Empty;
                }

                string strConc = values[0].ToString();
                // NaN is matched through its culture-specific string form, so it is caught before
                // parsing and shown as a fixed label.
                if (strConc == double.NaN.ToString())
                {
                    return "Out of range";
                }

                double valDouble;
		        // Text that is not numeric, such as a status message, is shown unchanged.
		        if (!Double.TryParse(strConc, out valDouble))
		        {
		            return strConc;
		        }

		        if ((ProteinUnitsEnum) values[1] == ProteinUnitsEnum.Microgram)
                {
                    // DNA  ug/uL
                    converted = Math.Round(valDouble, 3).ToString(culture);
                }
                else
                {
                    // DNA  ng/uL
                    converted = Math.Round(valDouble * PealConstants.UG_TO_NG, 1).ToString(culture);
                }
            }
            else
            {
                // With an invalid value in limit mode, the low limit in slot 3 is shown instead of
                // the measurement.
                if (isDNALimitMode)
                {
                    // Bind low limit value
                    string strLow = values[3].ToString();
                    double lowVal;
                    if (!Double.TryParse(strLow, out lowVal))
                    {
                        return strLow;
                    }

                    if ((ProteinUnitsEnum)values[1] == ProteinUnitsEnum.Microgram)
                    {
                        // DNA  ug/uL
                        converted = Math.Round(lowVal, 3).ToString(culture);
                    }
                    else
                    {
                        // DNA  ng/uL
                        converted = Math.Round(lowVal * PealConstants.UG_TO_NG, 1).ToString(culture);
                    }
                }
                else
                {
                    // In this branch an unset or null value or a zero reading shows blank rather
                    // than a number.
                    if (values.Length == 0 || values[0] == null || values[0] == DependencyProperty.UnsetValue)
                    {
                        return string.Empty;
                    }

                    string strConc = values[0].ToString();
                    if (strConc == double.NaN.ToString())
                    {
                        return "Out of range";
                    }

                    double valDouble;
                    if (!Double.TryParse(strConc, out valDouble))
                    {
                        return strConc;
                    }

                    if (valDouble == 0)
                    {
                        return string.Empty;
                    }

                    if ((ProteinUnitsEnum)values[1] == ProteinUnitsEnum.Microgram)
                    {
                        // DNA  ug/uL
                        converted = Math.Round(valDouble, 3).ToString(culture);
                    }
                    else
                    {
                        // DNA  ng/uL
                        converted = Math.Round(valDouble * PealConstants.UG_TO_NG, 1).ToString(culture);
                    }
                }
            }
		    return converted;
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
