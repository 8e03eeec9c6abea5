/*
 * Dialog view model that only gives its base the dialog name "LowerArmDialog", with no state or
 * commands of its own.
 */
namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class LowerArmDialogViewModel : DialogViewModelBase
    {

        public override string DialogName
        {
            get
            {
                return "LowerArmDialog";
            }
        }

        public LowerArmDialogViewModel()
        {

        }
    }
}
