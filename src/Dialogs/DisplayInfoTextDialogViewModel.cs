/*
 * Holds the text shown by DisplayInfoTextDialog and a command that opens that window modally, with
 * this view model as its data context.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Diagnostics.CodeAnalysis;
using System.Windows;


namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class DisplayInfoTextDialogViewModel : BindableBase
    {
        private DisplayInfoTextDialog _view;
        public DisplayInfoTextDialogViewModel()
        {
            DisplayInfoTextDialogCommand = new DelegateCommand(this.DisplayInfoTextDialog);
        }

        private string _textToDisplay = string.Empty;
        public DelegateCommand DisplayInfoTextDialogCommand { get; }

        /// <summary>
        /// ShowDialog blocks until the window closes; each run builds a new window and replaces the
        /// stored reference.
        /// </summary>
        private void DisplayInfoTextDialog()
        {            
            _view = new DisplayInfoTextDialog(this);
            _view.Topmost = false;
            // Owner ties the dialog to the main window so it stays in front of it and is minimized
            // with it.
            _view.Owner = Application.Current.MainWindow;
            _view.ShowDialog();
        }

        public string TextToDisplay
        {
            get => _textToDisplay;
            set
            {
                SetProperty(ref _textToDisplay, value);
                // SetProperty has already raised this notification.
                RaisePropertyChanged(nameof(TextToDisplay));
            }
        }
    }
}
