/*
 * WPF user control whose constructor only loads its XAML; registered for navigation.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public partial class SelfCheckDialog : UserControl
    {
        public SelfCheckDialog()
        {
            InitializeComponent();
        }
    }
}
