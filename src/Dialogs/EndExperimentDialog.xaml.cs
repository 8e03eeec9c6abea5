/*
 * A user control for ending an experiment, with its layout in XAML; a held left-button press on it
 * drags the window that hosts it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pegasus.Client.Core.Infrastructure.Models;
using System.Diagnostics.CodeAnalysis;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for EndExperimentDialog.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class EndExperimentDialog : UserControl
    {
        public EndExperimentDialog()
        {
            InitializeComponent();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // GetWindow returns null when the control is not hosted in a window, so the drag call
            // below is null-conditional.
            var w = Window.GetWindow(this);

            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
            {
                w?.DragMove();
            }
        }
    }
}
