/*
 * A WPF binding validation rule for numeric fields. It accepts null, or a non-empty string that
 * parses as a double and is not below Min. Empty text, unparsable text and values under Min each
 * fail with a message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{

    public class DyeEditorParamInputValidationRule : ValidationRule
    {
        /// <summary>
        /// Min defaults to 0, so negative numbers fail unless the binding sets another Min.
        /// </summary>
        public double Min { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;
            if (value == null)
            {
                return result;
            }
            double doubleValue = 0;
            try
            {
                // A value that is not a string makes this cast throw, and the catch below reports
                // it as illegal characters. Double.Parse uses the current culture, not the
                // cultureInfo argument.
                if (((string)value).Length > 0)
                    doubleValue = Double.Parse((String)value);
                else
                {
                    return new ValidationResult(false, "Cannot be empty");
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }
            // The comparison is strict: with Min 0.5, "0.5" passes and "0.4" fails.
            if (doubleValue < Min)
            {
                return new ValidationResult(false, $"Please enter value above {Min}.");
            }
            return result;
        }
    }
}
