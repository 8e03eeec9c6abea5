/*
 * Supplies the UV-Vis report's columns and results table. Standard columns come from public
 * properties of the first measurement's UV-Vis spectral data that have a PropertyLookup entry,
 * plus one absorbance entry per wavelength in AbsorbanceWavelengths. When the table is drawn, each
 * sample's absorbance at those wavelengths is read from its data vector and rows are split into
 * pages of NumRowsOnPage. The absorbance column expands into one grid column per selected
 * wavelength, bound by index into each row's UvVisAbsorbance list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DataVectorOperations;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Utilities;
using Prism.Events;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class UvVisReportTemplateViewModel : BaseReportTemplateViewModel
    {
        /// <summary>
        /// The method section is switched off; the signature section keeps the base setting.
        /// </summary>
        public UvVisReportTemplateViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient,
            ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            HasSpectraDisplay = true;
            HasTableDisplay = true;
            HasMethodDisplay = false;
        }

        /// <summary>
        /// Labels and checkbox text come from PropertyLookup; MeasurementTime and
        /// BaselineCorrectionString get wider columns. The base PrepareData is not called, so the
        /// overlay and properties options keep their current values.
        /// </summary>
        protected override void PrepareData()
        {
            var sample = ExtractionExtensions.ToUvVisSpectralData(FirstDatum);

            var properties = sample.GetType().GetProperties();
            foreach (var propertyInfo in properties)
            {
                if (PropertyLookup.ContainsKey(propertyInfo.Name))
                {
                    var columnValue = new ReportColumnValue
                    {
                        Key = propertyInfo.Name,
                        Label = PropertyLookup[propertyInfo.Name],
                        CheckBoxLabel = PropertyLookup[propertyInfo.Name]
                    };

                    if (propertyInfo.Name == "MeasurementTime")
                        columnValue.ColumnWidth = 155;
                    if (propertyInfo.Name == "BaselineCorrectionString")
                        columnValue.ColumnWidth = 105;

                    Columns.Add(columnValue);
                }
            }

            AddWaveColumns();
        }

        private void AddWaveColumns()
        {
            var tempColumns = new ObservableCollection<ExtraColumnValue>();

            foreach (var absorbanceWavelength in AbsorbanceWavelengths)
            {
                var label = string.Format("@{0}", absorbanceWavelength);
                var isSelected = true;

                foreach (var extraColumn in ExtraColumnsHolder)
                {
                    if (extraColumn.ColLabel == label)
                        isSelected = extraColumn.ColSelected;
                }

                tempColumns.Add(new ExtraColumnValue
                {
                    ColLabel = label,
                    ColSelected = isSelected,
                    ColumnWidth = 50
                }
                );
            }

            // The new list replaces any earlier one on every column keyed UvVisAbsorbance; without
            // such a column it is not stored anywhere.
            foreach (var item in Columns)
            {
                if (item.Key == "UvVisAbsorbance")
                    item.ExtraColumns = tempColumns;
            }
        }


        /// <summary>
        /// Converts every measurement and fills absorbance values for samples, then appends results
        /// tables, split into pages when there are more rows than NumRowsOnPage.
        /// </summary>
        protected override void ShowTableData()
        {
            var firstDatum = Data.First();
            var dataGrids = new List<DataGrid>();
            double absorptioncevalue = 0;
            var isLastPage = true;
            if (firstDatum != null)
            {
                var spectralData = new List<SpectralDataInfo>();
                foreach (var measurment in Data)
                {
                    var sample = ExtractionExtensions.ToUvVisSpectralData(measurment);
                    spectralData.Add(sample);

                    // Values are added in AbsorbanceWavelengths order and rounded to three
                    // decimals, so index i lines up with the UvVisAbsorbance[i] binding made in
                    // ProcessSelectedColumn.
                    if (sample.IsSample)
                    {
                        sample.UvVisAbsorbance.Clear();
                        foreach (var absorbanceWavelength in AbsorbanceWavelengths)
                        {
                            VectorTools.ExtractElement(sample.DataVector, absorbanceWavelength, ref absorptioncevalue);
                            sample.UvVisAbsorbance.Add(Math.Round(absorptioncevalue, 3));
                        }
                    }
                }

                // if we have more than 21 rows then reduce, using 21 rows as a standard
                if (spectralData.Count > NumRowsOnPage)
                {
                    isLastPage = false;
                    // Full pages first, then the remainder: 50 rows give numPages 2 and extraRows
                    // 8, so rows 0 to 20 and 21 to 41 are appended as pages and rows 42 to 49 as a
                    // final table; 42 rows leave no remainder.
                    var numPages = spectralData.Count / NumRowsOnPage;
                    var extraRows = spectralData.Count - (numPages * NumRowsOnPage);

                    for (var j = 0; j < numPages; j++)
                    {
                        var rowSubset = new List<SpectralDataInfo>();
                        for (var i = j * NumRowsOnPage;
                            i < spectralData.Count - extraRows;
                            i++) // reduction loop
                        {
                            rowSubset.Add(spectralData[i]);
                            // At a page's last row (index 20, 41, and so on) its grids are
                            // appended and the loop ends; only the first page carries the RResult
                            // header.
                            if (i == NumRowsOnPage * (j + 1) - 1)
                            {
                                dataGrids = GenerateDataGrid(rowSubset);

                                var header = Strings.RResult;
                                if (j > 0)
                                    header = string.Empty;
                                foreach (var grid in dataGrids)
                                {
                                    ReportHelper.AppendTable(ref _report, header, grid);
                                }
                                break;
                            }
                        }
                    }

                    if (extraRows > 0)
                    {
                        var extraSubset = new List<SpectralDataInfo>();
                        for (var i = numPages * NumRowsOnPage; i < spectralData.Count;
                            i++) // reduction loop
                        {
                            extraSubset.Add(spectralData[i]);
                        }

                        dataGrids = GenerateDataGrid(extraSubset);
                        foreach (var grid in dataGrids)
                        {
                            ReportHelper.AppendTable(ref _report, string.Empty, grid);
                        }
                    }
                }
                else
                {
                    dataGrids = GenerateDataGrid(spectralData);
                }
            }

            // For a single page the grids were only built above and are appended here with the
            // RResult header; in the paged case isLastPage is false and all tables were already
            // appended.
            if (dataGrids.Any() && isLastPage)
            {
                foreach (var dataGrid in dataGrids)
                {
                    ReportHelper.AppendTable(ref _report, Strings.RResult, dataGrid);
                }
            }
        }

        /// <summary>
        /// Rebuilds the wavelength entries so they reflect the current wavelengths and
        /// ExtraColumnsHolder choices.
        /// </summary>
        public override void ShowMoreColumns()
        {
            AddWaveColumns();
        }

        /// <summary>
        /// Any column other than absorbance goes to the base method. Returning false when a
        /// wavelength does not fit makes GenerateDataGrid start a new grid and call this again;
        /// wavelengths already in CurrentColumnHeaders are skipped on that call, so each lands in
        /// one grid.
        /// </summary>
        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            if (item.Label == PropertyLookup["UvVisAbsorbance"])
            {
                ShowExtraColumns = true;
                if (item.ExtraColumns.Count > 0)
                {
                    for (var i = 0; i < AbsorbanceWavelengths.Count; i++)
                    {
                        var column = new DataGridTextColumn();
                        column.Header = string.Format("@{0}", AbsorbanceWavelengths[i]);
                        foreach (var kvp in item.ExtraColumns)
                        {
                            if (kvp.ColLabel == column.Header.ToString() && kvp.ColSelected)
                            {
                                if (CurrentColumnHeaders.All(h => h != kvp.ColLabel))
                                {
                                    // The width check uses the entry's own ColumnWidth, 50 as set
                                    // by AddWaveColumns.
                                    if (dataGrid.Columns.Sum(r => r.Width.Value) + kvp.ColumnWidth > dataGrid.MaxWidth)
                                    {
                                        return false;
                                    }

                                    column.Width = kvp.ColumnWidth;
                                    column.Binding = new Binding(string.Format("UvVisAbsorbance[{0}]", i));
                                    dataGrid.Columns.Add(column);
                                    CurrentColumnHeaders.Add(kvp.ColLabel);
                                    break;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            return base.ProcessSelectedColumn(dataGrid, item);
        }
    }
}
