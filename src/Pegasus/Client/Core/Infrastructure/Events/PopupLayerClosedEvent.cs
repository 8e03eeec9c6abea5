/*
 * Declares two Prism pub/sub events, one carrying a string and the other a
 * CustomDialogViewModelBase.
 */
using Pegasus.Client.Core.CommonUI.Dialogs;
using Prism.Events;

namespace Pegasus.Client.Core.Infrastructure.Events
{
    public class PopupLayerCloseEvent : PubSubEvent<string>
    {
    }

    public class PopupLayerRequestEvent : PubSubEvent<CustomDialogViewModelBase>
    {
    }
}
