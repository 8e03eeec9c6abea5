/*
 * Code-behind for the signing dialog. It takes its view model as a required constructor argument
 * and sets it as DataContext before the XAML loads. It then gives the password box focus.
 */
using System;
using System.Security;
using System.Windows.Controls;
using Pegasus.Client.Core.Infrastructure;


namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	/// <summary>
	/// SignIn.xaml 的交互逻辑
	/// </summary>
	public partial class SignDialog : UserControl
	{
		private SignDialogViewModel ViewModel
		{
			get => DataContext as SignDialogViewModel;
			set => DataContext = value;
		}

		public SignDialog(SignDialogViewModel viewModel)
		{
			ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

			InitializeComponent();
			TxtPassword.Focus(); //focus always on uppermost
		}
	}
}
