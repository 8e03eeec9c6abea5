/*
 * Hosts a plot and forwards its preview mouse events to a PlotView.SpectralView data context, with
 * positions taken relative to the element named PlotView, and marks them handled. Its visibility
 * is bound two-way to the context's IsVisible. If the data context is any other type, events pass
 * through untouched.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Prism.Events;
using OxyPlot;

namespace Pegasus.Client.Core.CommonUI
{
    public partial class SpectralDataView : UserControl
    {
        #region Constructors
        public SpectralDataView()
        {
            InitializeComponent();

            // With no Source, the path resolves against DataContext. The converter maps false to
            // Collapsed and, writing back, maps Visible to true.
            var visibility = new Binding("IsVisible")
            {
                Mode = BindingMode.TwoWay,
                Converter = new BooleanToVisibilityConverter()
            };
            SetBinding(VisibilityProperty, visibility);
        }
        #endregion

        #region Private Members
        private void Plot_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.DataContext is PlotView.SpectralView view)
            {
                var mouse = e.GetPosition(PlotView);
                view.OnMouseMove(sender, new ScreenPoint(mouse.X, mouse.Y));
                e.Handled = true;
            }
        }

        private void Plot_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is PlotView.SpectralView view)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // On a double-click the first press goes to OnMouseDown and the second to
                    // OnDoubleClick, while both releases still reach OnMouseUp.
                    if (e.ClickCount == 2)
                    {
                        view.OnDoubleClick();
                    }
                    else
                    {
                        var mouse = e.GetPosition(PlotView);
                        view.OnMouseDown(sender, new ScreenPoint(mouse.X, mouse.Y));
                    }
                }

                if (e.ChangedButton == MouseButton.Right)
                {
                    if (Grid.ContextMenu != null)
                    {
                        Grid.ContextMenu.IsOpen = true;
                    }
                }
                // Every button is marked handled, including the middle one, which is not forwarded
                // anywhere.
                e.Handled = true;
            }
        }

        private void Plot_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is PlotView.SpectralView view)
            {
                var mouse = e.GetPosition(PlotView);
                view.OnMouseUp(sender, new ScreenPoint(mouse.X, mouse.Y));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Copies the grid's DataContext onto the menu each time it opens, so the menu's bindings
        /// resolve against the same object as the grid.
        /// </summary>
        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            (sender as ContextMenu).DataContext = Grid.DataContext;
        }
        #endregion
    }
}
