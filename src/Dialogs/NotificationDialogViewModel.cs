using Prism.Services.Dialogs;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// One-button dialog showing the "Title" and "Message" parameters; closing reports OK or
    /// Cancel through the base close command.
    /// </summary>
    public class NotificationDialogViewModel : DialogViewModelBase
    {
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // A missing or null value keeps what a derived constructor set.
            parameters.TryGetValue("Title", out string title);
            parameters.TryGetValue("Message", out string message);
            if (title != null)
                Title = title;
            if (message != null)
                Message = message;
        }
    }
}
