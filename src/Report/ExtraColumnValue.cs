using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using Prism.Mvvm;

namespace Pegasus.Client.Core.CommonUI.Report
{
    /// <summary>
    /// Defines the <see cref="ExtraColumnValue" />
    /// </summary>
    public class ExtraColumnValue : BindableBase
    {
        /// <summary>
        /// Gets or sets the ColLabel
        /// </summary>
        public string ColLabel { get; set; }

        /// <summary>
        /// Gets or sets the ColSelected
        /// </summary>
        public bool ColSelected { get; set; }

        /// <summary>
        /// Gets or sets the ColumnWidth
        /// </summary>
        public int ColumnWidth { get; set; } = 80;
    }
}
