/*
 * Code-behind for the confirmation dialog view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public partial class ConfirmationDialog : UserControl
    {
        public ConfirmationDialog()
        {
            InitializeComponent();
        }
    }
}
