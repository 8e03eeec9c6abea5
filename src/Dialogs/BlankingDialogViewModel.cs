/*
 * Blanking-step popup that shows the blanking title and message, and swaps in the timeout text
 * when its countdown runs out.
 */
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class BlankingDialogViewModel : CustomDialogViewModelBase
    {
        private int _timeoutInMilliseconds;

        public override string PopupLayerName => "BlankingDialog";

        public override int TimeoutInMilliseconds
        {
            get
            {
                // The base constructor reads this property before this constructor body runs, so
                // the value is resolved from settings on first read. The key is the application
                // type plus ".Blank", e.g. "DiagnosticsPV.Blank". A stored value of 0 stays 0 and
                // is looked up again on the next read.
                if (_timeoutInMilliseconds == 0 && !GlobalSettings.TimeoutSetting.TryGetValue(GlobalSettings.CurrentApplicationType + ".Blank", out _timeoutInMilliseconds))
                {
                    // TryGetValue left the field at 0, so the timeout falls back to one minute.
                    _timeoutInMilliseconds = 60000;
                }
                return _timeoutInMilliseconds;
            }
        }

        public BlankingDialogViewModel()
        {
            Title = Strings.BlankingTitleStr;
            Message = Strings.BlankingMsgStr;
        }

        protected override void ProcessTimeout()
        {
            base.ProcessTimeout();
            Message = Strings.BlankTimeoutStr;
        }
    }
}
