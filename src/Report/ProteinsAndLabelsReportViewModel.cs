/*
 * Builds the columns and printed tables of a proteins-and-labels report on top of the base report
 * template. PrepareData turns the first datum's public properties that have a PropertyLookup label
 * into columns, appends a fixed set of quant-result columns and then drops four keys.
 * ShowTableData converts every datum, fills sample absorbances at the report wavelengths, splits
 * the rows into pages of NumRowsOnPage and appends each page's grids to the report.
 * ProcessSelectedColumn builds the grid column and binding for each quant key and hands every
 * other key to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Pegasus.Client.Core.CommonUI.Converters;
using Pegasus.Client.Core.Domain;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Constants;
using DataVectorOperations;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Events;
using Pegasus.Client.Core.Infrastructure.Converters;
using Pegasus.Common.Utilities;
using System.Windows.Data;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class ProteinsAndLabelsReportViewModel : BaseReportTemplateViewModel
    {
        /// <summary>
        /// Every key that AddQuantResultColumns adds is in this list, so those columns are always
        /// built by this class rather than the base.
        /// </summary>
        private readonly List<string> _proteinsLabelsQuantResultItemNames;
        public ProteinsAndLabelsReportViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient, ISignatureEngineClient signatureEngineClient) :
            base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            // The report shows the spectra and table sections and hides the method section.
            HasSpectraDisplay = true;
            HasTableDisplay = true;
            HasMethodDisplay = false;

            _proteinsLabelsQuantResultItemNames = new List<string>()
            {
                "AvgConc",
                "AvgA280",
                "AvgA260280",
                "ProteinSubType",
                "ExtCoeff",
                "ExtCoeff1000",
                "MolWeight",
                "AnalysisCorrectionString",
                "MonitorWavelength",
                "Dye1.Name",
                "Dye1Concentration",
                "Dye1Absorbance",
                "Dye2.Name",
                "Dye2Concentration",
                "Dye2Absorbance",
                "IsSlopingDyeCorrection"
            };

        }

        protected override void PrepareData()
        {
            // Columns come from the properties of the first datum's converted type only, so the
            // set is the same whatever the other rows hold.
            var pl = FirstDatum.ToProteinsLabelsSpectralData();
            var props = pl.GetType().GetProperties();
            foreach (var p in props)
            {
                var name = p.Name;

                // Only properties with a label in PropertyLookup become columns; every other
                // property is skipped.
                if (PropertyLookup.ContainsKey(name))
                {
                    var column = new ReportColumnValue
                    {
                        Key = name,
                        Label = PropertyLookup[name],
                        CheckBoxLabel = PropertyLookup[name]
                    };

                    // MeasurementTime gets 155 instead of the default width of 100 set in
                    // ReportColumnValue.
                    if (name == nameof(pl.MeasurementTime))
                    {
                        column.ColumnWidth = 155;
                    }

                    Columns.Add(column);
                }
            }

            // Removal runs after both kinds of columns exist, so it strips those keys whichever
            // step added them.
            AddQuantResultColumns();
            RemoveUnnecessaryColumns();
        }

        /// <summary>
        /// Removes at most the first column with each of the four keys; a key that is absent is a
        /// no-op.
        /// </summary>
        private void RemoveUnnecessaryColumns()
        {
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

            column = Columns.FirstOrDefault(c => c.Key == "BaselineCorrectionString");
            if (column != null)
            {
                Columns.Remove(column);
            }
        }

        /// <summary>
        /// Appends the quant columns in a fixed order. Those with Selected = true (concentration,
        /// A280, A260/A280, both dye names, both dye concentrations, protein type) start ticked,
        /// and the rest start unticked. Nothing here checks for existing keys, which is why
        /// ShowMoreColumns tests first.
        /// </summary>
        private void AddQuantResultColumns()
        {
            // Concentration
            Columns.Add(new ReportColumnValue
            {
                Key = "AvgConc",
                Label = Strings.strConcentration,
                CheckBoxLabel = Strings.strConcentration,
                ColumnWidth = 80,
                Selected = true
            });

            // A280
            Columns.Add(new ReportColumnValue
            {
                Key = "AvgA280",
                Label = Strings.A280,
                CheckBoxLabel = Strings.A280,
                ColumnWidth = 50,
                Selected = true
            });

            // A260/A280
            Columns.Add(new ReportColumnValue
            {
                Key = "AvgA260280",
                Label = Strings.A260A280,
                CheckBoxLabel = Strings.A260A280,
                ColumnWidth = 65,
                Selected = true
            });

            // Dye 1
            Columns.Add(new ReportColumnValue
            {
                Key = "Dye1.Name",
                Label = Strings.strMicroDye1,
                CheckBoxLabel = Strings.strMicroDye1,
                ColumnWidth = 120,
                Selected = true
            });

            // Dye 1 Concentration
            Columns.Add(new ReportColumnValue
            {
                Key = "Dye1Concentration",
                Label = Strings.strDye1Conc,
                CheckBoxLabel = Strings.strDye1Conc,
                ColumnWidth = 120,
                Selected = true
            });

            // Dye 1 Absorbance
            Columns.Add(new ReportColumnValue
            {
                Key = "Dye1Absorbance",
                Label = Strings.strDye1Abs,
                CheckBoxLabel = Strings.strDye1Abs,
                ColumnWidth = 120
            });

            // Dye 2
            Columns.Add(new ReportColumnValue
            {
                Key = "Dye2.Name",
                Label = Strings.strMicroDye2,
                CheckBoxLabel = Strings.strMicroDye2,
                ColumnWidth = 120,
                Selected = true
            });

            // Dye 2 Concentration
            Columns.Add(new ReportColumnValue
            {
                Key = "Dye2Concentration",
                Label = Strings.strDye2Conc,
                CheckBoxLabel = Strings.strDye2Conc,
                ColumnWidth = 120,
                Selected = true
            });

            // Dye 2 Absorbance
            Columns.Add(new ReportColumnValue
            {
                Key = "Dye2Absorbance",
                Label = Strings.strDye2Abs,
                CheckBoxLabel = Strings.strDye2Abs,
                ColumnWidth = 120
            });

            // Protein Type
            Columns.Add(new ReportColumnValue
            {
                Key = "ProteinSubType",
                Label = Strings.ProteinType,
                CheckBoxLabel = Strings.ProteinType,
                ColumnWidth = 120,
                Selected = true
            });

            // Sloping Dye Correction
            Columns.Add(new ReportColumnValue
            {
                Key = "IsSlopingDyeCorrection",
                Label = Strings.strSlopingDyeCorrection,
                CheckBoxLabel = Strings.strSlopingDyeCorrection,
                ColumnWidth = 180
            });

            // Analysis Correction
            Columns.Add(new ReportColumnValue
            {
                Key = "AnalysisCorrectionString",
                Label = Strings.strAnalysisCorrection,
                CheckBoxLabel = Strings.strAnalysisCorrection,
                ColumnWidth = 150
            });

            // Extinction Coefficient
            Columns.Add(new ReportColumnValue
            {
                Key = "ExtCoeff",
                Label = Strings.ExtCoeff,
                CheckBoxLabel = Strings.ExtCoeff,
                ColumnWidth = 150
            });

            // Extinction Coefficient (e 1%)
            Columns.Add(new ReportColumnValue
            {
                Key = "ExtCoeff1000",
                Label = Strings.strE1000,
                CheckBoxLabel = Strings.strE1000,
                ColumnWidth = 50
            });

            // Molecular Weight
            Columns.Add(new ReportColumnValue
            {
                Key = "MolWeight",
                Label = Strings.MWkda,
                CheckBoxLabel = Strings.MWkda,
                ColumnWidth = 60
            });

            // Monitor wavelength
            if (AbsorbanceWavelengths?.Count > 0)
            {
                // Added only when at least one wavelength exists. The header shows the first
                // wavelength's number, while the checkbox keeps the generic label. Its binding
                // reads Absorbances[0], which ShowTableData fills in AbsorbanceWavelengths order.
                Columns.Add(new ReportColumnValue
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
            // With no ProteinUnit setting, every row carries the enum's default unit.
            ProteinUnitsEnum unit = default(ProteinUnitsEnum);
            var settings = GetMeasurementSetting();
            if (settings != null)
            {
                if (settings.ContainsKey("ProteinUnit"))
                {
                    // Enum.Parse throws if the stored string is not a ProteinUnitsEnum name. The
                    // code also expects an AvgConc column to be present when it sets the label.
                    var unitString = settings["ProteinUnit"].ToString();
                    var column = Columns.ToList().Find(x => x.Key == "AvgConc");
                    unit = (ProteinUnitsEnum)Enum.Parse(typeof(ProteinUnitsEnum), unitString);
                    // The header becomes strConc followed by the unit's name in parentheses.
                    column.Label = $"{Strings.strConc}({DomainHelper.GetProteinUnitById(unit).UnitName})";
                }
            }



            // First throws when Data is empty, so the null check below only guards a null first
            // element.
            var item = Data.First();
            List<DataGrid> dataGrids = new List<DataGrid>();
            // Stays true only on the single-page path; the paged path appends its own tables and
            // clears it so the final block does not append them again.
            bool needGenerateLast = true;
            if (item != null)
            {
                var samples = new List<SpectralDataInfo>();
                foreach (var datum in Data)
                {
                    var d = datum.ToProteinsLabelsSpectralData();
                    // Each row carries the unit so the AvgConc converter can format it.
                    d.ConcUnit = unit;
                    samples.Add(d);

                    // Only samples get their absorbance list rebuilt; other rows keep whatever
                    // list they came with.
                    if (d.IsSample)
                    {
                        // Fill in the absorbances
                        d.Absorbances.Clear();
                        foreach (int wavelength in AbsorbanceWavelengths)
                        {
                            double absorbance = 0.0;
                            // Reads the vector value at this wavelength and rounds it to three
                            // decimals, e.g. 0.12345 becomes 0.123.
                            VectorTools.ExtractElement(d.DataVector, wavelength, ref absorbance);
                            d.Absorbances.Add(Math.Round(absorbance, 3));
                        }
                    }
                }

                // A count equal to NumRowsOnPage still takes the single-grid path. For example,
                // with 20 rows a page and 45 samples, num is 2 and left is 5. That gives pages of
                // rows 0–19 and 20–39, then a remainder page of rows 40–44.
                if (samples.Count > NumRowsOnPage)
                {
                    needGenerateLast = false;
                    // There are multiple data grids to generate
                    int num = samples.Count / NumRowsOnPage;
                    int left = samples.Count - num * NumRowsOnPage;

                    // One print page per data grid
                    for (int j = 0; j < num; j++)
                    {
                        List<SpectralDataInfo> displayData = new List<SpectralDataInfo>();
                        // The upper bound leaves out the remainder rows, and the break below ends
                        // the loop at the page's last row. Each pass therefore collects exactly
                        // NumRowsOnPage rows starting at j * NumRowsOnPage.
                        for (int k = j * NumRowsOnPage; k < samples.Count - left; k++)
                        {
                            displayData.Add(samples[k]);

                            // Create a new print page when the quantity of records reaches the number of data row can be displayed on one page
                            if (k == NumRowsOnPage * (j + 1) - 1)
                            {
                                // GenerateDataGrid returns a list, and every grid in it is
                                // appended under the same title.
                                dataGrids = GenerateDataGrid(displayData);

                                string title = Strings.RResult;
                                // Only the first page carries the result title; later pages get an
                                // empty one.
                                if (j > 0)
                                {
                                    // only one title needed.
                                    title = string.Empty;
                                }
                                foreach (DataGrid g in dataGrids)
                                {
                                    ReportHelper.AppendTable(ref _report, title, g);
                                }
                                // The page is complete, so the scan stops rather than running on
                                // to the remainder bound.
                                break;
                            }
                        }
                    }

                    // Create a new print page if there are remaining data rows
                    if (left > 0)
                    {
                        List<SpectralDataInfo> remainingData = new List<SpectralDataInfo>();
                        // Collects the rows past the last full page, e.g. rows 40–44 in the
                        // 45-sample case.
                        for (int i = num * NumRowsOnPage; i < samples.Count; i++)
                        {
                            remainingData.Add(samples[i]);
                        }

                        dataGrids = GenerateDataGrid(remainingData);

                        foreach (DataGrid g in dataGrids)
                        {
                            // The remainder page continues the table, so it has no title.
                            ReportHelper.AppendTable(ref _report, string.Empty, g);
                        }

                    }
                }
                else
                {
                    // The grids are appended by the block after this branch, with the result
                    // title.
                    dataGrids = GenerateDataGrid(samples);
                }
            }

            // Both operands are always evaluated, and the tables are appended only on the
            // single-page path.
            if (dataGrids.Any() & needGenerateLast)
            {
                foreach (DataGrid g in dataGrids)
                {
                    ReportHelper.AppendTable(ref _report, Strings.RResult, g);
                }
            }

        }

        /// <summary>
        /// Re-runs the quant column setup. The removals are safe to repeat; the quant columns are
        /// added only when they are not in Columns yet.
        /// </summary>
        public override void ShowMoreColumns()
        {
            // AvgConc stands as the marker for the whole quant set.
            if (!Columns.Any(c => c.Key == "AvgConc"))
            {
                AddQuantResultColumns();
            }
            RemoveUnnecessaryColumns();
        }

        /// <summary>
        /// Returns true after adding the column and false when it would not fit. Keys outside the
        /// quant list get whatever the base class returns.
        /// </summary>
        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            if (_proteinsLabelsQuantResultItemNames.Contains(item.Key))
            {
                // Create a DataGrid column
                DataGridTextColumn column = new DataGridTextColumn
                {
                    Header = item.Label,
                    Foreground = new SolidColorBrush(Colors.Black),
                    Width = item.ColumnWidth
                };

                if (item.Key == "AvgConc")
                {
                    // The converter gets the concentration, the row's unit and the sample flag, in
                    // that order.
                    MultiBinding binding = new MultiBinding
                    {
                        Converter = new ProteinA280ConcentrationConverter()
                    };
                    binding.Bindings.Add(new Binding(item.Key));
                    binding.Bindings.Add(new Binding("ConcUnit"));
                    binding.Bindings.Add(new Binding("IsSample"));
                    column.Binding = binding;
                }
                else if (item.Key == "ExtCoeff1000" || item.Key == "ExtCoeff" || item.Key == "MolWeight")
                {
                    // One converter serves all three settings: the key is passed as the parameter,
                    // and the value is paired with ApplicationSubType.
                    MultiBinding binding = new MultiBinding
                    {
                        Converter = new ProteinSettingConverter(),
                        ConverterParameter = item.Key
                    };
                    binding.Bindings.Add(new Binding(item.Key));
                    binding.Bindings.Add(new Binding("ApplicationSubType"));
                    column.Binding = binding;
                }
                else if (item.Key == "AnalysisCorrectionString" || item.Key == "Dye1.Name" || item.Key == "Dye2.Name")
                {
                    // These bind straight to the value; the dotted dye keys read a nested Name
                    // property.
                    column.Binding = new Binding(item.Key);
                }
                else if (item.Key == "Dye1Concentration")
                {
                    // The converter gets the dye concentration, that dye's unit and the sample
                    // flag.
                    MultiBinding binding = new MultiBinding
                    {
                        Converter = new DyeConcentrationConverter()
                    };
                    binding.Bindings.Add(new Binding(item.Key));
                    binding.Bindings.Add(new Binding("Dye1.Unit"));
                    binding.Bindings.Add(new Binding("IsSample"));
                    column.Binding = binding;
                }
                else if (item.Key == "Dye2Concentration")
                {
                    MultiBinding binding = new MultiBinding
                    {
                        Converter = new DyeConcentrationConverter()
                    };
                    binding.Bindings.Add(new Binding(item.Key));
                    binding.Bindings.Add(new Binding("Dye2.Unit"));
                    binding.Bindings.Add(new Binding("IsSample"));
                    column.Binding = binding;
                }
                else if (item.Key == "IsSlopingDyeCorrection")
                {
                    // The converter gets the flag value and the sample flag, with the key as
                    // parameter.
                    MultiBinding binding = new MultiBinding
                    {
                        Converter = new SlopingDyeCorrectionConverter(),
                        ConverterParameter = item.Key
                    };
                    binding.Bindings.Add(new Binding(item.Key));
                    binding.Bindings.Add(new Binding("IsSample"));
                    column.Binding = binding;
                }
                else if (item.Key == "MonitorWavelength")
                {
                    // The first absorbance matches the first wavelength, whose number is this
                    // column's header.
                    var binding = new Binding("Absorbances[0]");
                    column.Binding = binding;
                }
                else
                {
                    // Reached by AvgA280, AvgA260280, ProteinSubType and both dye absorbances.
                    // Each is formatted to two decimals with the sample flag passed along.
                    MultiBinding binding = new MultiBinding
                    {
                        Converter = new DecimalPlacesConverter(),
                        ConverterParameter = "F2"
                    };
                    binding.Bindings.Add(new Binding(item.Key));
                    binding.Bindings.Add(new Binding("IsSample"));
                    column.Binding = binding;
                }

                // For example, existing widths of 80 + 50 + 65 = 195 plus a new 120 make 315. With
                // a MaxWidth of 300 that exceeds the limit, so the column is not added and false
                // is returned.
                if (dataGrid.Columns.Sum(r => r.Width.Value) + column.Width.Value > dataGrid.MaxWidth)
                {
                    return false;
                }

                dataGrid.Columns.Add(column);

                return true;
            }
            else
            {
                return base.ProcessSelectedColumn(dataGrid, item);
            }
        }


    }
}
