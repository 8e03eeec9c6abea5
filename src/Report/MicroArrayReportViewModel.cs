/*
 * Builds the microarray form of a report, showing spectra and a table but no method section.
 * PrepareData derives columns from the first datum's microarray spectral data, adds a fixed set of
 * nucleic acid and dye result columns, and drops keys this report does not show. It also records
 * which keys ProcessSelectedColumn must build itself. ShowTableData relabels the concentration
 * column with the measurement's unit. It then gives every row its deconvolution results, the
 * chosen unit and, for samples, absorbances at the requested wavelengths, and pages the rows into
 * tables. ProcessSelectedColumn picks a binding and converter for each key and refuses a column
 * that would push the grid past its maximum width.
 */
using NanoDropOne.Common.ViewObjects;
using Prism.Events;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Utilities;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Domain;
using Pegasus.Client.Core.Infrastructure.Converters;
using Pegasus.Client.Core.CommonUI.Converters;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Reflection;
using Pegasus.Client.Core.Messaging;
using VectorTools = DataVectorOperations.VectorTools;
using System;
using Pegasus.Client.Core.Messaging.Events;
using System.Windows.Controls.Primitives;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class MicroArrayReportViewModel : BaseReportTemplateViewModel
    {
        #region members
        /// <summary>
        /// Keys of the columns added by AddNucleicAcidQuantResultColumns. It stays null until
        /// PrepareData runs, and ProcessSelectedColumn reads it directly, so PrepareData has to
        /// come first.
        /// </summary>
        private List<string> _nucleicAcidQuantResultItemNames;
        #endregion

        #region Constructor
        public MicroArrayReportViewModel(IEventAggregator eventAggregator,
                                         IDataEngineClient dataEngineClient,
                                         ISignatureEngineClient signatureEngineClient
                               )
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            // The spectra and table sections are shown, and the method section is turned off.
            HasSpectraDisplay = true;
            HasTableDisplay = true;
            HasMethodDisplay = false;
        }
        #endregion

        #region Methods
        protected override void PrepareData()
        {
            var data = FirstDatum.ToMicroArraySpectralData();
            // SubType is taken from the first datum, like the column set below.
            SubType = FirstDatum.AppTypeSearchable;
            foreach (PropertyInfo prop in data.GetType().GetProperties())
            {
                // A property becomes a column only if PropertyLookup labels its name. The label
                // serves as both header and check box text.
                if (PropertyLookup.ContainsKey(prop.Name))
                {
                    ReportColumnValue col = new ReportColumnValue()
                    {
                        Key = prop.Name,
                        Label = PropertyLookup[prop.Name],
                        CheckBoxLabel = PropertyLookup[prop.Name]
                    };

                    if (prop.Name == "MeasurementTime")
                    {
                        col.ColumnWidth = 155;
                    }

                    if (prop.Name == "BaselineCorrectionString")
                    {
                        // RemoveUnnecessaryColumns later in PrepareData removes the
                        // BaselineCorrectionString column again, so this report never shows it.
                        col.ColumnWidth = 150;
                    }

                    Columns.Add(col);
                }
            }

            //Add extra columns specific for NucleicAcidQuantResult
            AddNucleicAcidQuantResultColumns();

            // Drops reflected columns this report does not show, such as QuantResultValues and
            // AutoPathlength. None of the keys added just above are among them.
            RemoveUnnecessaryColumns();

            //Add extra specific micro array data
            GetQuantResultItemNames();
        }

        private void GetQuantResultItemNames()
        {
            // These fourteen keys match the columns AddNucleicAcidQuantResultColumns can add. A
            // key added there but missing here would fall through to the base column handling and
            // lose its custom binding.
            _nucleicAcidQuantResultItemNames = new List<string>();
            _nucleicAcidQuantResultItemNames.Add("AvgConc");
            _nucleicAcidQuantResultItemNames.Add("AvgA260280");
            _nucleicAcidQuantResultItemNames.Add("AvgA260");
            _nucleicAcidQuantResultItemNames.Add("AvgA280");
            _nucleicAcidQuantResultItemNames.Add("Dye1");
            _nucleicAcidQuantResultItemNames.Add("Dye1Concentration");
            _nucleicAcidQuantResultItemNames.Add("Dye1Absorbance");
            _nucleicAcidQuantResultItemNames.Add("Dye2");
            _nucleicAcidQuantResultItemNames.Add("Dye2Concentration");
            _nucleicAcidQuantResultItemNames.Add("Dye2Absorbance");
            _nucleicAcidQuantResultItemNames.Add("NucleicAcidFactor");
            _nucleicAcidQuantResultItemNames.Add("AnalysisCorrectionString");
            _nucleicAcidQuantResultItemNames.Add("OligoSequence");
            _nucleicAcidQuantResultItemNames.Add("MonitorWavelength");
        }

        private void RemoveUnnecessaryColumns()
        {
            // Only the first column with each key is removed, and an absent key is skipped.
            List<string> unnecessaryColumns = new List<string>()
            {
                "BaselineCorrectionString", "QuantResultValues", "PedestalPathLengthString", "AutoPathlength"
            };

            foreach (string columnName in unnecessaryColumns)
            {
                var resultColumn = Columns.FirstOrDefault(c => c.Key == columnName);
                if (resultColumn != default(ReportColumnValue))
                {
                    Columns.Remove(resultColumn);
                }
            }
        }

        /// <summary>
        /// Appends the columns in a fixed order, so calling it twice adds duplicates, which
        /// ShowMoreColumns guards against. The first ten columns start selected. NucleicAcidFactor,
        /// AnalysisCorrectionString, OligoSequence and MonitorWavelength set no Selected value.
        /// </summary>
        private void AddNucleicAcidQuantResultColumns()
        {
            // "AvgConc"
            Columns.Add(new ReportColumnValue()
            {
                Key = "AvgConc",
                Label = Strings.strConcentration,
                CheckBoxLabel = Strings.NucleicAcidConcentration,
                ColumnWidth = 80,
                Selected = true
            }) ;

            // "AvgA260280"
            Columns.Add(new ReportColumnValue()
            {
                Key = "AvgA260280",
                Label = Strings.A260A280,
                CheckBoxLabel = Strings.A260A280,
                ColumnWidth = 65,
                Selected = true
            });

            // "AvgA260"
            Columns.Add(new ReportColumnValue()
            {
                Key = "AvgA260",
                Label = Strings.A260,
                CheckBoxLabel = Strings.A260,
                ColumnWidth = 50,
                Selected = true
            });

            // "AvgA280"
            Columns.Add(new ReportColumnValue()
            {
                Key = "AvgA280",
                Label = Strings.A280,
                CheckBoxLabel = Strings.A280,
                ColumnWidth = 50,
                Selected = true
            });

            // "Dye1"
            Columns.Add(new ReportColumnValue()
            {
                Key = "Dye1",
                Label = Strings.strMicroDye1,
                CheckBoxLabel = Strings.strMicroDye1,
                ColumnWidth = 120,
                Selected = true
            });

            // "Dye1Concentration"
            Columns.Add(new ReportColumnValue()
            {
                Key = "Dye1Concentration",
                Label = Strings.strDye1Conc,
                CheckBoxLabel = Strings.strDye1Conc,
                ColumnWidth = 90,
                Selected = true
            });

            // "Dye1Absorbance"
            Columns.Add(new ReportColumnValue()
            {
                Key = "Dye1Absorbance",
                Label = Strings.strDye1Abs,
                CheckBoxLabel = Strings.strDye1Abs,
                ColumnWidth = 90,
                Selected = true
            });

            // "Dye2"
            Columns.Add(new ReportColumnValue()
            {
                Key = "Dye2",
                Label = Strings.strMicroDye2,
                CheckBoxLabel = Strings.strMicroDye2,
                ColumnWidth = 120,
                Selected = true
            });

            // "Dye2Concentration"
            Columns.Add(new ReportColumnValue()
            {
                Key = "Dye2Concentration",
                Label = Strings.strDye2Conc,
                CheckBoxLabel = Strings.strDye2Conc,
                ColumnWidth = 90,
                Selected = true
            });

            // "Dye2Absorbance"
            Columns.Add(new ReportColumnValue()
            {
                Key = "Dye2Absorbance",
                Label = Strings.strDye2Abs,
                CheckBoxLabel = Strings.strDye2Abs,
                ColumnWidth = 90,
                Selected = true
            });

            // "NucleicAcidFactor"
            Columns.Add(new ReportColumnValue()
            {
                Key = "NucleicAcidFactor",
                Label = Strings.NucleicAcidFactor,
                CheckBoxLabel = Strings.NucleicAcidFactor,
                ColumnWidth = 50
            });

            // "AnalysisCorrectionString"
            Columns.Add(new ReportColumnValue()
            {
                Key = "AnalysisCorrectionString",
                Label = Strings.strAnalysisCorrection,
                CheckBoxLabel = Strings.strAnalysisCorrection,
                ColumnWidth = 150
            });

            // "OligoSequence"
            Columns.Add(new ReportColumnValue()
            {
                Key = "OligoSequence",
                Label = Strings.OligoSequence,
                CheckBoxLabel = Strings.OligoSequence,
                ColumnWidth = 150
            });

            // "MonitorWavelength"
            if (AbsorbanceWavelengths?.Count > 0)
            {
                // Added only when at least one absorbance wavelength is requested. The header is
                // the first wavelength as text, matching the NucleicAcidAbsorbances[0] binding in
                // ProcessSelectedColumn.
                Columns.Add(new ReportColumnValue()
                {
                    Key = "MonitorWavelength",
                    Label = AbsorbanceWavelengths[0].ToString(),
                    CheckBoxLabel = Strings.MonitorWavelength,
                    ColumnWidth = 75
                });
            }

        }

        protected override void ShowTableData()
        {
            // Stays NoUnit when the measurement settings have no NucleicAcidUnit entry, and every
            // row then gets that unit.
            NucleicAcidUnitsEnum selectedUnit = NucleicAcidUnitsEnum.NoUnit;
            Dictionary<string, string> measurementSetting = GetMeasurementSetting();
            List<DataGrid> grids;
            bool isLastPage;
            string settingValue;

            if (measurementSetting != null && measurementSetting.ContainsKey("NucleicAcidUnit"))
            {
                settingValue = measurementSetting["NucleicAcidUnit"].ToString();
                
                ReportColumnValue column = Columns.ToList().Find(x => x.Key == "AvgConc");
                // Enum.Parse accepts an enum member name or its number and throws on anything
                // else. The AvgConc header then shows the unit name in parentheses.
                selectedUnit = (NucleicAcidUnitsEnum)Enum.Parse(typeof(NucleicAcidUnitsEnum), settingValue);
                column.Label = $"{Strings.strConc}({DomainHelper.GetNucleicAcidUnitById(selectedUnit).UnitName})";

            }
            var first = Data.First();
            grids = new List<DataGrid>();
            isLastPage = true;
            if (first != null)
            {
                List<SpectralDataInfo> spectraList = new List<SpectralDataInfo>();
                foreach (var d in Data)
                {
                    var data = d.ToMicroArraySpectralData();
                    // Each row gets deconvolution results and the shared unit before display. The
                    // AvgConc binding reads ConcUnit through its converter.
                    data.ExtractNucleicAcidWibDeconvolution();
                    data.ConcUnit = selectedUnit;
                    spectraList.Add(data);

                    // Only sample rows get absorbances. Their list is cleared first so it holds
                    // exactly one value per requested wavelength, in request order.
                    if (data.IsSample == true)
                    {
                        //Need to determine the absorbance at those requested wavelength
                        data.NucleicAcidAbsorbances.Clear();

                        foreach (int wavelength in AbsorbanceWavelengths)
                        {
                            double dataValue = 0;
                            // Reads the vector element at that wavelength and rounds it to three
                            // decimals. The value stays 0 if the extraction leaves it unchanged.
                            VectorTools.ExtractElement(data.DataVector, wavelength, ref dataValue);
                            data.NucleicAcidAbsorbances.Add(Math.Round(dataValue,3));
                        }
                    }
                }

                // Paging example with NumRowsOnPage = 8 and 16 rows. Then iteration = 2 and left =
                // 0, so rows 0–7 go out under RResult and rows 8–15 untitled, with no leftover
                // table. The final block is skipped because isLastPage is false. With 8 rows or
                // fewer, this branch is not taken and the final block appends the grids with the
                // RResult title.
                if (spectraList.Count > NumRowsOnPage)
                {
                    isLastPage = false;
                    int iteration = spectraList.Count / NumRowsOnPage;
                    int left = spectraList.Count - iteration * NumRowsOnPage;
                    for (int j = 0; j < iteration; j++)
                    {
                        List<SpectralDataInfo> clusterOfData = new List<SpectralDataInfo>();
                        // The bound excludes leftover rows. The break stops once the cluster holds
                        // exactly NumRowsOnPage rows.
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
            // Runs only on the single-page path. The paged path has already appended every table
            // above.
            if (grids.Any() & isLastPage)
            {
                foreach (var grid in grids)
                {
                    ReportHelper.AppendTable(ref _report, Strings.RResult, grid);
                }
            }
        }

        /// <summary>
        /// Without the removal step, re-adding the quant columns would also bring back the unwanted
        /// keys. The quant columns are added only when they are not in Columns yet.
        /// </summary>
        public override void ShowMoreColumns()
        {
            // AvgConc marks the whole set, because all those columns are added in one call and
            // RemoveUnnecessaryColumns never removes AvgConc.
            if (!Columns.Any(c => c.Key == "AvgConc"))
            {
                AddNucleicAcidQuantResultColumns();
            }
            RemoveUnnecessaryColumns();
        }

        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            // Keys from the list get a column built here, and every other key goes to the base
            // handling.
            if (_nucleicAcidQuantResultItemNames.Contains(item.Key))
            {
                // Header, black text and width all come from the report column. The width also
                // feeds the MaxWidth check below.
                DataGridTextColumn textColumn = new DataGridTextColumn()
                {
                    Header = item.Label,
                    Foreground = new SolidColorBrush(Colors.Black),
                    Width = item.ColumnWidth
                };
                if (item.Key == "AvgConc")
                {
                    // The converter formats the concentration from the value, the row's ConcUnit
                    // and IsSample.
                    MultiBinding convBinding = new MultiBinding() { Converter = new NucleicAcidConcentrationConverter() };
                    convBinding.Bindings.Add(new Binding(item.Key));
                    convBinding.Bindings.Add(new Binding("ConcUnit"));
                    convBinding.Bindings.Add(new Binding("IsSample"));
                    textColumn.Binding = convBinding;
                }
                else if (item.Key == "OligoSequence")
                {
                    Binding b1 = new Binding(item.Key);
                    textColumn.Binding = b1;
                    textColumn.ElementStyle = new Style(typeof(TextBlock));
                    // Long sequences are cut with an ellipsis instead of widening the column.
                    textColumn.ElementStyle.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
                }
                else if (item.Key == "MonitorWavelength")
                {
                    // Shows the absorbance at the first requested wavelength, the one named in
                    // this column's header.
                    Binding b1 = new Binding("NucleicAcidAbsorbances[0]");
                    textColumn.Binding = b1;
                }
                else if (item.Key == "Dye1")
                {
                    // The dye columns show the dye's Name rather than the dye object.
                    Binding b1 = new Binding("Dye1.Name");
                    textColumn.Binding = b1;
                }
                else if (item.Key == "Dye2")
                {
                    Binding b1 = new Binding("Dye2.Name");
                    textColumn.Binding = b1;
                }
                else if (item.Key.Contains("Concentration"))
                {
                    // Reached for Dye1Concentration and Dye2Concentration. The first four
                    // characters pick the dye, so the unit binds to Dye1.Unit or Dye2.Unit.
                    // AvgConc is handled earlier and never reaches this branch.
                    MultiBinding concBinding = new MultiBinding() { Converter = new DyeConcentrationConverter() };
                    concBinding.Bindings.Add(new Binding(item.Key));
                    concBinding.Bindings.Add(new Binding(item.Key.Substring(0, 4) + ".Unit"));
                    concBinding.Bindings.Add(new Binding("IsSample"));
                    textColumn.Binding = concBinding;
                }
                else
                {
                    // Every other listed key, including AnalysisCorrectionString and the
                    // absorbance keys, goes through this converter with format F2 and the row's
                    // IsSample.
                    MultiBinding roundingBinding = new MultiBinding() { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    roundingBinding.Bindings.Add(new Binding(item.Key));
                    roundingBinding.Bindings.Add(new Binding("IsSample"));
                    textColumn.Binding = roundingBinding;
                }

                // Checked after the binding is built. Existing widths of 560 plus this column's 90
                // against a MaxWidth of 600 gives 650, so false is returned and the column is left
                // out.
                if (dataGrid.Columns.Sum(r => r.Width.Value) + textColumn.Width.Value > dataGrid.MaxWidth)
                {
                    return false;
                }

                dataGrid.Columns.Add(textColumn);
                return true;
            }

            return base.ProcessSelectedColumn(dataGrid, item);
        }

        
        #endregion
    }
}
