/*
 * Code-behind for the end-experiment sign dialog view; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for EndExperimentWithSignDialog.xaml
    /// </summary>
    public partial class EndExperimentWithSignDialog : UserControl
    {
        public EndExperimentWithSignDialog()
        {
            InitializeComponent();
        }
    }
}
