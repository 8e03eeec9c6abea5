/*
 * Measuring popup whose timeout is read from settings and whose message changes to a timeout text
 * after the base timeout handling runs.
 */
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class MeasuringDialogViewModel : CustomDialogViewModelBase
    {
        private int _timeoutInMilliseconds;

        public override string PopupLayerName
        {
            get
            {
                return "MeasuringDialog";
            }
        }

        public override int TimeoutInMilliseconds
        {
            get
            {
                // The value is looked up once, under the current application type plus ".Measure"
                // (type "A" gives "A.Measure"); a zero field means it is not yet loaded. A failed
                // lookup writes 0 through the out argument, and the 60-second fallback then
                // replaces it.
                if (_timeoutInMilliseconds == 0
                    && !GlobalSettings.TimeoutSetting.TryGetValue(GlobalSettings.CurrentApplicationType + ".Measure", out _timeoutInMilliseconds))
                {
                    _timeoutInMilliseconds = 60000;    // default time-out = 60 seconds
                }
                return _timeoutInMilliseconds;
            }
        }

        public MeasuringDialogViewModel()
        {
            Title = Strings.MeasuringTitleStr;
            Message = "";
        }

        protected override void ProcessTimeout()
        {
            base.ProcessTimeout();
            Message = Strings.MeasuringTimeoutStr;
        }
    }
}
