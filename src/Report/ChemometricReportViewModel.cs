/*
 * Builds the chemometric form of a report. Table columns come from the properties of the first
 * datum's chemometric spectral data, and each quant component of the measurement's chemometric
 * method becomes an optional result column. PrepareData sets up the columns and a placeholder
 * method taken from the datum, then asks the data engine for the stored methods. Handle later
 * swaps in the stored method whose group id matches, enables the method section and refreshes the
 * report. ShowTableData pages the rows into tables, ShowMethodData appends the method grids, and
 * ProcessSelectedColumn turns the selected component entries into grid columns bound by index into
 * QuantResultValues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DataStorage.SharedObjects;
using NanoDropOne.Common.ViewObjects;
using Prism.Events;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.CommonUI.Converters;
using Pegasus.Client.Core.Domain;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Utilities;
using Pegasus.Client.Core.Infrastructure.Converters;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.Controls;
using Pegasus.Client.Core.Messaging;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class ChemometricReportViewModel : BaseReportTemplateViewModel
    {
        #region members
        /// <summary>
        /// Null until PrepareData runs. It first wraps the datum's own method parameters and is
        /// then replaced in Handle by the matching method from the data engine reply.
        /// GenerateChemometricGrid reads it unchecked but is only reached from ShowMethodData after
        /// a null check.
        /// </summary>
        private ChemometricMethodData _chemometricMethod;
        #endregion

        #region Constructor
        public ChemometricReportViewModel(IEventAggregator eventAggregator,
                                          IDataEngineClient dataEngineClient,
                                          ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            // Handle receives the reply to the QueryChemometricMethods call made in PrepareData.
            // CloseView removes this subscription.
            EventAggregator.GetEvent<PubSubEvent<IChemometricMethodQueryEvent>>().Subscribe(Handle);
        }
        #endregion

        #region Methods
        public override void ShowMoreColumns()
        {
            // Does nothing until PrepareData has set the method, because the helper returns early
            // on null.
            AddChemometricQuantResultColumns();
        }

        protected override void PrepareData()
        {
            // Columns are derived from the first datum alone. A property becomes a column only if
            // PropertyLookup has a label for its name, and that label serves as both header and
            // check box text.
            var data = FirstDatum.ToChemometricSpectralData();
            foreach (PropertyInfo prop in data.GetType().GetProperties())
            {
                if (PropertyLookup.ContainsKey(prop.Name))
                {
                    ReportColumnValue col = new ReportColumnValue()
                    {
                        Key = prop.Name,
                        Label = PropertyLookup[prop.Name],
                        CheckBoxLabel = PropertyLookup[prop.Name]
                    };
                    // Fixed widths for these two text columns. Other columns keep whatever width
                    // ReportColumnValue gives them.
                    if (prop.Name == "MeasurementTime")
                    {
                        col.ColumnWidth = 155;
                    }
                    if (prop.Name == "BaselineCorrectionString")
                    {
                        col.ColumnWidth = 105;
                    }
                    Columns.Add(col);
                }
            }
            // A placeholder built from the datum, so quant columns can be built before the data
            // engine answers. Handle matches later replies against its MethodGroupDataId.
            _chemometricMethod = new ChemometricMethodData() { Method = data.MethodParametersInfo };

            // Must follow the loop above, because it attaches the component list to the
            // QuantResultValues column that the loop may have added.
            AddChemometricQuantResultColumns();

            // The reply comes back through Handle, which replaces the placeholder and refreshes
            // the report.
            DataEngineClient.QueryChemometricMethods();
        }

        protected override void ShowTableData()
        {
            var first = Data.First();
            List<DataGrid> grids = new List<DataGrid>();
            bool isLastPage = true;
            if (first != null)
            {
                List<SpectralDataInfo> spectraList = new List<SpectralDataInfo>();
                foreach (var d in Data)
                {
                    var data = d.ToChemometricSpectralData();
                    spectraList.Add(data);
                }

                // Paging example with NumRowsOnPage = 10 and 25 rows. Then iteration = 2 and left
                // = 5, so rows 0–9 go out under the RResult title, rows 10–19 with an empty title,
                // and rows 20–24 as a last untitled table. isLastPage is false, so the final block
                // adds nothing. With 10 rows or fewer, the grids are only generated here and are
                // appended, titled, by that final block.
                if (spectraList.Count > NumRowsOnPage)
                {
                    isLastPage = false;
                    int iteration = spectraList.Count / NumRowsOnPage;
                    int left = spectraList.Count - iteration * NumRowsOnPage;
                    for (int j = 0; j < iteration; j++)
                    {
                        List<SpectralDataInfo> clusterOfData = new List<SpectralDataInfo>();
                        // The upper bound excludes the leftover rows. The break ends the scan once
                        // the cluster holds exactly NumRowsOnPage rows, at index NumRowsOnPage *
                        // (j + 1) - 1.
                        for (int i = j * NumRowsOnPage; i < (spectraList.Count - left); i++)
                        {
                            clusterOfData.Add(spectraList[i]);
                            if (i == NumRowsOnPage * (j + 1) - 1)
                            {
                                grids = GenerateDataGrid(clusterOfData);
                                string title = Strings.RResult;
                                // Only the first page carries the RResult title.
                                if (j > 0)
                                {
                                    title = string.Empty;
                                }
                                foreach (var grid in grids)
                                {
                                    ReportHelper.AppendTable(ref _report, title, grid);
                                }
                                break;
                            }
                        }
                    }

                    if (left > 0)
                    {
                        List<SpectralDataInfo> clusterOfData = new List<SpectralDataInfo>();
                        for (int i = iteration * NumRowsOnPage; i < spectraList.Count; i++)
                        {
                            clusterOfData.Add(spectraList[i]);
                        }
                        grids = GenerateDataGrid(clusterOfData);
                        foreach (var grid in grids)
                        {
                            ReportHelper.AppendTable(ref _report, string.Empty, grid);
                        }
                    }
                }
                else
                {
                    grids = GenerateDataGrid(spectraList);
                }
            }

            // Runs only on the single-page path, because on the paged path every table was already
            // appended above.
            if (grids.Any() & isLastPage)
            {
                foreach (var grid in grids)
                {
                    ReportHelper.AppendTable(ref _report, Strings.RResult, grid);
                }
            }
        }

        protected override void ShowMethodData()
        {
            if (_chemometricMethod != null)
            {
                // The first 14 components stay with the main method grid, and any beyond that go
                // into a second grid built from the remaining entries. With 20 components the
                // second grid gets indices 14 to 19. A null component list compares as false and
                // takes the single-grid branch.
                int firstTableCount = 14;
                if (_chemometricMethod.Method.QuantComponentList?.Count > firstTableCount)
                {
                    // GenerateChemometricGrid binds this grid to the whole method object, not only
                    // its first 14 components.
                    ReportHelper.AppendInfo(ref _report, "Chemometric Method", GenerateChemometricGrid());
                    Grid grid2;
                    List<ComponentInfo> subList = new List<ComponentInfo>();
                    for (int i = firstTableCount; i < _chemometricMethod.Method.QuantComponentList.Count; i++)
                    {
                        subList.Add(_chemometricMethod.Method.QuantComponentList[i]);
                    }
                    
                    grid2 = GenerateChemometricQuantComponentGrid(subList);
                    ReportHelper.AppendInfo(ref _report, "Chemometric Method", grid2);
                }
                else
                {
                    ReportHelper.AppendInfo(ref _report, "Chemometric Method", GenerateChemometricGrid());
                }
            }
        }

        public void Handle(IChemometricMethodQueryEvent message)
        {
            // Runs on the UI thread because the handler changes view state and refreshes the
            // report.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Replies are ignored until PrepareData has created the placeholder.
                if (_chemometricMethod != null)
                {
                    foreach (ChemometricMethodData data in message.Methods)
                    {
                        // A match on MethodGroupDataId replaces the placeholder. The replacement
                        // has the same id, so any further match in the same reply also triggers a
                        // refresh.
                        if (data.Method.MethodGroupDataId == _chemometricMethod.Method.MethodGroupDataId)
                        {
                            _chemometricMethod = data;
                            CanShowMethod = true;
                            RefreshContent();
                        }
                    }
                }
            });
        }

        private Grid GenerateChemometricQuantComponentGrid(List<ComponentInfo> componentList)
        {
            // The template grid comes from the view's resources. Its data context is a fresh
            // method object holding only the given components, so the template binds to just that
            // slice.
            Grid componentListGrid = View.FindResource("ChemometricQuantComponentsList") as Grid;
            var dataContext = new ChemometricMethodData();
            dataContext.Method = new ChemometricMethodParametersInfo();
            dataContext.Method.QuantComponentList = new List<ComponentInfo>();
            foreach(var component in componentList)
            {
                dataContext.Method.QuantComponentList.Add(component);
            }
            componentListGrid.DataContext = dataContext;
            return componentListGrid;
        }

        protected override void CloseView()
        {
            base.CloseView();
            // Stops the aggregator from calling Handle on this view model after the view is
            // closed.
            EventAggregator.GetEvent<PubSubEvent<IChemometricMethodQueryEvent>>().Unsubscribe(Handle);
        }

        private Grid GenerateChemometricGrid()
        {
            Grid methodGrid = View.FindResource("ChemometricMethodGrid") as Grid;
            methodGrid.DataContext = _chemometricMethod;
            return methodGrid;
        }

        private void AddChemometricQuantResultColumns()
        {
            // There is nothing to list until PrepareData has set the method.
            if (_chemometricMethod == null)
            {
                return;
            }

            var extraColumns = new ObservableCollection<ExtraColumnValue>();
            for (int i = 0; i < _chemometricMethod.Method.QuantComponentList.Count; i++)
            {
                // A null component name becomes an empty label, the same header
                // ProcessSelectedColumn uses, so the two still match.
                var header = _chemometricMethod.Method.QuantComponentList[i].ComponentName ?? "";
                bool selected = true;

                // Keep track of what's checked previously
                for (int j = 0; j < ExtraColumnsHolder.Count; j++)
                {
                    // Components without an earlier entry start selected. If several entries share
                    // a label, the last one decides.
                    if (ExtraColumnsHolder[j].ColLabel == header)
                    {
                        selected = ExtraColumnsHolder[j].ColSelected;
                    }
                }

                extraColumns.Add(new ExtraColumnValue() { ColLabel = header, ColSelected = selected });
            }

            // The same collection is set on every column keyed QuantResultValues.
            foreach (var reportColumn in Columns)
            {
                if (reportColumn.Key == "QuantResultValues")
                {
                    reportColumn.ExtraColumns = extraColumns;
                }
            }
        }

        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            // The QuantResultValues column is recognised by its label, and only once the method is
            // known. Other columns go to the base handling.
            if (item.Label == PropertyLookup["QuantResultValues"] && _chemometricMethod != null)
            {
                ShowExtraColumns = true;
                // Each selected component whose header is not yet in the grid gets a column, and
                // the column for component i shows QuantResultValues[i].
                for (int i = 0; i < _chemometricMethod.Method.QuantComponentList.Count; i++)
                {
                    DataGridTextColumn textColumn = new DataGridTextColumn();
                    textColumn.Header = _chemometricMethod.Method.QuantComponentList[i].ComponentName ?? "";

                    foreach (var kvp in item.ExtraColumns)
                    {
                        if (kvp.ColLabel == textColumn.Header.ToString())
                        {
                            if (kvp.ColSelected)
                            {
                                if (!dataGrid.Columns.Any(c => c.Header.ToString() == kvp.ColLabel))
                                {
                                    // The width check uses the entry's ColumnWidth. Existing
                                    // columns summing 600 plus 80 against a MaxWidth of 650 gives
                                    // 680, so false is returned and the remaining components are
                                    // not added.
                                    if (dataGrid.Columns.Sum(r => r.Width.Value) + kvp.ColumnWidth > dataGrid.MaxWidth)
                                    {
                                        return false;
                                    }

                                    textColumn.Binding = new Binding($"QuantResultValues[{i}]");
                                    dataGrid.Columns.Add(textColumn);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Returns true even when no component column was added, for example when none is
                // selected.
                return true;
            }

            return base.ProcessSelectedColumn(dataGrid, item);
        }
        #endregion
    }
}
