/*
 * WPF user control whose constructor only loads its XAML; registered as a dialog.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public partial class LoadDataViewerDatabaseConfirmation : UserControl
    {
        public LoadDataViewerDatabaseConfirmation()
        {
            InitializeComponent();
        }
    }
}
