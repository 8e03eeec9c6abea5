/*
 * Provides a dialog window for editing an axis minimum and maximum, bound to a
 * PlotView.FormatAxisViewModel. Key and text-input filters limit what can be typed into the boxes.
 * The key and text-changed handlers parse the box text with the current culture and write either
 * the number or an error flag into the view model. Which property is written depends only on
 * whether the TextBox name contains "Min" or "Max"; a name containing both updates both. A
 * left-button press that no child handles drags the window.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pegasus.Client.Core.CommonUI
{
    /// <summary>
    ///     Interaction logic for FormatAxisView.xaml
    /// </summary>
    public partial class FormatAxisView : Window
    {
        /// <summary>
        /// Every handler casts DataContext to FormatAxisViewModel, so a view model of another type
        /// would make them throw InvalidCastException.
        /// </summary>
        public FormatAxisView(PlotView.FormatAxisViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Any key not listed below leaves keyValid false and is marked handled, so it never
            // reaches the box; this includes letters, Delete and the arrow keys.
            bool keyValid = false;
            switch (e.Key)
            {
                case Key.Back:
                    keyValid = true;
                    break;
                #region Valid numbers.
                case Key.D0:
                case Key.NumPad0:
                    keyValid = true;
                    break;
                case Key.D1:
                case Key.NumPad1:
                    keyValid = true;
                    break;
                case Key.D2:
                case Key.NumPad2:
                    keyValid = true;
                    break;
                case Key.D3:
                case Key.NumPad3:
                    keyValid = true;
                    break;
                case Key.D4:
                case Key.NumPad4:
                    keyValid = true;
                    break;
                case Key.D5:
                case Key.NumPad5:
                    keyValid = true;
                    break;
                case Key.D6:
                case Key.NumPad6:
                    keyValid = true;
                    break;
                case Key.D7:
                case Key.NumPad7:
                    keyValid = true;
                    break;
                case Key.D8:
                case Key.NumPad8:
                    keyValid = true;
                    break;
                case Key.D9:
                case Key.NumPad9:
                    keyValid = true;
                    break;

                #endregion
                case Key.Subtract:
                case Key.OemMinus:
                    keyValid = true;
                    break;
                case Key.Decimal:
                case Key.OemPeriod:
                    keyValid = true;
                    break;
                // Comma is accepted whatever the current culture's decimal separator is.
                case Key.OemComma:
                    keyValid = true;
                    break;

                // Tab and Return are accepted but also marked handled, so their default handling
                // does not run, while the parse below still runs for them.
                case Key.Tab:
                case Key.Return:
                    e.Handled = true;
                    keyValid = true;
                    break;

            }
            if (!keyValid)
            {
                e.Handled = true;
            }


            // Because this is a preview event, the text parsed is the box content before the
            // current key is applied. For example, typing "5" into "1" parses "1".
            if (e.OriginalSource is TextBox tb)
            {
                // NumberStyles.Any also admits thousands separators, currency symbols and
                // exponents. Under en-US, "1,000" parses to 1000.
                if (double.TryParse(tb.Text, System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.CurrentCulture, out var value))
                {
                    // The match is case-sensitive, so a box named "minBox" updates neither
                    // property.
                    if (tb.Name.Contains("Min"))
                    {
                        ((PlotView.FormatAxisViewModel) DataContext).ErrorMin = false;
                        ((PlotView.FormatAxisViewModel) DataContext).AxisMin = value;
                    }

                    if (tb.Name.Contains("Max"))
                    {
                        ((PlotView.FormatAxisViewModel) DataContext).AxisMax = value;
                        ((PlotView.FormatAxisViewModel) DataContext).ErrorMax = false;
                    }
                    // A successful parse returns here, which skips the call to base.OnKeyDown
                    // below.
                    return;
                }
                else
                {
                    if (tb.Name.Contains("Max"))
                    {
                        ((PlotView.FormatAxisViewModel) DataContext).ErrorMax = true;
                    }

                    if (tb.Name.Contains("Min"))
                    {
                        ((PlotView.FormatAxisViewModel) DataContext).ErrorMin = true;
                    }
                }
            }

            // Reached only when the text failed to parse or the source was not a TextBox.
            base.OnKeyDown(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Both checks must hold: the button that changed is the left one and it is now
            // pressed. DragMove is called after base, so the window moves while the button stays
            // held.
            if (e.ChangedButton == MouseButton.Left)
                if (e.LeftButton == MouseButtonState.Pressed)
                {

                    DragMove();
                }
        }

        /// <summary>
        /// Repeats the parse-and-update after the text has changed, so the view model tracks the
        /// current content. Typing "5" after "1" sets AxisMin to 15, while "" or a lone "-" fails
        /// to parse and sets the matching error flag.
        /// </summary>
        private void Tb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (e.OriginalSource is TextBox tb)
            {
                if (double.TryParse(tb.Text, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.CurrentCulture, out var value))
                {
                    if (tb.Name.Contains("Min"))
                    {
                        ((PlotView.FormatAxisViewModel)DataContext).ErrorMin = false;
                        ((PlotView.FormatAxisViewModel)DataContext).AxisMin = value;
                    }

                    if (tb.Name.Contains("Max"))
                    {
                        ((PlotView.FormatAxisViewModel)DataContext).AxisMax = value;
                        ((PlotView.FormatAxisViewModel)DataContext).ErrorMax = false;
                    }
                }
                else
                {
                    if (tb.Name.Contains("Max"))
                    {
                        ((PlotView.FormatAxisViewModel)DataContext).ErrorMax = true;
                    }

                    if (tb.Name.Contains("Min"))
                    {
                        ((PlotView.FormatAxisViewModel)DataContext).ErrorMin = true;
                    }
                }
            }
        }

        /// <summary>
        /// This validates the text as it would read after the input replaces any selection, with the
        /// current culture's decimal separator. For example, with "1.5" and the "5" selected,
        /// typing "." yields "1..", which is rejected.
        /// The pattern also accepts "" and a lone "-", so Tb_TextChanged must still cope with text
        /// that does not parse.
        /// </summary>
        private void Tb_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Escaping keeps a "." separator literal rather than matching any character. With "."
            // the pattern accepts "-12.5" and rejects "1-2" and "1.2.3".
            var regex = new Regex("^[-]?[0-9]*(" + Regex.Escape(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + ")?[0-9]*$");

            if ((sender as TextBox).SelectedText.Length > 0)
            {
                string removed = (sender as TextBox).Text.Remove((sender as TextBox).SelectionStart,
                    (sender as TextBox).SelectedText.Length); // select text.
                e.Handled = !regex.IsMatch(removed.Insert((sender as TextBox).SelectionStart, e.Text));
        }
            else
            {
                e.Handled = !regex.IsMatch((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text)); //normal text input
            }

        }
    }
}
