/*
 * Code-behind for a WPF user control that filters typed characters in its text boxes. Each preview
 * handler builds the text the box would hold with the typed input inserted at the caret, and
 * cancels the input when that text fails a pattern. One handler allows decimals using the current
 * culture's separator; the other allows whole numbers only.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for DyeCreateEditDialog.xaml
    /// </summary>
    public partial class DyeCreateEditDialog : UserControl
    {
        public DyeCreateEditDialog()
        {
            InitializeComponent();
        }

        private void Input_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string separator = Regex.Escape(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // With "." as the separator, "", "0", "0.", "0.25", "12", "12." and "12.5" all match.
            // "05", "00" and "-1" fail, because a leading zero may only be followed by the
            // separator.
            Regex regex = new Regex(@"^0{0,1}$|^0[" + separator + @"][0-9]*$|^[1-9][0-9]*[" + separator + @"]{0,1}[0-9]*$");
            // Setting Handled to true drops the typed characters before they reach the box, so the
            // box keeps its previous text.
            e.Handled = !regex.IsMatch((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }
        private void InputInt_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"^0{0,1}$|^[1-9][0-9]*$");
            e.Handled = !regex.IsMatch((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }
    }
}
