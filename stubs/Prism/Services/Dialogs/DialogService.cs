// Stand-in for Prism.Services.Dialogs' dialog service: shows a registered view modally in the registered dialog window.
using System;
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _container;

        public DialogService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>
        /// Creates the view registered under <paramref name="name"/>, gives it its view model unless
        /// it already has a DataContext, opens it with the parameters and shows it modally. The
        /// dialog closes when the view model asks and CanCloseDialog allows; the callback has run
        /// before this returns.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)_container.Resolve(typeof(object), name);
            if (view.DataContext == null)
            {
                view.DataContext = _container.Resolve(typeof(IDialogAware), name);
            }

            var viewModel = (IDialogAware)view.DataContext;
            var window = (IDialogWindow)_container.Resolve(typeof(IDialogWindow));
            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            CancelEventHandler closing = (s, e) => e.Cancel = !viewModel.CanCloseDialog();

            viewModel.OnDialogOpened(parameters ?? new DialogParameters());
            window.Content = view;
            window.DataContext = viewModel;
            viewModel.RequestClose += requestClose;
            window.Closing += closing;
            window.ShowDialog();

            viewModel.RequestClose -= requestClose;
            window.Closing -= closing;
            viewModel.OnDialogClosed();
            callback?.Invoke(window.Result ?? new DialogResult());
        }
    }
}
