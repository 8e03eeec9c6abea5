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
            // A missing, null or empty value keeps what a derived constructor set.
            parameters.TryGetValue("Title", out string title);
            parameters.TryGetValue("Message", out string message);
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }
            if (!string.IsNullOrEmpty(message))
            {
                Message = message;
            }
        }
    }
}
