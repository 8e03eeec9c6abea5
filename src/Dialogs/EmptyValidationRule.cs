/*
 * WPF validation rule that rejects null, empty or whitespace-only input, for example "   ", with
 * the message "Cannot be empty"; the text of any other value passes.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	public class EmptyValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			ValidationResult result = ValidationResult.ValidResult;

			if ((value == null) ||
			    string.IsNullOrEmpty(value.ToString()) ||
			    string.IsNullOrWhiteSpace(value.ToString()))
			{
				return new ValidationResult(false, "Cannot be empty");
			}

			return result;
		}      
	}
}
