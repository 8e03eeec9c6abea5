/*
 * View model for the LC state notification popup layer.
 */
namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class LCStateNotificationDialogViewModel : CustomDialogViewModelBase
    {
        public override string PopupLayerName => nameof(LCStateNotificationDialog);
    }
}
