/*
 * Dialog for editing a numeric custom factor. It shows the incoming "Factor" with two decimals,
 * keeps Done from running until the text parses as a float, and returns the value rounded to two
 * places.
 */
using Prism.Services.Dialogs;
using System;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class CustomFactorSetupDialogViewModel : DialogViewModelBase
    {
        private string _customFactor;
        public string CustomFactor
        {
            get => _customFactor; 
            set
            {
                // Only a real change updates the field and rechecks whether the close command can
                // run.
                if (value != _customFactor)
                {
                    SetProperty(ref _customFactor, value);
                    CloseDialogCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public CustomFactorSetupDialogViewModel()
        {
            Title = Strings.CustomFactorSetup;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // A missing parameter leaves factor at 0, which is shown as "0.00". The N2 format also
            // adds group separators, so 1234.5 becomes "1,234.50" under en-US.
            parameters.TryGetValue("Factor", out float factor);
            CustomFactor = factor.ToString("N2");
        }

        protected override bool CanExecuteCloseDialog(string parameter)
        {
            // Done needs a number in the box; empty or other text is refused.
            return parameter?.ToLower() != "done" || float.TryParse(CustomFactor, out _);
        }

        protected override DialogResult CreateResult(string parameter)
        {
            var result = new DialogResult();
            if (parameter?.ToLower() == "done")
            {
                result = new DialogResult(ButtonResult.OK);
                // Math.Round returns a double, so the parameter is stored as a double; "1.236"
                // becomes 1.24.
                result.Parameters.Add("Factor", Math.Round(float.Parse(CustomFactor), 2));
            }
            else if (parameter?.ToLower() == "cancel")
            {
                result = new DialogResult(ButtonResult.Cancel);
            }

            // Parameters other than done or cancel return the empty DialogResult created above.
            return result;
        }
    }
}
