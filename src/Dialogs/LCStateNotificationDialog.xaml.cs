/*
 * WPF user control whose constructor only loads its XAML; registered for region navigation.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public partial class LCStateNotificationDialog : UserControl
    {
        public LCStateNotificationDialog()
        {
            InitializeComponent();
        }
    }
}
