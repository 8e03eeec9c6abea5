/*
 * Code-behind for the save-as view. Focusing the name box selects all its text, and a left-button
 * press drags the hosting window.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for MethodSaveAsDialog.xaml
    /// </summary>
    public partial class MethodSaveAsDialog : UserControl
    {
        public MethodSaveAsDialog()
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

            // The left-button check keeps DragMove to presses of that button; a null window skips
            // the drag.
            var win = System.Windows.Window.GetWindow(this);
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
                win?.DragMove();
        }
    }
}
