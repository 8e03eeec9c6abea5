/*
 * Builds the printed report for custom-method measurements: a results table with one row per
 * measurement, an optional calibration-curve plot, and a grid describing the method. _customMethod
 * is set only by PrepareData, which fills it from the first measurement. Until that happens,
 * ShowMethodData adds nothing, ProcessSelectedColumn falls back to the base behaviour and
 * AddCustomQuantResultColumns returns at once. The quant result values of each row are shown as
 * extra columns, one per dynamic column name, each bound by position into QuantResultValues. When
 * the method uses standards, the standard points for the curve come from the serialized abs/conc
 * pairs of one calibration measurement, and those points are written back into the standards' rows
 * before the tables are built.
 */
using DataStorage.SharedObjects;
using DataVectorInterfaces;
using OxyPlot.Wpf;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Contracts.DataEngine;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Pegasus.Common.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Data;
using OxyPlot;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class CustomMethodReportViewModel : BaseReportTemplateViewModel
    {
        #region "Construction"

        public CustomMethodReportViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient,
                                           ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Method data filled from the first measurement during PrepareData; it stays null until
        /// then, and each member that reads it checks for that first.
        /// </summary>
        CustomMethodData _customMethod;

        #endregion

        #region "Methods"

        /// <summary>
        /// Derives the report's base columns by reflecting over the properties of the first
        /// measurement's custom spectral data. Only properties with an entry in PropertyLookup
        /// become columns, and the lookup text serves as both the header and the checkbox label.
        /// </summary>
        protected override void PrepareData()
        {
            var customMethod = new CustomMethodData();
            MeasurementTO tmpMeasurement = this.FirstDatum;
            // ToCustomSpectralData(customMethod) also fills customMethod, which is kept as
            // _customMethod so the method grid and the dynamic column names come from the first
            // measurement.
            foreach (PropertyInfo pInfo in tmpMeasurement.ToCustomSpectralData(customMethod).GetType().GetProperties())
            {
                if (this.PropertyLookup.ContainsKey(pInfo.Name))
                {
                    var col = new ReportColumnValue();
                    col.Key = pInfo.Name;
                    col.Label = this.PropertyLookup[pInfo.Name];
                    col.CheckBoxLabel = this.PropertyLookup[pInfo.Name];
                    // Only these two property names get a fixed width here, 155 and 105.
                    if (pInfo.Name == "MeasurementTime")
                        col.ColumnWidth = 155;
                    if (pInfo.Name == "BaselineCorrectionString")
                        col.ColumnWidth = 105;
                    this.Columns.Add(col);
                }
            }
            this._customMethod = customMethod;
            // Must follow the assignment above, since AddCustomQuantResultColumns returns at once
            // while _customMethod is null.
            AddCustomQuantResultColumns();
        }

        /// <summary>
        /// Converts every measurement to a display row and draws the calibration curve for methods
        /// with standards. It then appends the results table, split into page-sized chunks when
        /// there are more rows than NumRowsOnPage.
        /// </summary>
        protected override void ShowTableData()
        {
            // First() throws on an empty Data sequence, so the null check below only covers a null
            // first element.
            MeasurementTO first = this.Data.First();
            var lstDataGrid = new List<DataGrid>();
            var isPrintExtra = true;
            if (first != null)
            {
                var displayDataList = new List<SpectralDataInfo>();
                foreach (MeasurementTO currentMeasurementTO in this.Data)
                {
                    var displayData = currentMeasurementTO.ToCustomSpectralData();
                    displayDataList.Add(displayData);
                }

                // Only this application type gets the curve; other custom-method reports show just
                // the tables.
                if (first.AppTypeSearchable == "CustomMethodWithStandards")
                {
                    var svModel = ChartObjectFactory.CreateCustomCurvePlotModel(OxyColor.FromArgb(255,52,69,80),
                                                                              OxyColor.FromArgb(255, 246, 247, 247));
                    if (displayDataList.Any(x => x.IsSample))
                    {
                        // The curve data comes from the row at the first sample's
                        // LastCalibrationIndex, used as an index into displayDataList. A negative
                        // index falls back to the last row: with 6 rows and index -1, the pairs
                        // are read from row 5.
                        int calIndex = ((CustomSpectralData)displayDataList.Where(x => x.IsSample).First()).LastCalibrationIndex;
                        if (calIndex < 0)
                        {
                            calIndex = displayDataList.Count() - 1;
                        }

                        var quantResultList = ((CustomSpectralData)displayDataList[calIndex]).QuantResultList;

                        var conList = new List<double>();
                        var absList = new List<double>();
                        // The "absconcpairs" entry is a serialized data vector; below, its
                        // abscissa is read as concentrations and its ordinate as absorbances.
                        string xyData = quantResultList["absconcpairs"].ToString();
                        EquationHelper.AddStandardVectorData(svModel, quantResultList, _customMethod.Method);

                        IDataVector vector = xyData.DeserializeDVFromString();
                        if (vector != null)
                        {
                            vector.GetAxisByType(DimensionTypes.ContinuousAbscissa, out IVectorAxis xAxis);
                            vector.GetAxisByType(DimensionTypes.Ordinate, out IVectorAxis yAxis);

                            xAxis.GetData(out double[] xList);
                            yAxis.GetData(out double[] yList);

                            // Both axes are rounded to three decimals, so 0.12345 becomes 0.123,
                            // for the plotted points and for the values copied into the standards'
                            // rows below.
                            xList.ToList().ForEach(x => conList.Add(Math.Round(x, 3)));
                            yList.ToList().ForEach(x => absList.Add(Math.Round(x, 3)));

                            EquationHelper.AddStandardScatterPoints(svModel, conList, absList);

                            // The pairs are assumed to follow the order in which the standards
                            // appear in displayDataList. The n-th standard gets the n-th pair;
                            // standards past the last pair keep their own values.
                            var calCounter = 0;

                            foreach (var item in displayDataList)
                            {
                                if (((CustomSpectralData)item).IsStandard && calCounter < conList.Count)
                                {
                                    ((CustomSpectralData)item).QuantResultValues.Clear();
                                    ((CustomSpectralData)item).QuantResultValues.Add(conList[calCounter]);
                                    ((CustomSpectralData)item).QuantResultValues.Add(absList[calCounter]);
                                    calCounter++;
                                }
                            }
                        }
                    }

                    // Plots each non-standard row, using its first two quant values as
                    // concentration and absorbance. A row gets no point when those values don't
                    // parse as doubles or when the concentration is zero or negative.
                    foreach (var item in displayDataList)
                    {
                        if (!((CustomSpectralData)item).IsStandard)
                        {
                            List<object> quantSampleValues = new List<object>();
                            quantSampleValues.AddRange(((CustomSpectralData)item).QuantResultValues);
                            // Both the concentration [0] and the absorbance [1] are needed; a
                            // sample with fewer values is left off the curve.
                            if (quantSampleValues.Count > 1)
                            {
                                double tmpConc = 0.0, tmpAbs = 0.0;
                                if (double.TryParse(quantSampleValues[0].ToString(), out tmpConc) &&
                                    double.TryParse(quantSampleValues[1].ToString(), out tmpAbs))
                                {
                                    if(tmpConc>0)
                                        EquationHelper.AddSampleScatterPoints(svModel, tmpConc, tmpAbs);
                                }
                            }
                        }
                    }
                    // Refreshes the model once all series are added, then sets white backgrounds
                    // for print; the view is disabled so the embedded plot takes no input.
                    svModel.InvalidatePlot(true);
                    svModel.Background = OxyColors.White;
                    svModel.PlotAreaBackground = OxyColors.White; 
                    var plotView = new OxyPlot.Wpf.PlotView();
                    plotView.Model = svModel;
                    plotView.IsEnabled = false;
                    plotView.Margin = new System.Windows.Thickness(30);

                    // Appended before any table, so the curve comes ahead of the results in the
                    // report.
                    ReportHelper.AppendPlot(ref this._report, ref this.CurrentPage, ref this.CurrentGrid, "Curve", plotView);
                } 

                // With more rows than fit on one page, the rows are split into full pages plus a
                // remainder, and each chunk is appended as its own tables. If NumRowsOnPage were
                // 20 and there were 45 rows, iPages is 2 and iRemainder 5, giving rows 0-19, 20-39
                // and 40-44.
                if (displayDataList.Count > BaseReportTemplateViewModel.NumRowsOnPage)
                    // Page break also needed
                {
                    // Every chunk is appended inside this branch, so the final append after the
                    // if/else must be skipped.
                    isPrintExtra = false;
                    int iPages = displayDataList.Count / BaseReportTemplateViewModel.NumRowsOnPage;
                    int iRemainder = (displayDataList.Count) - (iPages * BaseReportTemplateViewModel.NumRowsOnPage);
                    for (int i = 0; i < iPages; i++)
                    {
                        var measurements = new List<SpectralDataInfo>();
                        for (int row = i * BaseReportTemplateViewModel.NumRowsOnPage;
                             row < (displayDataList.Count - iRemainder);
                             row++)
                        {
                            measurements.Add(displayDataList[row]);
                            // Stops at the last row of page i, index NumRowsOnPage*(i+1)-1, and
                            // emits that page; only the first page carries the RResult title.
                            if (row == ((BaseReportTemplateViewModel.NumRowsOnPage  * (i + 1)) - 1))
                            {
                                // Each grid in the returned list is appended as a separate table
                                // for the same set of rows.
                                lstDataGrid = this.GenerateDataGrid(measurements);
                                string strName = Strings.RResult;
                                if (i > 0)
                                {
                                    strName = string.Empty;
                                }
                                foreach (DataGrid dataGrid in lstDataGrid)
                                {
                                    ReportHelper.AppendTable(ref this._report, strName, dataGrid);
                                }

                                break;
                            }
                        }
                    }
                    // The rows left after the last full page form one more untitled table.
                    if (iRemainder > 0)
                    {
                        var measurements = new List<SpectralDataInfo>();
                        for (int iRemValue = iPages * BaseReportTemplateViewModel.NumRowsOnPage;
                             iRemValue < displayDataList.Count;
                             iRemValue++)
                        {
                            measurements.Add(displayDataList[iRemValue]);
                        }
                        lstDataGrid = this.GenerateDataGrid(measurements);
                        foreach (DataGrid dataGrid in lstDataGrid)
                        {
                            ReportHelper.AppendTable(ref this._report, string.Empty, dataGrid);
                        }
                    }
                } 
                else
                {
                    // A row count up to and including NumRowsOnPage gives a single set of grids,
                    // which is appended with the title below.
                    lstDataGrid = this.GenerateDataGrid(displayDataList);
                }

            }
            
            // Grids reach this point only in the single-chunk case; an empty list, as when the
            // first measurement is null, appends nothing.
            if (lstDataGrid.Any() && isPrintExtra)
            {
                foreach (DataGrid dataGrid in lstDataGrid)
                {
                    ReportHelper.AppendTable(ref this._report, Strings.RResult, dataGrid);
                }
            }
           
         
        }

        /// <summary>
        /// Appends the method description grid. When the method has more than seven formulas or
        /// standards, the entries from index 7 on also go into a second grid under the same title.
        /// For example, 10 formulas and 3 standards put formulas 7 to 9, and no standards, into the
        /// second grid.
        /// </summary>
        protected override void ShowMethodData()
        {

            if (this._customMethod != null)
            {
                int defaultFormula = 7;
                // A ?.Count compared with > is false when a list is null, so a method without
                // these lists takes the single-grid branch.
                if (this._customMethod.Method?.FormulaList?.Count > defaultFormula ||
                   this._customMethod.Method?.StandardList?.Count > defaultFormula)
                {
                    List<EquationInfo> addedFormula = new List<EquationInfo>();
                    List<StandardInfo> addedStandard = new List<StandardInfo>();

                    if (this._customMethod.Method.FormulaList?.Count > defaultFormula)
                    {
                        for (int i = defaultFormula; i < this._customMethod.Method.FormulaList.Count; i++)
                        {
                            addedFormula.Add(this._customMethod.Method.FormulaList[i]);
                        }
                    }

                    if (this._customMethod.Method.StandardList?.Count > defaultFormula)
                    {
                        for (int i = defaultFormula; i < this._customMethod.Method.StandardList.Count; i++)
                        {
                            addedStandard.Add(this._customMethod.Method.StandardList[i]);
                        }
                    }

                    // The main grid is bound to _customMethod as a whole; the second grid gets
                    // only the overflow entries.
                    ReportHelper.AppendInfo(ref this._report,
                                       Strings.CustomMethod,
                                       this.GenerateCustomGrid());

                    Grid formulaGrid = GenerateCustomMethodFormulaGrid(addedFormula, addedStandard);

                    ReportHelper.AppendInfo(ref this._report,
                                      Strings.CustomMethod,
                                      formulaGrid);
                }
                else
                    ReportHelper.AppendInfo(ref this._report,
                                       Strings.CustomMethod,
                                       this.GenerateCustomGrid());
            }
        }

        /// <summary>
        /// Builds the dynamic quant-result columns when the QuantResultValues column is selected
        /// and method data exists; any other column goes to the base implementation. It returns
        /// false without adding the column as soon as a column would push the summed widths past
        /// MaxWidth. Otherwise it returns true, even when no column was added.
        /// </summary>
        protected override bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            // Matched by label, not key: the lookup text for QuantResultValues is compared with
            // the item's label.
            if (item.Label == PropertyLookup["QuantResultValues"] && this._customMethod != null)
            {
                ShowExtraColumns = true;
                if (this._customMethod.DynamicColumnNames?.Count > 0)
                {
                    // Column c is bound to QuantResultValues[c], so dynamic column names and quant
                    // values must line up by position.
                    for (int c = 0; c < this._customMethod.DynamicColumnNames.Count; c++)
                    {
                        var col = new DataGridTextColumn
                        {
                            Header = this._customMethod.DynamicColumnNames[c],
                            Foreground = new SolidColorBrush(Colors.Black),
                        };
                        foreach (ExtraColumnValue kvp in item.ExtraColumns)
                        {
                            if (kvp.ColLabel == col.Header.ToString() && kvp.ColSelected)
                            {
                                // A header already recorded in CurrentColumnHeaders is not added
                                // again.
                                if (this.CurrentColumnHeaders.All(h => h != kvp.ColLabel))
                                {
                                    // Existing widths of 600 plus a new 104 give 704; against a
                                    // MaxWidth of 650, the method stops and returns false.
                                    if (dataGrid.Columns.Sum(r => r.Width.Value) + kvp.ColumnWidth > dataGrid.MaxWidth)
                                    {
                                        return false;
                                    }
                                    col.Width = new DataGridLength(kvp.ColumnWidth);
                                    col.Binding = new Binding($"QuantResultValues[{c}]");
                                    dataGrid.Columns.Add(col);
                                    this.CurrentColumnHeaders.Add(kvp.ColLabel);
                                    break;
                                }
                            }

                        }
                    }
                }
                return true;
            }
            else
            {
                return base.ProcessSelectedColumn(dataGrid, item);
            }
        }

        /// <summary>
        /// Rebuilds the extra-column list so it picks up the current selections held in
        /// ExtraColumnsHolder.
        /// </summary>
        public override void ShowMoreColumns()
        {
            this.AddCustomQuantResultColumns();
        }
        /// <summary>
        /// Binds the overflow formulas and standards to the CustomMethodFormulaGrid resource
        /// through a new CustomMethodData that carries only those lists. A null or empty argument
        /// leaves the matching list empty.
        /// </summary>
        Grid GenerateCustomMethodFormulaGrid(List<EquationInfo> formulaList, List<StandardInfo> standardsList)
        {
            var grid = this.View.FindResource("CustomMethodFormulaGrid") as Grid;
            var customMethod = new CustomMethodData()
            {
                Method = new CustomMethodParametersInfo()
                {
                    FormulaList = new List<EquationInfo>(),
                    StandardList = new List<StandardInfo>()
                }
            };

            if(formulaList != null && formulaList.Count > 0)
            {
                foreach (var equation in formulaList)
                {
                    customMethod.Method.FormulaList.Add(equation);
                }
            }
            
            if (standardsList != null && standardsList.Count > 0)
            {
                foreach (var standard in standardsList)
                {
                    customMethod.Method.StandardList.Add(standard);
                }
            }
           
            grid.DataContext = customMethod;
         
            return grid;
        }

        Grid GenerateCustomGrid()
        {
            var grid = this.View.FindResource("CustomMethodGrid") as Grid;
            grid.DataContext = this._customMethod;
            return grid;
        }

        /// <summary>
        /// Builds one ExtraColumnValue per dynamic column name and attaches the list to every
        /// column keyed QuantResultValues.
        /// </summary>
        void AddCustomQuantResultColumns()
        {
            if (this._customMethod == null) return;

            var extraColCustomMethod = new ObservableCollection<ExtraColumnValue>();
            foreach (string colTitle in this._customMethod.DynamicColumnNames)
            {
                // A null name becomes an empty label, which then gets the minimum width below.
                string tmpTitle = colTitle ?? "";
                bool isSelected = true;
                // A column keeps its earlier selection from ExtraColumnsHolder, with the last
                // matching label deciding; names not found there start selected.
                foreach (ExtraColumnValue col in this.ExtraColumnsHolder)
                {
                    if (col.ColLabel == tmpTitle)
                    {
                        isSelected = col.ColSelected;
                    }
                }

                // Width is eight units per character with a floor of 50: "Concentration" (13
                // characters) gives 104, while "pH" gives 16 and so becomes 50.
                int tmpWidth = tmpTitle.Length * 8;
                extraColCustomMethod.Add(new ExtraColumnValue()
                {
                    ColLabel = tmpTitle,
                    ColSelected = isSelected,
                    ColumnWidth = tmpWidth > 50 ? tmpWidth : 50
                });
            }

            foreach (ReportColumnValue item in this.Columns)
            {
                if (item.Key == "QuantResultValues")
                    item.ExtraColumns = extraColCustomMethod;
            }

        }
        #endregion
    }
}
