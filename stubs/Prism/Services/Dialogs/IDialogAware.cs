// Stand-in for Prism.Services.Dialogs' IDialogAware (a dialog's view model) and IDialogWindow (its host window).
using System;
using System.ComponentModel;

namespace Prism.Services.Dialogs
{
    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>The members a WPF Window already has, plus the result; typed without WPF types.</summary>
    public interface IDialogWindow
    {
        object Content { get; set; }

        object DataContext { get; set; }

        IDialogResult Result { get; set; }

        event CancelEventHandler Closing;

        bool? ShowDialog();

        void Close();
    }
}
