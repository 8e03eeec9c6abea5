/*
 * Notification dialog view model that differs only by showing the localized confirmation title.
 */
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class ConfirmationDialogViewModel : NotificationDialogViewModel
    {
        public ConfirmationDialogViewModel()
        {
            Title = Strings.Confirmation;
        }
    }
}
