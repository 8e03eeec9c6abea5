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
    public class MethodOverwriteConfirmationDialogViewModel : DialogViewModelBase
    {
        private List<string> _methodNameList;
        private DelegateCommand _methodNameUpdated;
        private string _methodName;
        private string _errorMessage;
        private string _importMethodPrompt;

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
                // Names are capped at 50 characters before illegal file-name characters are
                // stripped, so the result can be shorter than 50.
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

        /// <summary>
        /// Retrieves or sets the hint message information
        /// </summary>
        public string ImportMethodPrompt
        {
            get => _importMethodPrompt;
            set { SetProperty(ref _importMethodPrompt, value); }
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            parameters.TryGetValue("MethodList", out _methodNameList);

            parameters.TryGetValue("OriginalMethodName", out string methodName);
            // Names under 50 characters get a numbered " - import (n)" suffix; longer ones are
            // truncated to 50 and the user is prompted about the length.
            if (methodName.Length < 50)
            {
                ImportMethodPrompt = Strings.ImportMethodExistsPrompt;
                MethodName = AutoMethodName(methodName);
            }
            else
            {
                ImportMethodPrompt = Strings.ImportMethodLengPrompt;
                MethodName = methodName.Substring(0, 50);
            }
            // The OK button state is refreshed once the initial name and the list of names are
            // both known.
            CloseDialogCommand.RaiseCanExecuteChanged();
        }

        protected override bool CanExecuteCloseDialog(string parameter)
        {
            // Cancel paths are always allowed; only confirming requires a valid name.
            if (parameter == "false" || parameter == "Cancel")
                return true;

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

            // Comparison ignores case, so "True" and "true" both confirm.
            if (parameter?.ToLower() == bool.TrueString.ToLower())
            {
                result = new DialogResult(ButtonResult.OK);
                result.Parameters.Add("MethodName", MethodName);
                // This dialog always reports a new name, never an overwrite.
                result.Parameters.Add("IsOverwrite", false);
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
            var standard = " - import ({0})";
            // Tries "Name - import (1)" up to "(999)" and returns the first free one.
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

            // Fallback: the last 20 hex characters of a GUID, as in "Name - 0123456789abcdef0123".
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
                // The name is trimmed before the lookup, so "A " clashes with "A"; the check is
                // case-sensitive.
                if (_methodNameList.Contains(methodName?.Trim()))
                {
                    ErrorMessage = "\"" + methodName + "\" " + Strings.MethodNameAlreadyExist;
                    return false;
                }
            }

            // Null or empty names are rejected after the clash check.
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
