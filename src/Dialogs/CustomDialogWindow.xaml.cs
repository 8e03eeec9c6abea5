/*
 * Prism dialog host window that loads its XAML and carries the IDialogResult required by the
 * IDialogWindow contract.
 */
using Prism.Services.Dialogs;
using System.Windows;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for CustomDialogWindow.xaml
    /// </summary>
    public partial class CustomDialogWindow : Window, IDialogWindow
    {
        public CustomDialogWindow()
        {
            InitializeComponent();
        }

        public IDialogResult Result { get; set; }
    }
}
