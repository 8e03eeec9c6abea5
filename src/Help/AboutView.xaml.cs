/*
 * Window for the About dialog, bound to a given AboutViewModel, that closes on Escape and can be
 * moved by dragging with the left mouse button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pegasus.Client.Core.CommonUI.About;
using Pegasus.Client.Core.Infrastructure;
using System.Diagnostics.CodeAnalysis;

namespace Pegasus.Client.Core.CommonUI.Help
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class AboutView : Window
    {
        public AboutView(AboutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// The preview event runs before child controls see the key, so Escape closes the window
        /// even when a control has focus.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // DragMove needs the left button to be down, hence both checks.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
