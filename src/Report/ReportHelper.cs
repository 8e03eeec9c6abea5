using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using DataVectorInterfaces;
using DataVectorOperations;
using DataVectorResources;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public static class ReportHelper
    {
        /// <summary>
        /// This method appends a plot to the fixed document
        /// </summary>
        /// <param name="report">The fixed document to add the page to</param>
        /// <param name="currentPage">The current fixed page</param>
        /// <param name="currentGrid">The fixed page grid to add the </param>
        /// <param name="label">The label to display above the plot</param>
        /// <param name="plot">The plot to add to the report</param>
        public static void AppendPlot(ref FixedDocument report, ref FixedPage currentPage,
            ref Grid currentGrid, string label, OxyPlot.Wpf.PlotView plot)
        {
            // Set only when this call starts a new page; the plot then fills rows 0 and 1, and the
            // page is added to the report here.
            bool isNewPage = false;

            // A null page means no half-filled plot page is waiting. A non-null page and grid come
            // from an earlier call that left rows 2 and 3 free.
            if (currentPage == null)
            {
                // Create a new page if the current page is null
                currentPage = GeneratePage(ref report, out currentGrid, PageContentType.Plot);
                // Only the first plot on a page adds the page to the report. The second plot goes
                // into the page that is already in the document.
                isNewPage = true;
            }

            // Add the label to the current grid
            var labelText = new TextBlock()
            {
                Foreground = new SolidColorBrush(Colors.Black),
                Text = label,
                FontSize = 24,
                Margin = new Thickness(30)
            };

            // The plot must not already have a visual parent. Adding a PlotView that already sits
            // in another grid throws in WPF.
            currentGrid.Children.Add(labelText);

            // Add the plot to the current grid
            currentGrid.Children.Add(plot);

            // Set the rows for the label and then plot
            Grid.SetRow(labelText, isNewPage ? 0 : 2);
            // Rows 0/1 and 2/3 match the four rows GeneratePage builds for a Plot page. Each star
            // row takes half of the space left after the auto label rows.
            Grid.SetRow(plot, isNewPage ? 1 : 3);

            if (isNewPage)
            {
                // Adds the first page to the report
                var newPageContent = new PageContent();
                ((IAddChild)newPageContent).AddChild(currentPage);
                // The page is added to the report here, on the first plot, so its order in the
                // document follows the order of the calls.
                report.Pages.Add(newPageContent);
            }
            else
            {
                // Else it can be added on the same page
                currentPage = null;
            }
        }

        /// <summary>
        /// This method appends a data grid to the fixed document
        /// </summary>
        /// <param name="report">The fixed document to add the data grid to</param>
        /// <param name="label">The label to display with the data grid</param>
        /// <param name="dataGrid">The data grid to add to the report</param>
        public static void AppendTable(ref FixedDocument report, string label, DataGrid dataGrid)
        {
            // Generate a page and add a table to it
            var newPage = GeneratePage(ref report, out var currentGrid,
                string.IsNullOrEmpty(label)
                    ? PageContentType.Table
                    : PageContentType.TableWithHeader);

            // With a label the grid has an auto header row and a star row, so the label goes in
            // row 0 and the table in row 1. Without a label the grid has no rows and the table
            // fills the page.
            if (!string.IsNullOrEmpty(label))
            {
                // Add the label above the table
                var labelText = new TextBlock()
                {
                    Foreground = new SolidColorBrush(Colors.Black),
                    Text = label,
                    FontSize = 24,
                    Margin = new Thickness(30, 30, 30, 10)
                };

                // The label is always a new instance here, so this check never finds it and the
                // label is always added.
                if (!currentGrid.Children.Contains(labelText))
                {
                    currentGrid.Children.Add(labelText);
                }

                // Add the table to the current page grid
                if (dataGrid.Parent == null)
                {
                    // A DataGrid that still has a parent cannot be added again. Grid.SetRow below
                    // still runs on it either way.
                    currentGrid.Children.Add(dataGrid);
                }

                Grid.SetRow(labelText, 0);
                Grid.SetRow(dataGrid, 1);
            }
            else
            {
                // Add the table to the current page grid
                if (!currentGrid.Children.Contains(dataGrid))
                {
                    currentGrid.Children.Add(dataGrid);
                }

                Grid.SetRow(dataGrid, 0);
            }

            // Adds the page to the report
            var newPageContent = new PageContent();
            ((IAddChild)newPageContent).AddChild(newPage);
            report.Pages.Add(newPageContent);
        }

        /// <summary>
        /// This method appends info (scrollable list) to the fixed document
        /// </summary>
        /// <param name="report">The fixed document to add the data grid to</param>
        /// <param name="label">The label to display with the data grid</param>
        /// <param name="infoGrid">The data grid to add to the report</param>
        public static void AppendInfo(ref FixedDocument report, string label, Grid infoGrid)
        {
            // Generate a page and add a table to it
            var newPage = GeneratePage(ref report, out var currentGrid,
                string.IsNullOrEmpty(label)
                    ? PageContentType.Table
                    : PageContentType.TableWithHeader);

            // Uses the same layout as AppendTable. The info grid must not have a parent yet,
            // because it is added unconditionally.
            if (!string.IsNullOrEmpty(label))
            {
                // Add the label above the table
                var labelText = new TextBlock()
                {
                    Foreground = new SolidColorBrush(Colors.Black),
                    Text = label,
                    FontSize = 24,
                    Margin = new Thickness(30, 30, 30, 10)
                };

                currentGrid.Children.Add(labelText);

                // Add the table to the current page grid
                currentGrid.Children.Add(infoGrid);

                Grid.SetRow(labelText, 0);
                Grid.SetRow(infoGrid, 1);
            }
            else
            {
                // Add the table to the current page grid
                currentGrid.Children.Add(infoGrid);

                Grid.SetRow(infoGrid, 0);
            }    
            
            // Adds the page to the report
            var newPageContent = new PageContent();
            ((IAddChild)newPageContent).AddChild(newPage);
            report.Pages.Add(newPageContent);
        }

        /// <summary>
        /// Puts the signature text on a page of its own, laid out like a table page. With a label
        /// the header sits in row 0 and the signatures in row 1.
        /// </summary>
        public static void AppendSignature(ref FixedDocument report, string label, TextBlock signatures)
        {
            // Generate a page and add a table to it
            var newPage = GeneratePage(ref report, out var currentGrid,
                string.IsNullOrEmpty(label)
                    ? PageContentType.Table
                    : PageContentType.TableWithHeader);

            if (!string.IsNullOrEmpty(label))
            {
                // Add the label above the table
                var labelText = new TextBlock()
                {
                    Foreground = new SolidColorBrush(Colors.Black),
                    Text = label,
                    FontSize = 24,
                    Margin = new Thickness(30, 30, 30, 10)
                };

                currentGrid.Children.Add(labelText);

                // Add the table to the current page grid
                currentGrid.Children.Add(signatures);

                Grid.SetRow(labelText, 0);
                Grid.SetRow(signatures, 1);
            }
            else
            {
                // Add the table to the current page grid
                currentGrid.Children.Add(signatures);

                Grid.SetRow(signatures, 0);
            }

            // Adds the page to the report
            var newPageContent = new PageContent();
            ((IAddChild)newPageContent).AddChild(newPage);
            report.Pages.Add(newPageContent);
        }

        /// <summary>
        /// Generate a fixed page for the report
        /// </summary>
        /// <param name="report">Report document</param>
        /// <param name="grid">Grid of page</param>
        /// <param name="contentType">Content type added to page</param>
        /// <returns>Generated fixed page</returns>
        private static FixedPage GeneratePage(ref FixedDocument report, out Grid grid, PageContentType contentType)
        {
            // Create the new page
            var page = new FixedPage
            {
                Width = report.DocumentPaginator.PageSize.Width,
                Height = report.DocumentPaginator.PageSize.Height
            };

            // Generate grid with rows based on the type of content that is going to be added
            switch (contentType)
            {
                // Four rows: label, plot, label, plot. The two 0.5-star rows split the height left
                // after the labels equally between the two plots.
                case PageContentType.Plot:
                    grid = new Grid
                    {
                        Width = page.Width,
                        Height = page.Height,
                        RowDefinitions =
                        {
                            new RowDefinition
                            {
                                Height = new GridLength(1.0, GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(0.5, GridUnitType.Star)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(1.0, GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(0.5, GridUnitType.Star)
                            }
                        }
                    };
                    break;

                // SignatureWithResult shares the header-plus-body layout. The body row takes all
                // the height below the auto header.
                case PageContentType.TableWithHeader:
                case PageContentType.SignatureWithResult:
                    grid = new Grid
                    {
                        Width = page.Width,
                        Height = page.Height,
                        RowDefinitions =
                        {
                            new RowDefinition
                            {
                                Height = new GridLength(1.0, GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(1.0, GridUnitType.Star)
                            }
                        }
                    };
                    break;

                // No row definitions, so every child goes into the single implicit row 0.
                case PageContentType.Table:
                case PageContentType.Info:
                case PageContentType.Signature:
                    grid = new Grid
                    {
                        Width = page.Width,
                        Height = page.Height
                    };
                    break;
                default:
                    grid = new Grid {Width = page.Width, Height = page.Height};
                    break;
            }

            // Add in binding for the width and height
            var widthBind = new Binding("ActualWidth") {Source = page};
            var heightBind = new Binding("ActualHeight") {Source = page};

            grid.SetBinding(FrameworkElement.WidthProperty, widthBind);
            grid.SetBinding(FrameworkElement.HeightProperty, heightBind);
            // The page size comes from the document's paginator, so every page in the report has
            // the same size when it is generated.
            page.Children.Add(grid);

            return page;
        }

        /// <summary>
        /// Maps property names to localized report captions. The strings are read once, when the
        /// type initializes, so a culture change afterwards does not update them.
        /// </summary>
        public static readonly Dictionary<string, string> PropertyLookup = new Dictionary<string, string>
        {
            {"SampleName", Strings.RpSampleName},
            {"MeasurementTime", Strings.RpMeasurementTime},
            {"Location", Strings.RpLocation},
            {"BaselineCorrectionString", Strings.RpBaselineCorrectionString},
            {"PedestalPathLengthString", Strings.RpPedestalPathLengthString},
            {"AnalyticalWavelengthString", Strings.RpAnalyticalWavelengthString},
            {"UvVisAbsorbance", Strings.RpUvVisAbsorbance},
            {"QuantResultValues", Strings.RpQuantResultValues}
        };

        /// <summary>
        /// Each entry should be a key of PropertyLookup so that it has a caption.
        /// </summary>
        public static readonly List<string> DefaultProperties = new List<string>
        {
            "SampleName",
            "MeasurementTime",
            "UvVisAbsorbance",
            "QuantResultValues"
        };

        /// <summary>
        /// Builds a white-background plot with one line per data vector. The axis titles come from
        /// the first vector only, and no axes are added when the list is null or empty.
        /// </summary>
        public static PlotModel GeneratePlot(List<IDataVector> dataVectors, bool includeLegend = false)
        {
            // Create the new plot model
            var model = new PlotModel();
            var white = OxyColor.FromArgb(255, 255, 255, 255);
            var darkBlue = OxyColor.FromArgb(255, 52, 69, 80);

            // Set the margin
            var margin = new OxyThickness(50, 0, 0, 50);
            // A 50-unit left and bottom margin leaves room for the axis titles and tick labels.
            // The top and right margins are 0.
            model.PlotMargins = margin;

            model.SubtitleFontSize = 16;
            model.TitleColor = darkBlue;
            model.SubtitleColor = darkBlue;
            model.Background = white;
            model.PlotAreaBackground = white;
            model.LegendTextColor = darkBlue;
            model.LegendFontSize = 12;
            model.IsLegendVisible = true;
            model.LegendOrientation = LegendOrientation.Horizontal;
            model.LegendPosition = LegendPosition.TopLeft;
            model.LegendPlacement = LegendPlacement.Outside;
            model.PlotAreaBorderColor = white;
            model.PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0);

            IVectorAxis xAxis = null, yAxis = null;

            // If there is any data vectors
            if (dataVectors != null && dataVectors.Count > 0)
            {
                // Get x and y axes
                var dataVector = dataVectors[0];
                // The bottom axis title uses this first vector's x unit. A null xAxis leaves a
                // null cast to AxisTypes, which throws.
                VectorTools.GetXYPairs(ref dataVector, out xAxis, out yAxis);

                // Set the left axis
                model.Axes.Add(new LinearAxis
                {
                    Position = AxisPosition.Left,
                    TextColor = darkBlue,
                    TitleColor = darkBlue,
                    AxisTitleDistance = 10,
                    AxislineColor = darkBlue,
                    TicklineColor = darkBlue,
                    MajorTickSize = 8,
                    TitleFontSize = 13,
                    AxislineThickness = 1.5,
                    AxislineStyle = LineStyle.Solid,
                    IsZoomEnabled = true,
                    Title = Strings.str10mmAbs
                });

                // Set the bottom axis
                model.Axes.Add(new LinearAxis
                {
                    Position = AxisPosition.Bottom,
                    TextColor = darkBlue,
                    TitleColor = darkBlue,
                    AxislineColor = darkBlue,
                    MajorTickSize = 8,
                    TicklineColor = darkBlue,
                    TitleFontSize = 13,
                    AxislineThickness = 1.5,
                    AxislineStyle = LineStyle.Solid,
                    IsZoomEnabled = true,
                    Title = DataVectorStrings.GetLongAxisTitle((AxisTypes)xAxis?.AxisUnit)
                });
            }

            // Reset so that the loop below reads each vector's own axes.
            xAxis = null;
            yAxis = null;

            // Go over all the data vectors
            if (dataVectors != null)
                for (int i = 0; i < dataVectors.Count; i++)
                {
                    var dataVector = dataVectors[i];
                    // GetXYPairs takes the vector by ref, so a copy is passed rather than the list
                    // element.
                    VectorTools.GetXYPairs(ref dataVector, out xAxis, out yAxis);

                    // With more than one vector, colours cycle through the palette by index. For
                    // example, the sixth vector (i = 5) reuses the first colour.
                    var colorsPalette = new List<OxyColor>
                    {
                        OxyColor.FromArgb(255, 76, 205, 10),
                        OxyColor.FromArgb(255, 238, 123, 0),
                        OxyColor.FromArgb(255, 246, 62, 0),
                        OxyColor.FromArgb(255, 178, 102, 255),
                        OxyColor.FromArgb(255, 204, 204, 0)
                    };

                    // Generate the line
                    var curve = new LineSeries
                    {
                        Color = dataVectors.Count > 1
                            ? colorsPalette[i % colorsPalette.Count]
                            : OxyColor.FromArgb(255, 25, 167, 254),
                        StrokeThickness = 2,
                        CanTrackerInterpolatePoints = false,
                        TrackerFormatString = "{0} " + Environment.NewLine + "{1}: {2:0.0} " + Environment.NewLine +
                                              "{3}: {4:0.00} "
                    };

                    if (includeLegend)
                    {
                        curve.Title = dataVector.Title;
                    }

                    // Empty arrays stay in place when an axis is null, so a vector with no axes
                    // adds an empty series.
                    var xData = new double[0];
                    var yData = new double[0];
                    xAxis?.GetData(out xData);
                    yAxis?.GetData(out yData);

                    // Go over the points
                    for (var p = 0; p < xData.Length; p++)
                    {
                        // Assumes yData is at least as long as xData, otherwise this index goes
                        // out of range.
                        var point = new DataPoint(xData[p], yData[p]);
                        curve.Points.Add(point);
                    }

                    // Add to plot
                    model.Series.Add(curve);
                    // Invalidates after each series so the view redraws with all the data.
                    model.InvalidatePlot(true);
                }

            return model;
        }
    }
}
