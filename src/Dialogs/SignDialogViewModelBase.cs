/*
 * Base for signing dialogs. It holds the signer name (the Windows user name at construction), the
 * offered reasons and the chosen reason, an error text, and two policy flags. Its OK and Cancel
 * commands forward to virtual handlers that subclasses override. A subclass sets SpecifiedReason
 * and then calls RefreshUIByPolicy, which fills the reasons from the security service and reads
 * the flags. CheckPassWord verifies a password for Username.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Windows.Controls;
using Pegasus.Client.Core.Infrastructure;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using Client.Utilities;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	public class SignDialogViewModelBase : DialogViewModelBase
	{
		private string _username = "junk";
		private ObservableCollection<string> _reasonsCollection;
		private string _reasonString = string.Empty;
		private bool _allowCancelSignature;
		private bool _allowCustomSignatureReason;
		private string _errorMessage = string.Empty;
		protected string SpecifiedReason;

		public DelegateCommand<object> SignOkClickCommand { get; set; }

		public DelegateCommand<object> SignCancelClickCommand { get; set; }

		public SignDialogViewModelBase()
		{
			ErrorMessage = string.Empty;
			Username = System.Environment.UserName;
			_reasonsCollection = new ObservableCollection<string>();
			SignOkClickCommand = new DelegateCommand<object>(SignOkButtonClicked);
			SignCancelClickCommand = new DelegateCommand<object>(SignCancelButtonClicked);
    }

		public string Username
		{
			get => _username;
			set => SetProperty(ref _username, value);
		}

		public ObservableCollection<string> ReasonsCollection
		{
			get => _reasonsCollection;
			// Replacing the collection pre-selects its first entry; an empty or null collection
			// leaves ReasonString unchanged.
			set
			{
				_reasonsCollection = value;
				if (_reasonsCollection != null && _reasonsCollection.Count > 0)
				{
					ReasonString = _reasonsCollection[0];
				}
			}
		}

		public string ReasonString
		{
			get => _reasonString;
			set
			{
				_reasonString = value;
				RaisePropertyChanged(nameof(ReasonString));
			}
		}

		public bool AllowCancelSignature
		{
			get => _allowCancelSignature;
			set
			{
				_allowCancelSignature = value;
				RaisePropertyChanged(nameof(AllowCancelSignature));
			}
		}

		public bool AllowCustomSignatureReason
		{
			get => _allowCustomSignatureReason;
			set
			{
				_allowCustomSignatureReason = value;
				RaisePropertyChanged(nameof(AllowCustomSignatureReason));
			}
		}

		public string ErrorMessage
		{
			get => _errorMessage;
			set
			{
				_errorMessage = value;
				RaisePropertyChanged(nameof(ErrorMessage));
			}
		}

		protected bool CheckPassWord(SecureString password)
		{
			try
			{
				return NetworkUtilities.VerifyPassword(Username, password);
      }
			catch (Exception)
			{
				return false;
			}
		}

		protected virtual void SignOkButtonClicked(object parameter)
		{ }

		protected virtual void SignCancelButtonClicked(object parameter)
		{ }

		protected void RefreshUIByPolicy()
		{
			// Each call appends to the existing collection without clearing it.
			if (string.IsNullOrEmpty(SpecifiedReason))
			{
				ReasonsCollection.AddRange(GlobalSettings.SecurityService.SignatureReasons);
			}
			else
			{
				// Picks the first configured reason that contains SpecifiedReason as a
				// case-sensitive substring, e.g. "Approve" selects "Approved by QA" from
				// ["Review", "Approved by QA"]. With no match, a null entry is added.
				ReasonsCollection.Add(GlobalSettings.SecurityService.SignatureReasons.Where(r=>r.Contains(SpecifiedReason)).FirstOrDefault());
			}
			// Pre-select the first reason offered, as the ReasonsCollection setter does.
			ReasonString = ReasonsCollection.FirstOrDefault() ?? ReasonString;

			// The policies are prohibitions, so a true policy value turns the matching permission
			// off.
			AllowCancelSignature = !GlobalSettings.SecurityService.GetBooleanPolicyValue("options PreventSignCancellation");
			AllowCustomSignatureReason = !GlobalSettings.SecurityService.GetBooleanPolicyValue("options PreventSignReasonEntry");
		}

	}
}
