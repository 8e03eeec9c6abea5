/*
 * A draggable window that shows the text of a DisplayInfoTextDialogViewModel, which it takes as
 * its DataContext; a held left-button press moves it and Escape closes it.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Prism.Commands;
using Prism.Mvvm;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for DislayInfoTextDialog.xaml
    /// </summary>
    public partial class DisplayInfoTextDialog : Window
    {
        public DisplayInfoTextDialog(DisplayInfoTextDialogViewModel vm)
        {
            InitializeComponent();
            ViewModel = vm;
        }

        /// <summary>
        /// Stores the view model as the DataContext so the XAML bindings see it; the getter yields
        /// null if the DataContext holds another type.
        /// </summary>
        private DisplayInfoTextDialogViewModel ViewModel
        {
            get => DataContext as DisplayInfoTextDialogViewModel;
            set => DataContext = value;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // DragMove throws unless the left button is down, so the drag starts only on a left
            // press that is still held.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Preview fires before child controls handle the key, so Escape closes the window even
            // when a control inside has focus.
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
