/*
 * Holds one report column's settings: the data key it binds, its header and checkbox labels, a
 * width that defaults to 100, and a selection flag. Selected and ExtraColumns raise change
 * notifications through SetProperty; the other properties do not.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class ReportColumnValue : BindableBase
    {
        private ObservableCollection<ExtraColumnValue> _extraColumns = new ObservableCollection<ExtraColumnValue>();
        
        public string Key { get; set; }

        public string Label { get; set; }

        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set
            {
                 SetProperty(ref _selected, value);
            }
        }

        public int ColumnWidth { get; set; } = 100;

        public string CheckBoxLabel { get; set; }

        public ObservableCollection<ExtraColumnValue> ExtraColumns
        {
            get => _extraColumns;
            set
            {
                 SetProperty(ref _extraColumns, value);
            }
        }
    }
}
