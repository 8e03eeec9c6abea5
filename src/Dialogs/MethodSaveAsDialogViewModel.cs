using System;
using System.Collections.Generic;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Common.Utilities;
using Pegasus.Client.Core.Resources.Localization;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// ViewModel for the method name dialog.
    /// </summary>
    public class MethodSaveAsDialogViewModel : DialogViewModelBase
    {
        private List<string> _methodNameList;
        private DelegateCommand _methodNameUpdated;
        private string _methodName;
        private string _errorMessage;
        private bool _dialogOpened;

        /// <summary>
        /// Command to re-validate the method name.
        /// </summary>
        public DelegateCommand MethodNameUpdated => _methodNameUpdated ?? (_methodNameUpdated = new DelegateCommand(ExecuteMethodNameUpdated));

        /// <summary>
        /// Retrieves or sets the method name.
        /// </summary>
        public string MethodName
        {
            get => _methodName;
            set
            {
                var truncatedName = value.Length > 50 ? value.Substring(0, 50) : value;
                _methodName = FilePathSanitizer.RemoveIllegalCharFromFileName(truncatedName);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Retrieves or sets the error message if there is a name conflict.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set { SetProperty(ref _errorMessage, value); }
        }

        public bool DialogOpened
        {
            get => _dialogOpened;
            set { SetProperty(ref _dialogOpened, value); }
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            parameters.TryGetValue("MethodList", out _methodNameList);
            parameters.TryGetValue("OriginalMethodName", out string methodName);
            // Always suggests a " - copy (n)" name, even if the original does not clash.
            MethodName = AutoMethodName(methodName);

            CloseDialogCommand.RaiseCanExecuteChanged();
            // Raised last, after the suggested name and button state are set.
            DialogOpened = true;
        }

        protected override bool CanExecuteCloseDialog(string parameter)
        {
            if (parameter == "false" || parameter == "Cancel")
                return true;

            // Validation also sets ErrorMessage, so re-evaluating the OK button refreshes the
            // shown error.
            return ValidateMethodName(MethodName);
        }

        /// <summary>
        /// Creates the dialog result from the user control. Only returns 'OK' for OK button.
        /// </summary>
        /// <param name="parameter">The command parameter passed into the ViewModel.</param>
        /// <returns>The dialog result with the result context returned as part of the result parameters.</returns>
        protected override DialogResult CreateResult(string parameter)
        {
            var result = new DialogResult();

            if (parameter?.ToLower() == bool.TrueString.ToLower())
            {
                result = new DialogResult(ButtonResult.OK);
                result.Parameters.Add("MethodName", MethodName);
            }
            else if (parameter?.ToLower() == bool.FalseString.ToLower())
            {
                result = new DialogResult(ButtonResult.Cancel);
            }

            return result;
        }

        /// <summary>
        /// Automatically generate methodName when conflict 
        /// </summary>
        /// <param name="originalMethodName">The method of data selected by the user</param>
        /// <returns>The result of MethodName</returns>
        private string AutoMethodName(string originalMethodName)
        {
            var standard = " - copy ({0})";
            // Tries "Name - copy (1)" up to "(999)" and returns the first name not in the list.
            for (var i = 1; i < 1000; i++)
            {
                var suffix = string.Format(standard, i);
                // The original is shortened so the numbered suffix fits MethodName's 50 characters.
                var currentMethodName = originalMethodName.Substring(0, Math.Min(originalMethodName.Length, 50 - suffix.Length)) + suffix;
                if (ValidateMethodName(currentMethodName))
                {
                    return currentMethodName;
                }
            }

            // Fallback when all 999 are taken: the last 20 hex characters of a GUID.
            return originalMethodName + " - " + Guid.NewGuid().ToString("N").Substring(12);
        }

        /// <summary>
        /// Check whether MethodName is correct
        /// </summary>
        /// <param name="methodName">The name of method entered by the user</param>
        /// <returns>Returns the result</returns>
        private bool ValidateMethodName(string methodName)
        {
            if (_methodNameList != null)
            {
                // The name is trimmed before the lookup, and the match is case-sensitive.
                if (_methodNameList.Contains(methodName?.Trim()))
                {
                    ErrorMessage = "\"" + methodName + "\" " + Strings.MethodNameAlreadyExist;
                    return false;
                }
            }

            if (string.IsNullOrEmpty(methodName))
            {
                ErrorMessage = "\"" + methodName + "\" " + Strings.InvalidMethodName;
                return false;
            }

            ErrorMessage = "";
            return true;
        }

        /// <summary>
        /// Validate method name and update the dialog to indicate the method name is valid.
        /// </summary>
        private void ExecuteMethodNameUpdated()
        {
            CloseDialogCommand.RaiseCanExecuteChanged();
        }
    }
}
