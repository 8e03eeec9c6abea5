/*
 * WPF validation rule that parses the input as a double and reports it invalid when it lies
 * outside the inclusive Min to Max range.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class FactorRangeValidationRule : ValidationRule
    {
        public float Min { get; set; }
        public float Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;
            double factor = 0;
            try
            {
                // Null or empty text keeps factor at 0, so it fails whenever Min is above 0.
                if (value != null && ((string)value).Length > 0)
                {
                    factor = double.Parse((string)value);
                }
            }
            catch (Exception e)
            {
                // Parse errors, including a non-string value failing the cast, are reported with
                // the exception's message.
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }

            if ((factor < Min) || (factor > Max))
            {
                return new ValidationResult(false,
                    "Please enter value in the range: " + Min.ToString() + " - " + Max.ToString() + ".");
            }

            return result;
        }
    }
}
