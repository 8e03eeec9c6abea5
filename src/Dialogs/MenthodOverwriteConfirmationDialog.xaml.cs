/*
 * Code-behind for the method name view. Focusing the name box selects its text so typing replaces
 * it, and a left-button press on the control drags the window that hosts it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for MethodOverwriteConfirmationDialog.xaml
    /// </summary>
    public partial class MethodOverwriteConfirmationDialog : UserControl
    {
        public MethodOverwriteConfirmationDialog()
        {
            this.InitializeComponent();
        }

        private void TxtMethodName_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;
            txtBox.SelectAll();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            var win = System.Windows.Window.GetWindow(this);
            // DragMove works only while the left button is down; win is null when the control is
            // not inside a window.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
                win?.DragMove();
        }
    }
}
