using CommonServiceLocator;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using Pegasus.Client.Core.Infrastructure.Events;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Base for Prism dialogs. Passing "true" or "false" to the close command gives OK or Cancel,
    /// and dialogs can also be closed by name through DialogCloseEvent.
    /// </summary>
    public class DialogViewModelBase : BindableBase, IDialogAware
    {
        private DelegateCommand<string> _closeDialogCommand;
        public DelegateCommand<string> CloseDialogCommand =>
            _closeDialogCommand ?? (_closeDialogCommand = new DelegateCommand<string>(CloseDialog, CanExecuteCloseDialog));

        private string _title;
        protected IEventAggregator EventAggregator;

        /// <summary>
        /// Null unless overridden, so a dialog without a name only matches a close event sent with
        /// a null name.
        /// </summary>
        public virtual string DialogName { get; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private string _message;

        public DialogViewModelBase()
        {
            EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        /// <summary>
        /// Custom Handling Dialog Close Event and close itself
        /// </summary>
        /// <param name="name">Name of this dialog to be handled</param>
        private void HandleDialogCloseEvent(string name)
        {
            if (DialogName == name)
            {
                // The event can be published from any thread, so closing is marshalled to the UI
                // thread. The "true" means a close by name reports OK.
                Application.Current.Dispatcher?.Invoke(() => CloseDialog("true"));
            }
        }        

        #region Region IDialogAware

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public string IconSource { get; set; }
       
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Raises the request to close the dialog.
        /// </summary>
        /// <param name="parameter">The return value indicating the ButtonResult returned</param>
        protected virtual void CloseDialog(string parameter)
        {
            // Unsubscribe Closing dialog event before closing dialog
            EventAggregator.GetEvent<DialogCloseEvent>().Unsubscribe(HandleDialogCloseEvent);
            // The subscription is removed first, so a repeated close-by-name cannot close this
            // instance again after it has closed.
            RequestClose?.Invoke(CreateResult(parameter));
        }
        /// <summary>
        /// Creates the dialog result given the path parameter
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected virtual DialogResult CreateResult(string parameter)
        {
            var result = ButtonResult.None;

            // Case-insensitive. Any other value, or null, gives ButtonResult.None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            return new DialogResult(result);
        }
        #endregion        

        #region Interface Methods
        /// <summary>
        /// Called to determine whether the dialog can close using the close command.
        /// </summary>
        /// <param name="parameter">The close command's parameter.</param>
        protected virtual bool CanExecuteCloseDialog(string parameter) => true;

        /// <summary>
        /// Called to determine whether the dialog can close
        /// </summary>
        /// <returns></returns>
        public virtual bool CanCloseDialog() => true;

        /// <summary>
        /// Called when the dialog is closed.
        /// </summary>
        public virtual void OnDialogClosed()
        {
        }

        /// <summary>
        /// Called when the dialog is opened
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // Subscribes on every open. Overrides must call the base, or closing by name will not
            // work.
            EventAggregator.GetEvent<DialogCloseEvent>().Subscribe(HandleDialogCloseEvent);
        }

        #endregion
    }
}
