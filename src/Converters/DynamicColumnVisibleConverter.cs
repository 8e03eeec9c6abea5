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
    /// UI layer converter	for ReportTemplate visibity.
    /// </summary>
    public class DynamicColumnVisibleConverter : IValueConverter
    {
        #region IValueConverter impl block
        /// <summary>
        /// Convert the column name to visibity.
        /// </summary>
        /// <param name="value">
        /// Base on Binding value, if the ObservbleCollection is not null, 
        /// then go to next hit the column name which the given column is visible. 
        /// </param>
        /// <param name="targetType"></param>
        /// <param name="parameter">
        /// This is value set by XAML ConverterParameter, just like binding. Target column name.
        /// </param>
        /// <param name="culture"></param>
        /// <returns>
        /// By inputting the column name to get the Checked dynamic column.
        /// Return the specific column to judge whether the column visible or not.
        /// </returns>
        public object Convert
            (object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visibility targets are accepted; binding to any other property type throws.
            if (targetType != typeof(Visibility))
            {
                throw new InvalidOperationException("Converter can only convert to value of type Visibility.");
            }

            // With no column list or no column name, the column stays hidden.
            if (value == null || parameter == null)
            {
                return Visibility.Collapsed;
            }

            // Get column
            var allColumns = (ObservableCollection<DynamicColumn>)value;
            var columnId = parameter.ToString();
            var visibleColumn = allColumns.FirstOrDefault(i => i.ColumnName == columnId);
            // Columns missing from the list are hidden, unlike NuclearAcidColumnVisibleConverter,
            // which shows them.
            if (visibleColumn == null)
            {
                return Visibility.Collapsed;
            }

            return visibleColumn.IsChecked ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// For <see cref="IValueConverter"/> impl, no use.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
