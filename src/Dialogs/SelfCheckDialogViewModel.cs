/*
 * Self-check popup whose timeout comes from the "Initialization" setting, and whose message
 * switches to an initialization timeout text after the base timeout handling.
 */
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class SelfCheckDialogViewModel : CustomDialogViewModelBase
    {
        private int _timeoutInMilliseconds;

        public override string PopupLayerName
        {
            get
            {
                return "SelfCheckDialog";
            }
        }

        public override int TimeoutInMilliseconds
        {
            get
            {
                // The value is cached after the first read. A failed lookup writes 0 through the
                // out argument before the 90-second fallback is applied.
                if (_timeoutInMilliseconds == 0
                    && !GlobalSettings.TimeoutSetting.TryGetValue($"Initialization", out _timeoutInMilliseconds))
                {
                    _timeoutInMilliseconds = 90000;
                }
                return _timeoutInMilliseconds;
            }
        }

        public SelfCheckDialogViewModel()
        {
            Title = Strings.SelfTestTitleStr;
            Message = Strings.SelfTestMsgStr;
        }

        protected override void ProcessTimeout()
        {
            base.ProcessTimeout();
            Message = Strings.InitTimeoutMsgStr;
        }
    }
}
