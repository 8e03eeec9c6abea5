/*
 * Validation rule that refuses a name already listed in Params.Data. Data is a comma-separated
 * list held in a DependencyObject so that it can take a binding. Params must be set.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	public class UniqueNameValidationRule : ValidationRule
	{
		public ValidationParams Params { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			ValidationResult result = ValidationResult.ValidResult;

			var unUseableNames = Params.Data?.Split(',').ToList();
			if (unUseableNames != null && unUseableNames.Any())
			{
				// Only the input is trimmed, and matching is exact and case-sensitive. With Data
				// "A, B", " A " is refused but "B" passes, since the list entry is " B".
				if (unUseableNames.Contains(((string)value)?.Trim()))
				{
					return new ValidationResult(false, "The same name already exists.");
				}
			}

			return result;
		}
	}

	public class ValidationParams : DependencyObject
	{ 
			public static readonly DependencyProperty DataProperty = 
				DependencyProperty.Register("Data", typeof(string), typeof(ValidationParams), new FrameworkPropertyMetadata(null));

			public string Data
			{
				get
				{
					return (string)this.GetValue(DataProperty);
				}
				set
				{
					SetValue(DataProperty, value);
				}
			}
	}
}
