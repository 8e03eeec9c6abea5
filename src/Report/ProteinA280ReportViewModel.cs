/*
 * Builds the protein A280 report: the selectable columns, the result rows taken from the
 * measurements, and the WPF grid columns bound to them. PrepareData takes the columns from the
 * properties of the first measurement converted to A280 data, appends nine or ten quantification
 * columns and removes three keys. ShowTableData converts each measurement and runs
 * ExtractProteinWibDeconvolution on it. It stamps every row with the configured concentration
 * unit, refills sample absorbances and writes the rows to _report in pages of NumRowsOnPage.
 * ProcessSelectedColumn picks a binding and converter per quant key and defers all other keys to
 * the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using DataVectorOperations;
using Pegasus.Client.Core.CommonUI.Converters;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Infrastructure.Converters;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Client.Core.Domain;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.Controls;
using Prism.Events;
using Pegasus.Common.Extensions;
using Pegasus.Client.Core.ViewObjects;
namespace Pegasus.Client.Core.CommonUI.Report
{
    public class ProteinA280ReportViewModel : BaseReportTemplateViewModel
    {
        /// <summary>
        /// Keys bound by ProcessSelectedColumn in this class. It includes the nested path
        /// DeconvolutionData.PureAvrConc, so that key is compared as a whole string.
        /// </summary>
        private readonly List<string> _proteinQuantResultItemNames;
        public ProteinA280ReportViewModel(IEventAggregator eventAggregator,
                                                     IDataEngineClient dataEngineClient,
                                                     ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            HasSpectraDisplay = true;
            HasTableDisplay = true;
            HasMethodDisplay = false;
            _proteinQuantResultItemNames = new List<string>
            {"AvgConc", "AvgA280", "AvgA260280", "ProteinSubType", "ExtCoeff", "ExtCoeff1000", "MolWeight", "Contaminants", "DeconvolutionData.PureAvrConc", "MonitorWavelength"};
        }
        protected override void PrepareData()
        {
            // A property becomes a column only if PropertyLookup holds a label for its name; that
            // label serves as both header and checkbox text.
            var props = FirstDatum.ToProteinA280SpectralData().GetType().GetProperties();
            foreach (var prop in props)
            {
                if (PropertyLookup.ContainsKey(prop.Name))
                {
                    var colVal = new ReportColumnValue
                    {
                        Key = prop.Name,
                        Label = PropertyLookup[prop.Name],
                        CheckBoxLabel = PropertyLookup[prop.Name]
                    };
                    // Fixed widths for these two columns; the other reflected columns keep the
                    // default ColumnWidth of a new ReportColumnValue.
                    if (prop.Name == "MeasurementTime")
                    {
                        colVal.ColumnWidth = 155;
                    }
                    if (prop.Name == "BaselineCorrectionString")
                    {
                        colVal.ColumnWidth = 105;
                    }
                    Columns.Add(colVal);
                }
            }
            // Quant columns go after the reflected ones, and the removal pass runs last, so the
            // three keys are gone whichever step added them.
            AddQuantResultColumns();
            RemoveUnnecessaryColumns();
        }
        /// <summary>
        /// Removes the first match for each key, if present; a second column with the same key
        /// would remain.
        /// </summary>
        private void RemoveUnnecessaryColumns()
        {
            var removeColumn = Columns.FirstOrDefault(c => (c.Key == "QuantResultValues"));
            if (removeColumn != null)
            {
                Columns.Remove(removeColumn);
            }
            removeColumn = Columns.FirstOrDefault(c => (c.Key == "PedestalPathLengthString"));
            if (removeColumn != null)
            {
                Columns.Remove(removeColumn);
            }
            removeColumn = Columns.FirstOrDefault(c => (c.Key == "AutoPathlength"));
            if (removeColumn != null)
            {
                Columns.Remove(removeColumn);
            }
        }
        /// <summary>
        /// Appends the quantification columns without checking for existing ones; ShowMoreColumns
        /// guards the repeat call through AvgConc.
        /// </summary>
        private void AddQuantResultColumns()
        {
            Columns.Add(new ReportColumnValue
            {
                Key = "AvgConc",
                Label = Strings.strConcentration,
                CheckBoxLabel = Strings.strConcentration,
                ColumnWidth = 80,
                Selected = true
            });
            Columns.Add(new ReportColumnValue
            {
                Key = "AvgA280",
                Label = Strings.A280,
                CheckBoxLabel = Strings.A280,
                ColumnWidth = 50,
                Selected = true
            });
            Columns.Add(new ReportColumnValue
            {
                Key = "AvgA260280",
                Label = Strings.A260A280,
                CheckBoxLabel = Strings.A260A280,
                ColumnWidth = 65,
                Selected = true
            });
            Columns.Add(new ReportColumnValue
            {
                Key = "ProteinSubType",
                Label = Strings.ProteinType,
                CheckBoxLabel = Strings.ProteinType,
                ColumnWidth = 90,
                Selected = true
            });
            // From here on the columns are offered but not preselected, so the user has to tick
            // them.
            Columns.Add(new ReportColumnValue
            {
                Key = "ExtCoeff",
                Label = Strings.ExtCoeff,
                CheckBoxLabel = Strings.ExtCoeff,
                ColumnWidth = 80
            });
            Columns.Add(new ReportColumnValue
            {
                Key = "ExtCoeff1000",
                Label = Strings.strE1000,
                CheckBoxLabel = Strings.strE1000,
                ColumnWidth = 50
            });
            Columns.Add(new ReportColumnValue
            {
                Key = "MolWeight",
                Label = Strings.MWkda,
                CheckBoxLabel = Strings.MWkda,
                ColumnWidth = 50
            });
            Columns.Add(new ReportColumnValue
            {
                Key = "Contaminants",
                Label = Strings.Contaminant,
                CheckBoxLabel = Strings.Contaminant,
                ColumnWidth = 150
            });
            Columns.Add(new ReportColumnValue
            {
                Key = "DeconvolutionData.PureAvrConc",
                Label = Strings.Corrected,
                CheckBoxLabel = Strings.Corrected,
                ColumnWidth = 75
            });
            // Added only with at least one configured wavelength. The header is the first
            // wavelength as text, so 260 becomes "260".
            if (AbsorbanceWavelengths?.Count > 0)
            {
                Columns.Add(new ReportColumnValue
                {
                    Key = "MonitorWavelength",
                    Label = AbsorbanceWavelengths[0].ToString(),
                    CheckBoxLabel = Strings.MonitorWavelength,
                    ColumnWidth = 75
                });
            }
        }
        /// <summary>
        /// The unit stays mgml unless the settings carry a ProteinUnit entry; in that case the
        /// AvgConc label stays unchanged.
        /// </summary>
        protected override void ShowTableData()
        {
            // Set protein concentration unit
            var conUnit = ProteinUnitsEnum.mgml;
            var measurementSettings = GetMeasurementSetting();
            if (measurementSettings != null && measurementSettings.ContainsKey("ProteinUnit"))
            {
                var unit = measurementSettings["ProteinUnit"].ToString();
                var concColumn = Columns.ToList().Find(x => x.Key == "AvgConc");
                // Enum.Parse needs the setting text to match a ProteinUnitsEnum member name and
                // throws otherwise. The concentration header then reads strConc with the unit name
                // in parentheses.
                conUnit = (ProteinUnitsEnum)Enum.Parse(typeof(ProteinUnitsEnum), unit);
                concColumn.Label =
                    $"{Strings.strConc}({DomainHelper.GetProteinUnitById(conUnit).UnitName})";
            }

            var firstMeasurement = Data.First();

            var grids = new List<DataGrid>();
            var showTableResult = true;
            if (firstMeasurement != null)
            {
                var protvM = new List<SpectralDataInfo>();
                foreach (var aDatum in Data)
                {
                    var proA280 = aDatum.ToProteinA280SpectralData();
                    // Runs on each converted row before it is stored; the Corrected column later
                    // reads DeconvolutionData.PureAvrConc from the same row.
                    proA280.ExtractProteinWibDeconvolution();
                    proA280.ConcUnit = conUnit;
                    protvM.Add(proA280);
                    // Sample rows get fresh absorbances at each configured wavelength, kept in
                    // order and rounded to three decimals, so 1.23456 becomes 1.235.
                    // Absorbances[0] is the value bound by the MonitorWavelength column.
                    if (proA280.IsSample)
                    {
                        proA280.Absorbances.Clear();
                        foreach (var abw in AbsorbanceWavelengths)
                        {
                            double abSpan = 0;
                            VectorTools.ExtractElement(proA280.DataVector, abw, ref abSpan);
                            proA280.Absorbances.Add(Math.Round(abSpan, 3));
                        }
                    }
                }
                // Example with NumRowsOnPage 8 and 20 rows: pages is 2 and remainder is 4. Rows
                // 0-7 go under RResult, rows 8-15 go under an empty header, and rows 16-19 form a
                // final table with no header. With 8 or fewer rows there is no paging.
                if (protvM.Count > NumRowsOnPage)
                {
                    // Paged output is written inside this branch, so the append block at the end
                    // must not run again.
                    showTableResult = false;
                    var pages = protvM.Count / NumRowsOnPage;
                    var remainder = protvM.Count - pages * NumRowsOnPage;
                    for (var p = 0; p < pages; p++)
                    {
                        var protvM1 = new List<SpectralDataInfo>();
                        for (var i = p * NumRowsOnPage; i < protvM.Count - remainder; i++)
                        {
                            protvM1.Add(protvM[i]);
                            // When i reaches the last index of page p, the page is turned into
                            // grids and the break ends the inner loop; only the first page carries
                            // the RResult header.
                            if (i == (NumRowsOnPage * (p + 1)) - 1)
                            {
                                grids = GenerateDataGrid(protvM1);
                                var header = Strings.RResult;
                                if (p > 0)
                                {
                                    header = string.Empty;
                                }
                                foreach (var grid in grids)
                                {
                                    ReportHelper.AppendTable(ref _report, header, grid);
                                }

                                break;
                            }
                        }
                    }
                    // Leftover rows after the full pages always get an empty header.
                    if (remainder > 0)
                    {
                        var protvM1 = new List<SpectralDataInfo>();
                        for (var i = pages * NumRowsOnPage; i < protvM.Count; i++)
                        {
                            protvM1.Add(protvM[i]);
                        }
                        grids = GenerateDataGrid(protvM1);
                        foreach (var grid in grids)
                        {
                            ReportHelper.AppendTable(ref _report, string.Empty, grid);
                        }
                    }

                }
                else
                {
                    // An unpaged result only builds the grids here; they are appended after this
                    // block with the RResult header.
                    grids = GenerateDataGrid(protvM);
                }
            }
            if (grids.Any() && showTableResult)
            {
                foreach (var grid in grids)
                {
                    ReportHelper.AppendTable(ref _report, Strings.RResult, grid);
                }
            }
        }

        /// <summary>
        /// The quant columns are added only when they are not in Columns yet, so a call after
        /// PrepareData adds no duplicates.
        /// </summary>
        public override void ShowMoreColumns()
        {
            if (!Columns.Any(c => c.Key == "AvgConc"))
            {
                AddQuantResultColumns();
            }
            // Runs on every call, so the three keys are stripped even when the quant columns were
            // already present.
            RemoveUnnecessaryColumns();
        }

        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            // Only keys listed in _proteinQuantResultItemNames are built here, each as a black
            // text column using the item's label and width.
            if (_proteinQuantResultItemNames.Contains(item.Key))
            {
                var dataGridColumn = new DataGridTextColumn
                {
                    Header = item.Label,
                    Foreground = new SolidColorBrush(Colors.Black),
                    Width = item.ColumnWidth
                };
                // Concentration is formatted from the value, the row's ConcUnit and IsSample.
                if (item.Key == "AvgConc")
                {
                    var multiBinding = new MultiBinding { Converter = new ProteinA280ConcentrationConverter() };
                    multiBinding.Bindings.Add(new Binding(item.Key));
                    multiBinding.Bindings.Add(new Binding("ConcUnit"));
                    multiBinding.Bindings.Add(new Binding("IsSample"));
                    dataGridColumn.Binding = multiBinding;
                }
                else if (item.Key == "Contaminants")
                {
                    // Contaminants is bound as is, with no converter.
                    var binding = new Binding(item.Key);
                    dataGridColumn.Binding = binding;
                }
                else if (item.Key == "ExtCoeff1000")
                {
                    // ExtCoeff1000, ExtCoeff and MolWeight share one pattern:
                    // ProteinSettingConverter gets the value and the row's ApplicationSubType, and
                    // the key name is passed as ConverterParameter so that it can tell the three
                    // apart.
                    var mb = new MultiBinding { Converter = new ProteinSettingConverter(), ConverterParameter = item.Key };
                    mb.Bindings.Add(new Binding(item.Key));
                    mb.Bindings.Add(new Binding("ApplicationSubType"));
                    dataGridColumn.Binding = mb;
                }
                else if (item.Key == "ExtCoeff")
                {
                    var mb = new MultiBinding { Converter = new ProteinSettingConverter(), ConverterParameter = item.Key };
                    mb.Bindings.Add(new Binding(item.Key));
                    mb.Bindings.Add(new Binding("ApplicationSubType"));
                    dataGridColumn.Binding = mb;
                }
                else if (item.Key == "MolWeight")
                {
                    var mb = new MultiBinding { Converter = new ProteinSettingConverter(), ConverterParameter = item.Key };
                    mb.Bindings.Add(new Binding(item.Key));
                    mb.Bindings.Add(new Binding("ApplicationSubType"));
                    dataGridColumn.Binding = mb;
                }
                else if (item.Key == "DeconvolutionData.PureAvrConc")
                {
                    // Format sections for positive;negative;zero. A non-zero value shows one
                    // decimal, so 12.34 becomes "12.3", and zero renders blank.
                    var binding = new Binding(item.Key) { StringFormat = "0.0;;#" };
                    dataGridColumn.Binding = binding;
                }
                else if (item.Key == "MonitorWavelength")
                {
                    // The first absorbance, which for samples was read at
                    // AbsorbanceWavelengths[0].
                    var binding = new Binding("Absorbances[0]");
                    dataGridColumn.Binding = binding;
                }
                else
                {
                    // AvgA280 and AvgA260280 reach this branch and are shown through
                    // DecimalPlacesConverter with "F2" and IsSample.
                    var mb = new MultiBinding { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    mb.Bindings.Add(new Binding(item.Key));
                    mb.Bindings.Add(new Binding("IsSample"));
                    dataGridColumn.Binding = mb;
                }
                // The column is added only if the summed widths stay within MaxWidth. For example,
                // with MaxWidth 600, 550 already used and a 75-wide column, the total is 625, so
                // the method returns false and adds nothing.
                if (dataGrid.Columns.Sum(r => r.Width.Value) + dataGridColumn.Width.Value > dataGrid.MaxWidth)
                {
                    return false;
                }
                else
                {
                    dataGrid.Columns.Add(dataGridColumn);
                    return true;
                }
            }
            else
            {
                return base.ProcessSelectedColumn(dataGrid, item);
            }
        }
    }
}
