/*
 * Builds the protein A205 report: the list of selectable columns, the result rows taken from the
 * measurements, and the WPF grid columns those rows bind to. PrepareData reads the columns off the
 * properties of the first measurement converted to A205 data, appends the quantification columns
 * and then drops three keys. ShowMoreColumns repeats those last two steps without adding
 * duplicates. ShowTableData converts every measurement and sets the concentration unit from the
 * measurement settings. It refills sample absorbances at the configured wavelengths and appends
 * the rows to _report in pages of NumRowsOnPage. ProcessSelectedColumn binds each quantification
 * key itself and passes every other key to the base class.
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
    public class ProteinA205ReportViewModel : BaseReportTemplateViewModel
    {
        /// <summary>
        /// Keys that ProcessSelectedColumn binds itself; any key outside this list falls through to
        /// the base implementation. They match the keys created by AddQuantResultColumns.
        /// </summary>
        private List<string> _proteinQuantResultItemNames;
        public ProteinA205ReportViewModel(IEventAggregator eventAggregator,
                                                     IDataEngineClient dataEngineClient,
                                                     ISignatureEngineClient signatureEngineClient)
                               : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            // The report shows spectra and the results table, but no method section.
            HasSpectraDisplay = true;
            HasTableDisplay = true;
            HasMethodDisplay = false;
            _proteinQuantResultItemNames = new List<string> { "AvgConc", "AvgA205", "AvgA280", "ProteinType", "MonitorWavelength" };
        }
        protected override void PrepareData()
        {
            // Reflection over the converted first measurement decides the candidate columns: a
            // property becomes a column only if PropertyLookup has a label for its name, and that
            // label is used for both header and checkbox.
            var props = FirstDatum.ToProteinA205SpectralData().GetType().GetProperties();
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
                    // These two columns get fixed widths; every other reflected column keeps
                    // whatever ColumnWidth a new ReportColumnValue starts with.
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
            // Order matters here: the quant columns are appended after the reflected ones, and the
            // removal pass then strips the listed keys whether reflection added them or not.
            AddQuantResultColumns();
            RemoveUnnecessaryColumns();
        }

        /// <summary>
        /// Appends the quantification columns. The first four are preselected and the monitor
        /// column is not. A second call would add duplicates, which is why ShowMoreColumns checks
        /// for AvgConc first.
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
                Key = "AvgA205",
                Label = Strings.strA205,
                CheckBoxLabel = Strings.strA205,
                ColumnWidth = 50,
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
                Key = "ProteinType",
                Label = Strings.strMethod,
                CheckBoxLabel = Strings.strMethod,
                ColumnWidth = 90,
                Selected = true
            });
            // The monitor column exists only when at least one wavelength is configured, and its
            // header is the first wavelength as text. For example, 230 gives the header "230".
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
        /// Removes the first column found for each of the three keys. A missing key is skipped, and
        /// only one occurrence per key is removed.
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
        /// Without a ProteinUnit setting the unit stays mgml and the concentration header keeps its
        /// plain label.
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
                // The stored text must name a ProteinUnitsEnum member, because Enum.Parse throws
                // on anything else. The header then becomes strConc followed by the unit name in
                // parentheses.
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
                // Every row gets the same unit, so the concentration converter formats all rows
                // alike.
                foreach (var aDatum in Data)
                {
                    var proA205 = aDatum.ToProteinA205SpectralData();

                    proA205.ConcUnit = conUnit;
                    protvM.Add(proA205);
                    // For samples the absorbance list is rebuilt from the spectrum, with one value
                    // per configured wavelength in the same order, rounded to three decimals
                    // (0.12345 becomes 0.123). Index 0 therefore holds the value that the
                    // MonitorWavelength column shows.
                    if (proA205.IsSample)
                    {
                        proA205.ProteinA205Absorbances.Clear();
                        foreach (var abw in AbsorbanceWavelengths)
                        {
                            double abSpan = 0;
                            VectorTools.ExtractElement(proA205.DataVector, abw, ref abSpan);
                            proA205.ProteinA205Absorbances.Add(Math.Round(abSpan, 3));
                        }
                    }
                }
                // Paging example with NumRowsOnPage 10 and 23 rows: pages is 2 and remainder is 3.
                // Rows 0-9 go under the RResult header, rows 10-19 go under an empty header, and
                // rows 20-22 follow as a last table with no header. Exactly 10 rows stay unpaged.
                if (protvM.Count > NumRowsOnPage)
                {
                    // Paged tables are appended inside this branch, so the final append block is
                    // switched off.
                    showTableResult = false;
                    var pages = protvM.Count / NumRowsOnPage;
                    var remainder = protvM.Count - pages * NumRowsOnPage;
                    for (var p = 0; p < pages; p++)
                    {
                        var protvM1 = new List<SpectralDataInfo>();
                        for (var i = p * NumRowsOnPage; i < protvM.Count - remainder; i++)
                        {
                            protvM1.Add(protvM[i]);
                            // At the last index of page p the collected rows become grids, and the
                            // break ends the pass so that the next page starts fresh.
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
                    // A single page only builds its grids here; they are appended once below with
                    // the RResult header.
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
        /// Re-adds the quant columns only when AvgConc is absent, so repeated calls don't duplicate
        /// them. It then always strips the three unwanted keys.
        /// </summary>
        public override void ShowMoreColumns()
        {
            if (!Columns.Any(c => c.Key == "AvgConc"))
            {
                AddQuantResultColumns();
            }
            RemoveUnnecessaryColumns();
        }

        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            // Each quant key becomes a black text column with the item's label and width.
            if (_proteinQuantResultItemNames.Contains(item.Key))
            {
                var dataGridColumn = new DataGridTextColumn
                {
                    Header = item.Label,
                    Foreground = new SolidColorBrush(Colors.Black),
                    Width = item.ColumnWidth
                };
                // Concentration text comes from three inputs: the averaged value, the row's unit
                // and whether the row is a sample.
                if (item.Key == "AvgConc")
                {
                    var multiBinding = new MultiBinding { Converter = new ProteinA280ConcentrationConverter() };
                    multiBinding.Bindings.Add(new Binding(item.Key));
                    multiBinding.Bindings.Add(new Binding("ConcUnit"));
                    multiBinding.Bindings.Add(new Binding("IsSample"));
                    dataGridColumn.Binding = multiBinding;
                }
                else if (item.Key == "ProteinType")
                {
                    var binding = new Binding(item.Key);
                    dataGridColumn.Binding = binding;
                }
                else if (item.Key == "MonitorWavelength")
                {
                    // Shows the first absorbance of the row, which for samples was extracted at
                    // AbsorbanceWavelengths[0].
                    var binding = new Binding("ProteinA205Absorbances[0]");
                    dataGridColumn.Binding = binding;
                }
                else
                {
                    // The other keys in the list, AvgA205 and AvgA280, are formatted by
                    // DecimalPlacesConverter with "F2" and the IsSample flag.
                    var mb = new MultiBinding { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    mb.Bindings.Add(new Binding(item.Key));
                    mb.Bindings.Add(new Binding("IsSample"));
                    dataGridColumn.Binding = mb;
                }
                // A column that would push the summed widths past MaxWidth is not added, and false
                // is returned. For example, with MaxWidth 700 and 640 already used, an 80-wide
                // column gives 720 and is rejected.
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
