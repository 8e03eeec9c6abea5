/*
 * Popup asking the user to clean the sample area, with message and picture chosen from the
 * application type and the cuvette setting.
 */
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class CleanSampleAreaDialogViewModel : CustomDialogViewModelBase
    {
        /// <summary>
        /// This starting image is replaced in the constructor, since every branch there sets it
        /// again.
        /// </summary>
        private string _locationImageSource = ApplicationResources.GetImageUriByKey("CleanAndLoadSampleSource");

        public CleanSampleAreaDialogViewModel()
        {
            Title = Strings.PrepareInstrumentTitleStr;
            // DiagnosticsPV ignores UseCuvette. Elsewhere, with a cuvette in use, the dialog shows
            // the cuvette message and the remove-cuvette image instead of the load-sample one.
            if (GlobalSettings.CurrentApplicationType == "DiagnosticsPV")
            {
                Message = Strings.CleanSampleAreaMsgStr;
                LocationImageSource = ApplicationResources.GetImageUriByKey("CleanAndLoadSampleSource");
            }
            else
            {
                Message = GlobalSettings.UseCuvette ? Strings.CleanSampleAreaCMsgStr : Strings.CleanSampleAreaMsgStr;
                LocationImageSource = GlobalSettings.UseCuvette ?
                    ApplicationResources.GetImageUriByKey("RemoveCuvetteSource") : ApplicationResources.GetImageUriByKey("CleanAndLoadSampleSource");
            }
        }

        public override string PopupLayerName => "CleanSampleAreaDialog";

        public string LocationImageSource
        {
            get => _locationImageSource;
            set => SetProperty(ref _locationImageSource, value);
        }
    }
}
