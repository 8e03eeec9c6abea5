using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Pegasus.Client.Core.ViewObjects;

namespace Pegasus.Client.Core.CommonUI.Converters
{
    /// <summary>
    /// Column visibility gated by a master flag. Slot 0 is a bool switch and slot 1 the
    /// DynamicColumn collection; the parameter is the column name.
    /// </summary>
    public class NuclearAcidColumnVisibleConverter : IMultiValueConverter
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
            if (targetType != typeof(Visibility))
            {
                throw new InvalidOperationException("Converter can only convert to value of type Visibility.");
            }

            // A switch that is off, or still unset or null while bindings resolve, hides the column.
            if (!(values[0] is true))
            {
                return Visibility.Collapsed;
            }

            // A missing column list or column name hides the column even when the switch is on.
            if (values[1] == null || parameter == null)
            {
                return Visibility.Collapsed;
            }

            // Get column
            var allColumns = (ObservableCollection<DynamicColumn>)values[1];
            var columnId = parameter.ToString();
            var visibleColumn = allColumns.FirstOrDefault(i => i.ColumnName == columnId);
            // A column name absent from the list is shown by default, so new columns appear until
            // they are explicitly unchecked.
            if (visibleColumn == null)
            {
                return Visibility.Visible;
            }

            // When several columns share a name, only the first match decides.
            return visibleColumn.IsChecked ? Visibility.Visible : Visibility.Collapsed;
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
