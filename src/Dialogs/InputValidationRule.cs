/*
 * WPF validation rule that accepts only numbers strictly greater than Min, parsed in the thread's
 * current culture; a null value passes unchecked.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
namespace Pegasus.Client.Core.CommonUI.Dialogs
{
  public class InputValidationRule : ValidationRule
  {
    public double Min { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      ValidationResult result = ValidationResult.ValidResult;
      if (value == null)
      {
        return result;
      }
      double v = 0.0;
      try
      {
        // Empty text skips parsing and is tested as 0, so with Min 0 an empty box fails. A
        // non-string value throws on the cast and is reported as illegal characters.
        if (((string)value).Length > 0)
        {
          v = double.Parse((string)value);
        }
      }

      catch (Exception e)
      {
        return new ValidationResult(false, "Illegal characters or " + e.Message);
      }

      // The comparison is strict: with Min 0, "0" fails and "0.1" passes.
      if (v <= Min)
      {
        return new ValidationResult(false, "Please enter value above " + Min + ".");
      }

      return result;
    }
  }
}
