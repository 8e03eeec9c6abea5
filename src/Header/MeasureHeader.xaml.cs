/*
 * Code-behind for the measurement header: one handler opens a button's context menu on a normal
 * click, and another flips the view model's pedestal setting.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Header
{
    /// <summary>
    ///     Interaction logic for MeasureHeader.xaml
    /// </summary>
    public partial class MeasureHeader
    {
        public MeasureHeader()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Anchoring the menu to the clicked button places it beside that button; marking the
            // event handled stops it from bubbling further.
            if (button?.ContextMenu != null)
            {
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }

            e.Handled = true;
        }

        private void MenuItemUsePedestal_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeasureHeaderViewModel)
            {
                ((MeasureHeaderViewModel)DataContext).IsUsePedestal = !((MeasureHeaderViewModel)DataContext).IsUsePedestal;
            }
        }
    }
}
