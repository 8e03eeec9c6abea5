/*
 * Code-behind for the end-experiment print/export dialog view; it only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for EndExperimentWithPrintExportDialog.xaml
    /// </summary>
    public partial class EndExperimentWithPrintExportDialog : UserControl
    {
        public EndExperimentWithPrintExportDialog()
        {
            InitializeComponent();
        }
    }
}
