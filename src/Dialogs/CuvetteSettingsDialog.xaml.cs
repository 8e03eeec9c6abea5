/*
 * WPF user control whose constructor only loads its XAML; registered as dialog.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public partial class CuvetteSettingsDialog : UserControl
    {
        public CuvetteSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
