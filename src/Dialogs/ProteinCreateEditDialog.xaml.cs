/*
 * Holds the protein create/edit dialog. Its code-behind filters keystrokes in the numeric boxes.
 * Its view model takes a ProteinType and shows either the molar values (Epsilon1000 and MWkda) or
 * ExtCoeff as two-decimal text. Each numeric setter asks the close command to re-query CanExecute.
 * On Done the typed numbers are written back into that same ProteinType object, which is returned
 * with Modified set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using Pegasus.Client.Core.ViewObjects;
using Prism.Ioc;
using Prism.Services.Dialogs;


namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	/// <summary>
	/// ProteinCreateEditWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ProteinCreateEditDialog : UserControl
	{
		public ProteinCreateEditDialog()
		{
			InitializeComponent();
		}

		//input filtering
		private void Input_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Accepts an empty string, digits with at most one decimal separator of the current
			// culture, or a leading separator; under en-US "1.5" and ".5" pass, "1.2.3" and "-1" do not.
			string separator = Regex.Escape(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			Regex regex = new Regex("^[" + separator + "][0-9]+$|^[0-9]*[" + separator + "]{0,1}[0-9]*$");
			// The candidate text is the box's current text with the typed characters inserted at
			// the caret. Setting Handled to true drops the keystroke when that text fails the
			// pattern.
			e.Handled = !regex.IsMatch((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
		}
  }

	public class ProteinCreateEditDialogViewModel : DialogViewModelBase
	{
		private ProteinType _proteinType;
		/// <summary>
		/// Numeric fields are held as strings so that partial input from the box can be stored and
		/// checked before it is a number.
		/// </summary>
		private string _epsilon1000;
		private string _mWkda;
		private string _extCoeff;
		private bool _isCreating;
		/// <summary>
		/// Names arrive as a list and are kept comma-joined, the same form UniqueNameValidationRule
		/// splits.
		/// </summary>
		private string _names;

		public ProteinType ProteinType
		{
			get => _proteinType;
			set
			{
				if (value != _proteinType)
				{
					_proteinType = value;
					RaisePropertyChanged(nameof(ProteinType));
				}
			}
		}

		public string Epsilon1000
		{
			get => _epsilon1000;
			set
			{
				if (_epsilon1000 != value)
				{
					_epsilon1000 = value;
					RaisePropertyChanged(nameof(Epsilon1000));
					CloseDialogCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public string MWkda
		{
			get => _mWkda;
			set
			{
				if (_mWkda != value)
				{
					_mWkda = value;
					RaisePropertyChanged(nameof(MWkda));
					CloseDialogCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public string ExtCoeff
		{
			get => _extCoeff;
			set
			{
				if (_extCoeff != value)
				{
					_extCoeff = value;
					RaisePropertyChanged(nameof(ExtCoeff));
					CloseDialogCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public bool IsCreating
		{
			get => _isCreating;
			set
			{
				if (value != _isCreating)
				{
					_isCreating = value;
					RaisePropertyChanged(nameof(IsCreating));
				}
			}
		}

		public string Names
		{
			get => _names;
			set
			{
				if (value != _names)
				{
					_names = value;
					RaisePropertyChanged(nameof(Names));
				}
			}
		}
		public override void OnDialogOpened(IDialogParameters parameters)
		{
			base.OnDialogOpened(parameters);
			// A ProteinType and a Names list are both required. Without the first, the property
			// reads below throw on null; without the second, string.Join throws.
			parameters.TryGetValue("ProteinType", out ProteinType proteinType);
			ProteinType = proteinType;
			parameters.TryGetValue("Operate", out string operate);
			// Any Operate value other than "Create", including none, is treated as editing.
			Title = operate == "Create"
				? Client.Core.Resources.Localization.Strings.strAddNewProtein
				: Client.Core.Resources.Localization.Strings.strEditProtein;

			parameters.TryGetValue("Names", out List<string> names);
			Names = string.Join(",", names);

			IsCreating = operate == "Create";
			// F2 gives two decimals in the current culture, e.g. 1.5 shows as "1.50" under en-US;
			// a null value leaves the field empty. Because Done parses this text, a stored 1.234
			// is saved back as 1.23 unless the user retypes it.
			Epsilon1000 = proteinType.Epsilon1000?.ToString("F2");
			MWkda = proteinType.MWkda?.ToString("F2");
			ExtCoeff = proteinType.ExtCoeff?.ToString("F2");
		}

		protected override bool CanExecuteCloseDialog(string parameter)
		{
			// Done needs a number in each field of the chosen kind; empty or separator-only text is refused.
			return parameter?.ToLower() != "done" || (ProteinType?.IsMolar == true
				? double.TryParse(Epsilon1000, out _) && double.TryParse(MWkda, out _)
				: double.TryParse(ExtCoeff, out _));
		}

		protected override DialogResult CreateResult(string parameter)
		{
			DialogResult result = new DialogResult();
			// The comparison ignores case. Any other parameter returns a result with the default
			// button value and no parameters.
			if (parameter?.ToLower() == "done")
			{
				if (ProteinType.IsMolar)
				{
					// All three are read in the current culture they are shown in; CanExecuteCloseDialog
					// refuses Done until those of the chosen kind parse.
					double.TryParse(Epsilon1000, out double epsilon1000);
					ProteinType.Epsilon1000 = epsilon1000;
					ProteinType.MWkda = double.Parse(MWkda);
					// Only the values of the chosen kind are kept; the other kind is cleared to
					// null.
					ProteinType.ExtCoeff = null;
				}
				else if (!ProteinType.IsMolar)
				{
					ProteinType.Epsilon1000 = null;
					ProteinType.MWkda = null;
					ProteinType.ExtCoeff = double.Parse(ExtCoeff);
				}

				result = new DialogResult(ButtonResult.OK);
				result.Parameters.Add("Modified", true);
				result.Parameters.Add("ProteinType", ProteinType);
			}

			return result;
		}
	}
}
