/*
 * A WPF window bound to a BaseReportTemplateViewModel that previews a report in
 * PrintDocumentViewer. Users can reorder report columns by dragging items in
 * ColumnSelectionListView, toggle extra columns and change the zoom or the number of pages shown
 * across. A drag starts in s_PreviewMouseMove, which passes the item's DataContext as the drag
 * data. ColumnSelection_Drop reads that data back as a ReportColumnValue, moves it within
 * viewModel.Columns and then calls RefreshContent. The page-count combo box is reset to its first
 * entry after fit-width or full-page commands.
 */
using Pegasus.Client.Core.Domain.Interfaces;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pegasus.Client.Core.CommonUI.Report
{
    /// <summary>
    /// Interaction logic for ReportTemplateView.xaml
    /// </summary>
    public partial class ReportTemplateView : Window
    {
        public ReportTemplateView(BaseReportTemplateViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            // If the minimum size is larger than the screen's work area, it is cut to 80% of the
            // work area, so a 1280-wide work area with a MinWidth of 1400 gives a MinWidth of
            // 1024.
            if (MinWidth > SystemParameters.WorkArea.Width)
            {
                MinWidth = SystemParameters.WorkArea.Width * 0.8;
            }

            if (MinHeight > SystemParameters.WorkArea.Height)
            {
                MinHeight = SystemParameters.WorkArea.Height * 0.8;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Because this is the tunnelling preview event, Escape closes the window before any
            // focused child control can handle the key.
            if (e.Key == Key.Escape)
                Close();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // DragMove throws unless the left button is down, so both conditions are checked
            // before calling it.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void s_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is ListViewItem && e.LeftButton == MouseButtonState.Pressed)
            {
                //Determine whether the mouse is selected on ListViewItem or sub
                // Elements of ListViewItem (because some ListViewItem controls are made up of multiple elements)
                if (e.OriginalSource is ListViewItem || e.OriginalSource is TextBlock)
                {
                    // The sender was already checked to be a ListViewItem, so this cast is not
                    // null.
                    var draggedItem = sender as ListViewItem;

                    // Drag, pass in the data of ListViewItem, dragging mode
                    DragDrop.DoDragDrop(draggedItem, draggedItem.DataContext, DragDropEffects.Move);
                    // Set the ListViewItem to be selected after being dragged
                    draggedItem.IsSelected = true;
                }
            }
        }

        private void ColumnSelection_Drop(object sender, DragEventArgs e)
        {
            // Get the ListViewItem that is being dragged
            var sourceItem = e.Data.GetData(typeof(ReportColumnValue)) as ReportColumnValue;
            // Which ListViewItem is the target to be dragged
            var targetItem = (sender as ListBoxItem).DataContext as ReportColumnValue;

            // Get the corresponding subscript
            int sourceIndex = ColumnSelectionListView.Items.IndexOf(sourceItem);
            // These indexes come from the list view's items but are used on viewModel.Columns, so
            // the two collections must be in the same order.
            int targetIndex = ColumnSelectionListView.Items.IndexOf(targetItem);

            if (this.DataContext is BaseReportTemplateViewModel viewModel)
            {
                if (sourceIndex < targetIndex)
                {
                    // Inserting before removing moves the item to just after the target. With
                    // [A,B,C,D,E], source 1 and target 3: the insert gives [A,B,C,D,B,E] and the
                    // removal at 1 gives [A,C,D,B,E].
                    viewModel.Columns.Insert(targetIndex + 1, sourceItem);
                    viewModel.Columns.RemoveAt(sourceIndex);
                }
                else
                {
                    // When moving up, the insert shifts the original item one place to the right.
                    // With source 3 and target 1, D is inserted at 1 and the old D, now at 4, is
                    // removed, giving [A,D,B,C,E].
                    int removeIndex = sourceIndex + 1;
                    if (viewModel.Columns.Count + 1 > removeIndex)
                    {
                        viewModel.Columns.Insert(targetIndex, sourceItem);
                        viewModel.Columns.RemoveAt(removeIndex);
                    }
                }

                viewModel.RefreshContent();
            }
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is BaseReportTemplateViewModel viewModel)
            {
                // These two calls run for any sender. Only the box named "ChkBox" then clears or
                // expands extra columns, and sender must be a CheckBox or the cast throws.
                viewModel.CopyExtraColumns();
                viewModel.RefreshContent();

                if (((CheckBox)sender).Name == "ChkBox")
                {
                    if (!viewModel.ShowExtraColumns)
                    {
                        foreach (var item in ColumnSelectionListView.Items)
                        {
                            if (((ReportColumnValue)item).ExtraColumns.Count > 0)
                            {
                                ((ReportColumnValue)item).ExtraColumns.Clear();
                            }
                        }

                        viewModel.RefreshContent();
                    }
                    else
                    {
                        viewModel.ShowMoreColumns();                        
                        viewModel.RefreshContent();
                    }
                }
            }
        }

        private void ComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!(sender is ComboBox)) return;
            // The selected index is zero-based, so index 2 asks for three pages across.
            var index = ((ComboBox)sender).SelectedIndex + 1;//the actually number
            // With no selection (-1), the viewer is left unchanged.
            if (((ComboBox)sender).SelectedIndex == -1 || index == ((ComboBox)sender).SelectedIndex) return;
            PrintDocumentViewer.FitToMaxPagesAcross(index);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn)) return;
            // The fit commands break out of the switch so the combo box is reset below. The zoom
            // commands and unknown buttons return early, leaving the combo box selection as it
            // was.
            switch (btn.Name)
            {
                case "btnFitWidth":
                    PrintDocumentViewer.FitToWidth();
                    break;

                case "btnFullPage":
                    PrintDocumentViewer.FitToMaxPagesAcross(1);
                    break;

                case "btnZoomIn":
                    PrintDocumentViewer.IncreaseZoom();
                    return;

                case "btnZoomOut":
                    PrintDocumentViewer.DecreaseZoom();
                    return;
                default:
                    return;
            }

            if (cbbSelectMaxPages.SelectedIndex != 0)
            {
                cbbSelectMaxPages.SelectedIndex = 0;
            }
        }

        private void PrintDocumentViewer_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (PrintDocumentViewer.PageCount > 0)
            {
                // Selects the first entry, which ComboBox_OnDropDownClosed would map to one page
                // across.
                cbbSelectMaxPages.SelectedIndex = 0;
            }
        }

        private void ReportTemplateView_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
