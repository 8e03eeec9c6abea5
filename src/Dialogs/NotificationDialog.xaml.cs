/*
 * Code-behind for the notification view; it only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for NotificationDialog.xaml
    /// </summary>
    public partial class NotificationDialog : UserControl
    {
        public NotificationDialog()
        {
            this.InitializeComponent();
        }
    }
}
