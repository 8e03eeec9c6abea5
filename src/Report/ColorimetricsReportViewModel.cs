/*
 * Builds a colorimetric quantitation report. PrepareData turns the base class's Data into
 * colorimetric rows, sets up the column list and rebuilds each standard's replicate absorbances
 * from the last standard's stored quantitation result. ShowTableData then draws the standard curve
 * with sample points and appends the result tables page by page, and ShowMethodData appends a
 * standards grid. _colorimetricsSpetralDatas and _standardDataInfos are filled in PrepareData and
 * read by the later methods, so PrepareData has to run first. ProcessSelectedColumn builds the
 * grid bindings for the quantitation keys and passes every other key to the base class.
 */
using DataStorage.SharedObjects;
using DataVectorOperations;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;
using Pegasus.Client.Core.CommonUI.Converters;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Domain;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Infrastructure.Converters;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Messaging.Events;
using Pegasus.Client.Core.Resources;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using CurveHelper = Pegasus.Client.Core.CommonUI.PlotHelper.EquationHelper;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class ColorimetricsReportViewModel : BaseReportTemplateViewModel
    {
        /// <summary>
        /// Column keys that ProcessSelectedColumn binds itself; any key not in this list goes to
        /// the base implementation.
        /// </summary>
        private List<string> _colorimetricsQuantResultItems;
        /// <summary>
        /// Standard info of the standard rows left after PrepareData prunes replicates;
        /// ShowTableData reads element 0 for the curve type and replicate count, and the standards
        /// grid binds to the whole list.
        /// </summary>
        public List<StandardDataInfo> _standardDataInfos;
        /// <summary>
        /// Rows shown in the table and plotted on the curve; PrepareData removes the standard rows
        /// that are not the final replicate.
        /// </summary>
        private List<SpectralDataInfo> _colorimetricsSpetralDatas;
        /// <summary>
        /// Text used in the labels of the absorbance columns added by AddQuantResultColumns.
        /// </summary>
        private string ProteinWavelengthString;
        public ColorimetricsReportViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient, ISignatureEngineClient signatureEngineClient):
            base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
            _standardDataInfos = new List<StandardDataInfo>();
            _colorimetricsSpetralDatas = new List<SpectralDataInfo>();
            _colorimetricsQuantResultItems = new List<string>()
            {
                "AvgConc",
                "StandardDataInfo.ReplicateNumber",
                "ProteinWavelengthAbsorbance",
                "StandardDataInfo.AverageAbsorbance",
                "StandardDataInfo.ReplicateAbsorbances[0]",
                "StandardDataInfo.ReplicateAbsorbances[1]",
                "StandardDataInfo.ReplicateAbsorbances[2]",
                "MonitorWavelength"
            };
            ProteinWavelengthString = Strings.strA562;
        }


        /// <summary>
        /// Builds the columns, converts Data to colorimetric rows, keeps one row per finished
        /// standard with rebuilt replicate absorbances, and fills sample absorbances at the chosen
        /// wavelengths.
        /// </summary>
        protected override void PrepareData()
        {
            // Only properties of the converted first datum that PropertyLookup knows become
            // columns, labelled with the lookup text, so the column set follows that one row's
            // runtime type.
            foreach (var propInfo in FirstDatum.ToColorimetricsSpetralData().GetType().GetProperties())
            {
                if (PropertyLookup.ContainsKey(propInfo.Name))
                {
                    ReportColumnValue columnValue = new ReportColumnValue() { Key = propInfo.Name, Label = PropertyLookup[propInfo.Name], CheckBoxLabel =  PropertyLookup[propInfo.Name] };
                    // These two columns get a wider 155 width; every other property column keeps
                    // the default ReportColumnValue width.
                    if (propInfo.Name == "MeasurementTime")
                        columnValue.ColumnWidth = 155;
                    if (propInfo.Name == "BaselineCorrectionString")
                        columnValue.ColumnWidth = 155;
                    Columns.Add(columnValue);
                }
            }

            // Removal runs before the quantitation columns are appended, so those columns always
            // come after the property columns.
            RemoveUnnecessaryColumns();
            AddQuantResultColumns();

            _colorimetricsSpetralDatas.AddRange(Data.Select(x => x.ToColorimetricsSpetralData()));

            // The last standard row carries the quantitation result used to fill every standard's
            // absorbances; with no standard row, the replicate rebuild is skipped and only the
            // sample and standard-info steps below run.
            ColorimetricsSpectralData lastStandardData = _colorimetricsSpetralDatas.Select(x => (ColorimetricsSpectralData)x).Where(x => x.IsStandard).LastOrDefault();

            if (lastStandardData != null)
            {
                List<double> curvePoints = new List<double>();
                List<double> absorbances = new List<double>();
                // A replicate count of 1 is passed here, so the absorbance list is read with that
                // count for both curve types below.
                lastStandardData.QuantResultList.GetColorimetricsAnalysisResult(1, curvePoints, absorbances);
                int standardIndex = 0;
                // Standard rows are grouped by StandardIndex. GroupBy reads the whole source on
                // the first iteration, so removing rows from _colorimetricsSpetralDatas inside the
                // loops does not disturb the groups.
                var datas = _colorimetricsSpetralDatas.Select(x => (ColorimetricsSpectralData)x).Where(x => x.IsStandard).GroupBy(y => y.StandardIndex);
                    // The curve type is taken from the last standard and applied to every group.
                    if (lastStandardData.StandardDataInfo.CurveType == "Interpolation")
                    {

                        foreach (var data in datas)
                        {
                            try
                            {
                                standardIndex = data.Key;
                                var dataList = data.ToList();
                                foreach (var dp in dataList)
                                {
                                    // Only a row whose ReplicateIndex has reached the replicate
                                    // number keeps its place and gets absorbances; earlier
                                    // replicate rows of the same standard are removed, so each
                                    // standard ends up with at most one row.
                                    if (dp.ReplicateIndex >= dp.StandardDataInfo.ReplicateNumber)
                                    {
                                        // For interpolation there is one absorbance per standard
                                        // at position StandardIndex; it is appended
                                        // ReplicateNumber times, so with 3 replicates and standard
                                        // 2 the value at index 2 is added three times.
                                        List<double> temp = absorbances.GetRange(standardIndex, 1);
                                        for (int i = 0; i < dp.StandardDataInfo.ReplicateNumber; i++)
                                        {
                                            dp.StandardDataInfo.ReplicateAbsorbances.Add(temp[0]);
                                        }
                                        dp.StandardDataInfo.CalculateAverageAbsorbance();
                                    }
                                    else
                                    {
                                        // Removing from the list while iterating is possible
                                        // because dataList is a copy of the group.
                                        _colorimetricsSpetralDatas.Remove(dp);
                                    }
                                }
                            }
                            catch (Exception ex)
                            { Console.WriteLine(ex.ToString()); }
                        }
                    }
                    else
                    {
                        foreach (var data in datas)
                        {
                            // An out-of-range GetRange or any other failure ends only the current
                            // standard group; the error is written to the console and the next
                            // group is processed.
                            try
                            {
                                standardIndex = data.Key;
                                var dataList = data.ToList();
                                foreach (var dp in dataList)
                                {
                                    if (dp.ReplicateIndex >= dp.StandardDataInfo.ReplicateNumber)
                                    {

                                        // Each standard owns a contiguous block of ReplicateNumber
                                        // values; with 3 replicates, standard 2 reads indices 6, 7
                                        // and 8.
                                        List<double> temp = absorbances.GetRange(standardIndex * dp.StandardDataInfo.ReplicateNumber, dp.StandardDataInfo.ReplicateNumber);
                                        // The old replicate values are cleared first, so the block
                                        // replaces them instead of adding to them.
                                        dp.StandardDataInfo.ReplicateAbsorbances.Clear();
                                        dp.StandardDataInfo.ReplicateAbsorbances.AddRange(temp);
                                        dp.StandardDataInfo.CalculateAverageAbsorbance();
                                    }
                                    else
                                    {
                                        _colorimetricsSpetralDatas.Remove(dp);
                                    }
                                }
                            }
                            catch (Exception ex)
                            { Console.WriteLine(ex.ToString()); }
                        }
                    }


                }

                // This runs whether or not a standard exists: sample rows get one absorbance per
                // configured wavelength, read from the data vector and rounded to 3 decimals.
                foreach (ColorimetricsSpectralData data in _colorimetricsSpetralDatas.Select(x => (ColorimetricsSpectralData)x).Where(x => x.IsSample))
                {
                    // With no configured wavelengths, the samples keep the Absorbances they
                    // already had.
                    if (AbsorbanceWavelengths != null && AbsorbanceWavelengths.Count > 0)
                    {
                        data.Absorbances.Clear();
                        foreach (int wave in AbsorbanceWavelengths)
                        {
                            double temp = 0;
                            data.DataVector.ExtractElement((double)wave, ref temp);
                            data.Absorbances.Add(Math.Round(temp, 3));
                        }
                    }
                }
                // Taken after pruning, so the list holds only the surviving standard rows in list
                // order.
                _standardDataInfos.AddRange((_colorimetricsSpetralDatas.Select(x => (ColorimetricsSpectralData)x).Where(y => y.IsStandard).Select(z => z.StandardDataInfo)).ToList());

            }

       /// <summary>
       /// Appends the standard curve plot and then the result tables to the report, splitting the
       /// rows into pages of NumRowsOnPage.
       /// </summary>
       protected override void ShowTableData()
        {
            Debug.Assert(_colorimetricsSpetralDatas != null, "Colorimetrics data is null.");

            Dictionary<string, string> measurementSetting = GetMeasurementSetting();
            ProteinUnitsEnum concUnit = default(ProteinUnitsEnum);
            // When the measurement setting names a protein unit, it is parsed into the enum and
            // put into the AvgConc column header; otherwise concUnit stays the enum default.
            if (measurementSetting != null && measurementSetting.ContainsKey("ProteinUnit"))
            {
                string proteinUnitString = measurementSetting["ProteinUnit"].ToString();
                var columnItem = Columns.ToList().Find(x => x.Key == "AvgConc");
                concUnit = (ProteinUnitsEnum)Enum.Parse(typeof(ProteinUnitsEnum), proteinUnitString);
                columnItem.Label = Strings.strConc + "(" + DomainHelper.GetProteinUnitById(concUnit).UnitName + ")";
            }

            List<DataGrid> dataGrids = new List<DataGrid>();
            bool singlePage = true;
            // With no rows, neither plot nor table is appended.
            if (_colorimetricsSpetralDatas.Count > 0)
            {
                //Plot
                PlotModel curvePlotModel = ChartObjectFactory.CreateCustomCurvePlotModel(OxyColor.FromArgb(255, 52, 69, 80), OxyColor.FromArgb(255, 246, 247, 247));

                //Curve
                if (_colorimetricsSpetralDatas.Any(x => x.IsSample))
                {
                    // The curve is drawn only when at least one sample exists, from the last
                    // standard's quantitation result.
                    SpectralDataInfo lastCurveData = _colorimetricsSpetralDatas.Where(x => ((ColorimetricsSpectralData)x).IsStandard).LastOrDefault();
                    if (lastCurveData != null)
                    {
                        Dictionary<string, object> quantResult = ((ColorimetricsSpectralData)lastCurveData).QuantResultList;
                        List<double> curvePoints = new List<double>();
                        List<double> absorbances = new List<double>();

                        // Needs _standardDataInfos to be non-empty; that holds here because a
                        // standard row in the list was also added to _standardDataInfos in
                        // PrepareData.
                        CustomMethodParametersInfo curveMethod = CustomStandardSettings.GetColorimetricsStandardMethod(lastCurveData.ApplicationSubType, ((ColorimetricsSpectralData)lastCurveData).ConcUnit, _standardDataInfos[0].CurveType.ConvertFromStringCurveType());
                        CurveHelper.AddStandardVectorData(curvePlotModel, quantResult, curveMethod);

                        // Unlike PrepareData, the real replicate count of the first standard is
                        // passed here to get the scatter points.
                        quantResult.GetColorimetricsAnalysisResult(_standardDataInfos[0].ReplicateNumber, curvePoints, absorbances);
                        CurveHelper.AddStandardScatterPoints(curvePlotModel, curvePoints, absorbances);
                    }
                }
                // Samples without a computed concentration (NaN) are not plotted; the others are
                // marked at concentration versus absorbance.
                _colorimetricsSpetralDatas.Select(x => (ColorimetricsSpectralData)x).ToList().ForEach(datum => 
                    {
                        if (datum.IsSample && !double.IsNaN(datum.AvgConc))
                        {
                            var concentration = datum.AvgConc;
                            var absorbance = datum.ProteinWavelengthAbsorbance;
                            // Setting the unit here, before the grids are generated, lets the
                            // AvgConc binding, which reads ConcUnit, show the unit parsed above.
                            datum.ConcUnit = concUnit;
                            CurveHelper.AddSampleScatterPoints(curvePlotModel, concentration, absorbance);
                        }
                        
                    });
                // The plot is appended even when no sample exists, showing only the empty styled
                // axes.
                curvePlotModel.InvalidatePlot(true);
                curvePlotModel.Background = OxyColors.White;
                curvePlotModel.PlotAreaBackground = OxyColors.White;
                OxyPlot.Wpf.PlotView chartContainer = new OxyPlot.Wpf.PlotView();
                chartContainer.Model = curvePlotModel;
                // Disabled so the report view does not react to mouse input on the chart.
                chartContainer.IsEnabled = false;
                chartContainer.Margin = new Thickness(30);
                ReportHelper.AppendPlot(ref _report, ref CurrentPage, ref CurrentGrid, "Curve", chartContainer);

                //Table
                if (_colorimetricsSpetralDatas.Count > NumRowsOnPage)
                {
                    // Marks that tables are appended per page below, so the single-page append at
                    // the end is skipped.
                    singlePage = false;
                    // Example: 25 rows with NumRowsOnPage 10 give pages 2 and remains 5; pages
                    // cover rows 0–9 and 10–19, and rows 20–24 go to the remainder table.
                    int pages = _colorimetricsSpetralDatas.Count / NumRowsOnPage;
                    int remains = _colorimetricsSpetralDatas.Count - (pages * NumRowsOnPage);

                    for (int page = 0; page < pages; page++)
                    {
                        List<SpectralDataInfo> spectralDatas = new List<SpectralDataInfo>();
                        for (int row = page * NumRowsOnPage; row < (_colorimetricsSpetralDatas.Count - remains); row++)
                        {
                            spectralDatas.Add(_colorimetricsSpetralDatas[row]);
                            // When the page's last row is reached, that page's grids are generated
                            // and the inner loop stops; the loop bound only keeps it inside the
                            // full pages.
                            if (row == NumRowsOnPage * (page + 1) - 1)
                            {
                                dataGrids = GenerateDataGrid(spectralDatas);
                                string subtitle = Strings.RResult;
                                // Only the first page carries the result subtitle; later pages and
                                // the remainder get an empty one.
                                if (page > 0)
                                    subtitle = string.Empty;
                                foreach (var dataGrid in dataGrids)
                                {
                                    ReportHelper.AppendTable(ref _report, subtitle, dataGrid);
                                }

                                break;
                            }
                        }
                    }
                    if (remains > 0)
                    {
                        List<SpectralDataInfo> remainDataList = new List<SpectralDataInfo>();
                        for (int row = pages * NumRowsOnPage; row < _colorimetricsSpetralDatas.Count; row++)
                        {
                            remainDataList.Add(_colorimetricsSpetralDatas[row]);
                        }

                        dataGrids = GenerateDataGrid(remainDataList);
                        foreach (var dataGrid in dataGrids)
                        {
                            ReportHelper.AppendTable(ref _report, string.Empty, dataGrid);
                        }
                    }
                }
                else
                {
                    // Row counts up to NumRowsOnPage, equality included, stay on one page and are
                    // appended after this block.
                    dataGrids = GenerateDataGrid(_colorimetricsSpetralDatas);
                }
            }
            // In the multi-page case dataGrids still holds the last batch, which singlePage stops
            // from being appended a second time.
            if (dataGrids.Any() && singlePage)
            {

                foreach (var dataGrid in dataGrids)
                {
                    ReportHelper.AppendTable(ref _report, Strings.RResult, dataGrid);
                }
            }
            
        }


        /// <summary>
        /// Adds the standards section only when PrepareData found at least one standard.
        /// </summary>
        protected override void ShowMethodData()
        {
            if (_standardDataInfos != null && _standardDataInfos.Count > 0)
            {
                ReportHelper.AppendInfo(ref _report, Strings.Standards, GenerateColorimetricsStandardGrid());
            }
            
        }

        /// <summary>
        /// Builds a text column for a quantitation key and adds it only if the grid's total width
        /// stays within MaxWidth; other keys are handled by the base class.
        /// </summary>
        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            if (_colorimetricsQuantResultItems.Contains(item.Key))
            {

                DataGridTextColumn column = new DataGridTextColumn() { Header = item.Label, Foreground = new SolidColorBrush(Colors.Black), Width = item.ColumnWidth };
                // The concentration cell gets both the sample value and the standard's own
                // concentration along with the unit and the row kind, so the converter can pick
                // what to show for each kind of row.
                if (item.Key == "AvgConc")
                {
                    var multibinding = new MultiBinding() { Converter = new ColorimetricsConcentrationConverter() };
                    multibinding.Bindings.Add(new Binding(item.Key));
                    multibinding.Bindings.Add(new Binding("ConcUnit"));
                    multibinding.Bindings.Add(new Binding("IsSample"));
                    multibinding.Bindings.Add(new Binding("StandardDataInfo.Concentration"));
                    multibinding.Bindings.Add(new Binding("IsStandard"));
                    column.Binding = multibinding;
                }
                else if (item.Key == "ProteinWavelengthAbsorbance")
                {
                    // Absorbance at the protein wavelength is formatted with two decimals;
                    // IsSample is passed along so the converter knows the row kind.
                    var multibinding = new MultiBinding() { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    multibinding.Bindings.Add(new Binding(item.Key));
                    multibinding.Bindings.Add(new Binding("IsSample"));
                    column.Binding = multibinding;
                }
                else if (item.Key == "StandardDataInfo.AverageAbsorbance")
                {
                    // The standard columns pass IsStandard instead, so the converter knows whether
                    // the row is a standard.
                    var multibinding = new MultiBinding() { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    multibinding.Bindings.Add(new Binding(item.Key));
                    multibinding.Bindings.Add(new Binding("IsStandard"));
                    column.Binding = multibinding;
                }
                else if (item.Key == "StandardDataInfo.ReplicateAbsorbances[0]")
                {
                    var multibinding = new MultiBinding() { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    multibinding.Bindings.Add(new Binding(item.Key));
                    multibinding.Bindings.Add(new Binding("IsStandard"));
                    column.Binding = multibinding;
                }
                else if (item.Key == "StandardDataInfo.ReplicateAbsorbances[1]")
                {
                    var multibinding = new MultiBinding() { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    multibinding.Bindings.Add(new Binding(item.Key));
                    multibinding.Bindings.Add(new Binding("IsStandard"));
                    column.Binding = multibinding;
                }
                else if (item.Key == "StandardDataInfo.ReplicateAbsorbances[2]")
                {
                    var multibinding = new MultiBinding() { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    multibinding.Bindings.Add(new Binding(item.Key));
                    multibinding.Bindings.Add(new Binding("IsStandard"));
                    column.Binding = multibinding;
                }
                else if (item.Key == "MonitorWavelength")
                {
                    // Shows the first absorbance extracted in PrepareData; the column's header is
                    // the first configured wavelength.
                    var binding = new Binding("Absorbances[0]");
                    column.Binding = binding;
                }
                else if (item.Key == "StandardDataInfo.ReplicateNumber")
                {
                    var binding = new Binding(item.Key);
                    column.Binding = binding;
                }
                else
                {
                    var multibinding = new MultiBinding() { Converter = new DecimalPlacesConverter(), ConverterParameter = "F2" };
                    multibinding.Bindings.Add(new Binding(item.Key));
                    multibinding.Bindings.Add(new Binding("IsSample"));
                    column.Binding = multibinding;

                }

                // Example: existing columns summing to 400, a new 80-wide column and MaxWidth 450
                // give 480 > 450, so the column is not added and false is returned.
                if (dataGrid.Columns.Sum(r => r.Width.Value) + column.Width.Value > dataGrid.MaxWidth)
                {
                    return false;
                }
                else
                {
                    dataGrid.Columns.Add(column);
                    return true;
                }


            }
            else
                return base.ProcessSelectedColumn(dataGrid, item);

        }

        /// <summary>
        /// Appends the quantitation columns to the existing Columns list when they are not in it
        /// yet.
        /// </summary>
        public override void ShowMoreColumns()
        {
            // AddQuantResultColumns adds all its columns together, so the AvgConc key is enough to
            // tell whether they are present, and a second call does not duplicate them.
            if (!Columns.Any(c => c.Key == "AvgConc"))
            {
                AddQuantResultColumns();
            }
        }
        #region help functions
        /// <summary>
        /// Takes the grid template from the view's resources and binds it to the standard infos
        /// collected in PrepareData.
        /// </summary>
        private Grid GenerateColorimetricsStandardGrid()
        {
            Grid standardGrid = View.FindResource("ColorimetricsStandardGrid") as Grid;
            standardGrid.DataContext = _standardDataInfos;
            return standardGrid;
        }
        /// <summary>
        /// Drops property columns that this report does not show; keys not in Columns are ignored.
        /// </summary>
        private void RemoveUnnecessaryColumns()
        {
            List<string> removeColumnNames = new List<string>()
            {
                "PedestalPathLengthString",
            };

            foreach (var columnName in removeColumnNames)
            {
                var removeColumn = Columns.FirstOrDefault(c => c.Key == columnName);
                if (removeColumn != null)
                {
                    Columns.Remove(removeColumn);
                }
            }

        }

        /// <summary>
        /// Appends the quantitation columns, selected by default; the three replicate columns are
        /// numbered 1 to 3 to match the bound indices 0 to 2.
        /// </summary>
        private void AddQuantResultColumns()
        {
            Columns.Add(new ReportColumnValue() { Key = "AvgConc", Label = Strings.strConcentration, CheckBoxLabel = Strings.strConcentration, ColumnWidth = 80, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "ProteinWavelengthAbsorbance", Label = ProteinWavelengthString, CheckBoxLabel = ProteinWavelengthString, ColumnWidth = 80, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "StandardDataInfo.ReplicateNumber", Label = Strings.NumReplicates, CheckBoxLabel = Strings.NumReplicates, ColumnWidth = 80, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "StandardDataInfo.AverageAbsorbance", Label = string.Format(Strings.ColorimetricsAverageAbsorbance, this.ProteinWavelengthString), CheckBoxLabel = string.Format(Strings.ColorimetricsAverageAbsorbance, this.ProteinWavelengthString), ColumnWidth = 120, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "StandardDataInfo.ReplicateAbsorbances[0]", Label = "# 1 " + ProteinWavelengthString, CheckBoxLabel = "# 1 " + ProteinWavelengthString, ColumnWidth = 80, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "StandardDataInfo.ReplicateAbsorbances[1]", Label = "# 2 " + ProteinWavelengthString, CheckBoxLabel = "# 2 " + ProteinWavelengthString, ColumnWidth = 80, Selected = true });
            Columns.Add(new ReportColumnValue() { Key = "StandardDataInfo.ReplicateAbsorbances[2]", Label = "# 3 " + ProteinWavelengthString, CheckBoxLabel = "# 3 " + ProteinWavelengthString, ColumnWidth = 80, Selected = true });
            
            // The monitor-wavelength column is added only when wavelengths are configured; its
            // header is the first wavelength, it is not marked Selected, and it matches the
            // Absorbances[0] binding.
            if (AbsorbanceWavelengths?.Count > 0)
            {
                Columns.Add(new ReportColumnValue() { Key = "MonitorWavelength", Label = AbsorbanceWavelengths[0].ToString(), CheckBoxLabel = Strings.MonitorWavelength, ColumnWidth = 75 });
            }
        }
        #endregion
    }
}
