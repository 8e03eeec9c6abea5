/*
 * View model for the signing dialog. The OK command checks the typed password for the current
 * Username, then either closes with "true" or shows an error and stays open; Cancel closes with
 * "false". On opening, an optional "Reason" narrows the offered reasons before the base applies
 * policy. The result always carries VerifyResult, ReasonString and Username.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using Pegasus.Client.Core.Resources.Localization;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	public class SignDialogViewModel : SignDialogViewModelBase
	{
    public SignDialogViewModel()
		{			
		}

		public bool VerifyResult { get; set; }

		protected override void SignOkButtonClicked(object parameter)
		{
			// Only a PasswordBox parameter is handled; with any other parameter the click does
			// nothing.
			if (parameter is PasswordBox box)
      {
        var password = box.Password;
        var securePwd = new SecureString();
        foreach (var cchar in password)
        {
          securePwd.AppendChar(cchar);
        }
        if (CheckPassWord(securePwd))
        {
          VerifyResult = true;
          CloseDialog("true");
        }
        else
        {
          VerifyResult = false;
          ErrorMessage = Strings.IncorrectPassword;
        }
      }
		}

		protected override void SignCancelButtonClicked(object parameter)
		{
			CloseDialog("false");
		}

		public override void OnDialogOpened(IDialogParameters parameters)
    {
      base.OnDialogOpened(parameters);

      // SpecifiedReason has to be set before RefreshUIByPolicy reads it.
      parameters.TryGetValue("Reason", out SpecifiedReason);
      
      RefreshUIByPolicy();
    }

    protected override DialogResult CreateResult(string parameter)
    {
      // Any parameter other than "true" or "false", null included, yields OK.
      ButtonResult result = ButtonResult.OK;
      if (parameter?.ToLower() == "true")
      {
        result = ButtonResult.OK;
      }
      else if (parameter?.ToLower() == "false")
      {
        result = ButtonResult.Cancel;
      }

      DialogResult rst = new DialogResult(result);
      rst.Parameters.Add("VerifyResult", VerifyResult);
      rst.Parameters.Add("ReasonString", ReasonString);
      rst.Parameters.Add("Username", Username);

      return rst;
    }
  }
}
