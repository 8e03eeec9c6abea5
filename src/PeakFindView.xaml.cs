using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pegasus.Client.Core.CommonUI
{
    /// <summary>
    /// Interaction logic for PeakFindView.xaml
    /// </summary>
    public partial class PeakFindView : Window
    {
        public PeakFindView(PlotView.PeakFindViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel; 
        }

        /// <summary>
        /// The base handler runs first, so other handlers still see Escape before the window
        /// closes.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.ChangedButton == MouseButton.Left)
                if (e.LeftButton == MouseButtonState.Pressed)
                {

                    DragMove();
                }
        }


        /// <summary>
        /// The rules are: a digit, the current culture's decimal separator only while none is
        /// present, and a "-" only at caret 0
        /// while none is present. Only the last character of the input is checked for being a
        /// digit.
        /// </summary>
        private void DecimalTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool begingWithPeriod = false;
            TextBox textBox = (TextBox)sender;
            var separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (e.Text == separator && !textBox.Text.Contains(separator))
            {
                begingWithPeriod = true;
            }

            bool begingWithMinus = false;
            if (e.Text == "-" && !textBox.Text.Contains("-") && textBox.CaretIndex == 0)
            {
                begingWithMinus = true;
            }

            // Only allow user to enter numbers,  one decimal separator and a "-" sign at the beginning
            if (!(Char.IsDigit(e.Text, e.Text.Length - 1) || begingWithPeriod || begingWithMinus))
            {
                e.Handled = true;
            }
        }

    }
}
