/*
 * Builds the nucleic acid report's columns, rows and bindings for the measurements in Data.
 * PrepareData reads FirstDatum to set SubType and turns the spectral data properties named in
 * PropertyLookup into columns. It then adds the quantification columns, drops three unwanted ones
 * and records which keys get custom bindings. ShowTableData converts every measurement, recomputes
 * absorbances at AbsorbanceWavelengths for samples, and appends the rows in pages of
 * NumRowsOnPage. ProcessSelectedColumn turns each selected column into a DataGrid column using the
 * key list filled in PrepareData, so PrepareData must run before any table is built.
 */
using NServiceKit.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DataStorage.SharedObjects.DataObjects;
using DataStorage.SharedObjects.Enums;
using DataStorage.SharedObjects.EventArgsObjects;
using DataVectorOperations;
using OxyPlot.Wpf;
using Pegasus.Client.Core.CommonUI.Converters;
using Pegasus.Client.Core.Domain;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Infrastructure.Converters;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Constants;
using Prism.Events;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Mvvm;
using OxyPlot;
using OxyPlot.Series;
using Prism.Regions;
using Pegasus.Client.Core.CommonUI.Report;
using Pegasus.Client.Core.Controls;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using DataVectorInterfaces;
using NanoDropOne.Clients.Core.Interfaces;
using NanoDropQC.Common.Contracts.InstrumentEngine;
using Pegasus.Client.Core.Domain.Events;

namespace Pegasus.Client.Core.CommonUI.Report
{
    /// <summary>
    /// Defines the <see cref="NucleicAcidReportViewModel" />
    /// </summary>
    public class NucleicAcidReportViewModel : BaseReportTemplateViewModel
    {
        /// <summary>
        /// Keys that ProcessSelectedColumn binds itself; the field is null until PrepareData calls
        /// GetQuantResultItemNames, so processing a column earlier throws NullReferenceException.
        /// </summary>
        private List<string> _nucleicAcidQuantResultItemNames;

        public NucleicAcidReportViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient, ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            // Spectra and table sections are offered; the method section is not.
            HasSpectraDisplay = true;
            HasTableDisplay = true;
            HasMethodDisplay = false;
        }

        /// <summary>
        /// The PrepareData
        /// </summary>
        protected override void PrepareData()
        {
            var npsData = FirstDatum.ToNucleicAcidSpectralData();
            // SubType must be set before the column and key lists below are built, since both
            // branch on it.
            SubType = FirstDatum.AppTypeSearchable;

            // Reflection adds one column for each property that PropertyLookup names, labelled
            // with the lookup text; properties without an entry get no column.
            foreach (var prop in npsData.GetType().GetProperties())
            {
                if (PropertyLookup.ContainsKey(prop.Name))
                {
                    var column = new ReportColumnValue() { Key = prop.Name, Label = PropertyLookup[prop.Name], CheckBoxLabel = PropertyLookup[prop.Name] };
                    // These two properties get extra width; every other one keeps
                    // ReportColumnValue's default.
                    if (prop.Name == "MeasurementTime")
                    {
                        column.ColumnWidth = 155;
                    }

                    if (prop.Name == "BaselineCorrectionString")
                    {
                        column.ColumnWidth = 150;
                    }

                    Columns.Add(column);
                }
            }

            // Order matters: the quantification columns are added first, then QuantResultValues,
            // PedestalPathLengthString and AutoPathlength are removed wherever they came from,
            // then the key list matching the added columns is built.
            AddNucleicAcidQuantResultColumns();
            RemoveUnnecessaryColumns();
            GetQuantResultItemNames();
        }

        private void GetQuantResultItemNames()
        {
            // The list is rebuilt on each call from seven keys common to all subtypes plus the
            // subtype-specific ones; MonitorWavelength is listed even when no wavelength column
            // was added.
            _nucleicAcidQuantResultItemNames = new List<string>();
            _nucleicAcidQuantResultItemNames.Add("AvgA260280");
            _nucleicAcidQuantResultItemNames.Add("AvgA260230");
            _nucleicAcidQuantResultItemNames.Add("AvgA260");
            _nucleicAcidQuantResultItemNames.Add("AvgA280");
            _nucleicAcidQuantResultItemNames.Add("AvgConc");
            _nucleicAcidQuantResultItemNames.Add("Factor");
            _nucleicAcidQuantResultItemNames.Add("MonitorWavelength");
            // oDNA and oRNA get the sequence key; dsDNA and RNA get the contaminant and
            // corrected-concentration keys; any other subtype gets neither.
            if (SubType == "oDNA" || SubType == "oRNA")
            {
                _nucleicAcidQuantResultItemNames.Add("OligoSequence");
            }
            else if (SubType == "dsDNA" || SubType == "RNA")
            {
                _nucleicAcidQuantResultItemNames.Add("Contaminants");
                _nucleicAcidQuantResultItemNames.Add("DeconvolutionData.PureAvrConc");
            }
        }

        private void RemoveUnnecessaryColumns()
        {
            // Only the first column with each key is removed; a key that is not present is
            // skipped.
            var column = Columns.FirstOrDefault(c => c.Key == "QuantResultValues");
            if (column != null)
            {
                Columns.Remove(column);
            }
            column = Columns.FirstOrDefault(c => c.Key == "PedestalPathLengthString");
            if (column != null)
            {
                Columns.Remove(column);
            }
            column = Columns.FirstOrDefault(c => c.Key == "AutoPathlength");
            if (column != null)
            {
                Columns.Remove(column);
            }
        }

        private void AddNucleicAcidQuantResultColumns()
        {
            // Concentration, both ratios, A260 and A280 start selected; Factor and the optional
            // columns leave Selected at its default.
            Columns.Add(new ReportColumnValue() { Key = "AvgConc", Label = Strings.strConcentration, CheckBoxLabel = Strings.NucleicAcidConcentration, ColumnWidth = 80, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "AvgA260280", Label = Strings.A260A280, CheckBoxLabel = Strings.A260A280, ColumnWidth = 65, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "AvgA260230", Label = Strings.A260A230, CheckBoxLabel = Strings.A260A230, ColumnWidth = 65, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "AvgA260", Label = Strings.A260, CheckBoxLabel = Strings.A260, ColumnWidth = 50, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "AvgA280", Label = Strings.A280, CheckBoxLabel = Strings.A280, ColumnWidth = 50, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "Factor", Label = Strings.NucleicAcidFactor, CheckBoxLabel = Strings.NucleicAcidFactor, ColumnWidth = 50 });

            // The monitor column is labelled with the first absorbance wavelength's text and is
            // added only when at least one wavelength exists; a null list adds nothing.
            if (AbsorbanceWavelengths?.Count > 0)
            {
                Columns.Add(new ReportColumnValue() { Key = "MonitorWavelength", Label = AbsorbanceWavelengths[0].ToString(), CheckBoxLabel = Strings.MonitorWavelength, ColumnWidth = 75 });
            }

            // These branches must match those in GetQuantResultItemNames; otherwise a column would
            // fall through to the base handling in ProcessSelectedColumn.
            if (SubType == "oDNA" || SubType == "oRNA")
            {
                Columns.Add(new ReportColumnValue() { Key = "OligoSequence", Label = Strings.OligoSequence, CheckBoxLabel = Strings.OligoSequence, ColumnWidth = 150 });
            }
            else if (SubType == "dsDNA" || SubType == "RNA")
            {
                Columns.Add(new ReportColumnValue() { Key = "Contaminants", Label = Strings.Contaminant, CheckBoxLabel = Strings.Contaminant, ColumnWidth = 150 });
                Columns.Add(new ReportColumnValue() { Key = "DeconvolutionData.PureAvrConc", Label = Strings.Corrected, CheckBoxLabel = Strings.Corrected, ColumnWidth = 75 });
            }
                
        }

        protected override void ShowTableData()
        {
            // The unit stays NucleicAcidUnitsNone unless the measurement settings hold
            // NucleicAcidUnit. In that case the text is parsed by Enum.Parse, which throws on a
            // name that is not a member, and the AvgConc column, expected to exist, gets the unit
            // name in its header.
            var unit = NucleicAcidUnitsEnum.NucleicAcidUnitsNone;
            var hashmap = GetMeasurementSetting();
            if (hashmap != null && hashmap.ContainsKey("NucleicAcidUnit"))
            {
                var str = hashmap["NucleicAcidUnit"].ToString();
                var concColumn = Columns.ToList().Find(x => x.Key == "AvgConc");
                unit = (NucleicAcidUnitsEnum)Enum.Parse(typeof(NucleicAcidUnitsEnum), str);
                concColumn.Label = $"{Strings.strConc}({ DomainHelper.GetNucleicAcidUnitById(unit).UnitName})";
            }

            // First throws InvalidOperationException when Data is empty, so at least one
            // measurement is required; the null check covers only a null first element.
            var firstTO = Data.First();
            var dataGrids = new List<DataGrid>();
            var showiInOnePage = true;
            if (firstTO != null)
            {
                var specDataList = new List<SpectralDataInfo>();
                foreach (var item in Data)
                {
                    var npsData = item.ToNucleicAcidSpectralData();
                    npsData.ExtractNucleicAcidWibDeconvolution();
                    // Every row carries the chosen unit, which the concentration column's
                    // converter reads through the ConcUnit binding.
                    npsData.ConcUnit = unit;
                    specDataList.Add(npsData);

                    // For samples, the absorbance list is replaced by one value per
                    // AbsorbanceWavelengths entry, read from the data vector and rounded to three
                    // decimals; element 0 is what the MonitorWavelength column shows. Non-samples
                    // keep the list produced by conversion.
                    if (npsData.IsSample)
                    {
                        npsData.NucleicAcidAbsorbances.Clear();
                        foreach (var wavelength in AbsorbanceWavelengths)
                        {
                            double absorbance = default;
                            VectorTools.ExtractElement(npsData.DataVector, wavelength, ref absorbance);
                            npsData.NucleicAcidAbsorbances.Add(Math.Round(absorbance, 3));
                        }
                    }
                }

                // Rows beyond NumRowsOnPage are split into full pages and a remainder. With 25
                // rows and 10 per page, pageCount is 2 and count is 5: rows 0-9 get the RResult
                // header, while rows 10-19 and 20-24 get an empty one. With 20 rows, count is 0
                // and no remainder table is made.
                if (specDataList.Count > NumRowsOnPage)
                {
                    showiInOnePage = false;
                    var pageCount = specDataList.Count / NumRowsOnPage;
                    var count = specDataList.Count - pageCount * NumRowsOnPage;
                    for (int i = 0; i < pageCount; i++)
                    {
                        var curList = new List<SpectralDataInfo>();
                        // The inner loop collects one page of rows, emits its tables at the page's
                        // last index, then breaks; only the first page is headed.
                        for (int j = i * NumRowsOnPage; j < specDataList.Count - count; j++)
                        {
                            curList.Add(specDataList[j]);
                            if (j == NumRowsOnPage * (i + 1) - 1)
                            {
                                dataGrids = GenerateDataGrid(curList);
                                var str = Strings.RResult;
                                if (i > 0)
                                {
                                    str = string.Empty;
                                }

                                foreach (var dataGrid in dataGrids)
                                {
                                    ReportHelper.AppendTable(ref _report, str, dataGrid);
                                }

                                break;
                            }
                        }
                    }

                    if (count > 0)
                    {
                        var curList = new List<SpectralDataInfo>();
                        for (int i = pageCount * NumRowsOnPage; i < specDataList.Count; i++)
                        {
                            curList.Add(specDataList[i]);
                        }

                        dataGrids = GenerateDataGrid(curList);
                        foreach (var dataGrid in dataGrids)
                        {
                            ReportHelper.AppendTable(ref _report, string.Empty, dataGrid);
                        }
                    }
                }
                else
                {
                    dataGrids = GenerateDataGrid(specDataList);
                }
            }

            // showiInOnePage is false when paging has already appended every table, so only the
            // single-page case is appended here, with the RResult header; both operands are bool,
            // so & acts as a logical and.
            if (dataGrids.Any() & showiInOnePage)
            {
                foreach (var dataGrid in dataGrids)
                {
                    ReportHelper.AppendTable(ref _report, Strings.RResult, dataGrid);
                }
            }
        }

        /// <summary>
        /// The removal step runs again so columns that should not be shown never appear again after
        /// more columns are added. The quantification columns are added only when PrepareData has
        /// not added them already.
        /// </summary>
        public override void ShowMoreColumns()
        {
            if (!Columns.Any(c => c.Key == "AvgConc"))
            {
                AddNucleicAcidQuantResultColumns();
            }
            RemoveUnnecessaryColumns();
        }

        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            // Only keys in the quantification list get custom columns here; all others go to the
            // base handling.
            if (_nucleicAcidQuantResultItemNames.Contains(item.Key))
            {
                var column = new DataGridTextColumn()
                {
                    Header = item.Label, Foreground = new SolidColorBrush(Colors.Black),
                    Width = item.ColumnWidth
                };
                
                if (item.Key == "AvgConc")
                {
                    // Concentration text is produced by a converter from the value, the unit and
                    // the sample flag together.
                    var bindingValue = new MultiBinding { Converter = new NucleicAcidConcentrationConverter() };
                    bindingValue.Bindings.Add(new Binding(item.Key));
                    bindingValue.Bindings.Add(new Binding("ConcUnit"));
                    bindingValue.Bindings.Add(new Binding("IsSample"));

                    column.Binding = bindingValue;
                }
                else if (item.Key == "Contaminants")
                {
                    var binding = new Binding(item.Key);
                    column.Binding = binding;
                }
                else if (item.Key == "OligoSequence")
                {
                    var binding = new Binding(item.Key);

                    column.Binding = binding;
                    column.ElementStyle = new Style(typeof(TextBlock));
                    // Long sequences are cut with an ellipsis rather than widening the column.
                    column.ElementStyle.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
                }
                else if (item.Key == "DeconvolutionData.PureAvrConc")
                {
                    // In "0.0;;#" the empty second section makes the first apply to all nonzero
                    // values, and the # section renders zero as empty text: 12.34 shows 12.3,
                    // -4.56 shows -4.6, and 0 shows nothing.
                    var binding = new Binding(item.Key) { StringFormat = "0.0;;#" };

                    column.Binding = binding;
                }
                else if (item.Key == "MonitorWavelength")
                {

                    // Shows the first absorbance computed in ShowTableData, the one at the first
                    // wavelength, matching the column's label.
                    var binding = new Binding("NucleicAcidAbsorbances[0]");

                    column.Binding = binding;
                }
                else
                {
                    // Remaining keys are shown with two decimals through the converter, which also
                    // receives the sample flag.
                    var bindingValue = new MultiBinding { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    bindingValue.Bindings.Add(new Binding(item.Key));
                    bindingValue.Bindings.Add(new Binding("IsSample"));

                    column.Binding = bindingValue;
                }

                // A column that would push the total width past MaxWidth is not added, and false
                // is returned. For example, existing widths 80+65+65 plus a new 150 give 360,
                // which is refused when MaxWidth is 300. With MaxWidth at its default of infinity,
                // every column fits.
                if (dataGrid.Columns.Sum(r => r.Width.Value) + column.Width.Value > dataGrid.MaxWidth)
                {
                    return false;
                }

                dataGrid.Columns.Add(column);

                return true;
            }

            return base.ProcessSelectedColumn(dataGrid, item);
        }
    }
}
