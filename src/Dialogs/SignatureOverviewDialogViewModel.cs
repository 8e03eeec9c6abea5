/*
 * Read-only view model for a signature overview. On opening it takes the title, a name, a signed
 * flag that picks the verified or not-signed message, and an optional list of signature entries
 * shown in Signatures.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Contracts.BaseDefinitions;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	public class SignatureOverviewDialogViewModel : DialogViewModelBase
	{
		private string _name;

		private ObservableCollection<SignatureEntry> _signatures;

		public string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value); }
		}

		public ObservableCollection<SignatureEntry> Signatures
		{
			get { return _signatures; }
			set { SetProperty(ref _signatures, value); }
		}

    public SignatureOverviewDialogViewModel()
    {
      Signatures = new ObservableCollection<SignatureEntry>();
    }

		public override void OnDialogOpened(IDialogParameters parameters)
		{
			Title = parameters.GetValue<string>("Title");
			Name = parameters.GetValue<string>("Name");
			Message = parameters.GetValue<bool>("Signed") ? Strings.VerifySuccessful : Strings.NotSigned;

			parameters.TryGetValue("Signatures", out List<SignatureEntry> list);
			// A missing list leaves Signatures empty; entries are appended to the collection
			// created in the constructor.
			if (list != null)
			{
				Signatures.AddRange(list);
			}
		}
	}
}
