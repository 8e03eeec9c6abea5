/*
 * Popup asking the user to clean the instrument and load a blank, with message and picture chosen
 * from the application type and the cuvette setting.
 */
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class CleanAndBlankDialogViewModel : CustomDialogViewModelBase
    {
        /// <summary>
        /// This starting image is replaced in the constructor, since both of its branches assign
        /// LocationImageSource.
        /// </summary>
        private string _locationImageSource = ApplicationResources.GetImageUriByKey("CleanAndLoadBlankSource");

        public CleanAndBlankDialogViewModel()
        {
            Title = Strings.PrepareInstrumentTitleStr;
            // DiagnosticsPV always gets the plain blank message and image and ignores UseCuvette.
            // Other application types switch to the cuvette message and the insert-cuvette image
            // when UseCuvette is set.
            if (GlobalSettings.CurrentApplicationType == "DiagnosticsPV")
            {
                Message = Strings.CleanAndBlankMsgStr;
                LocationImageSource = ApplicationResources.GetImageUriByKey("CleanAndLoadBlankSource");
            }
            else
            {
                Message = GlobalSettings.UseCuvette ? Strings.CleanAndBlankCMsgStr : Strings.CleanAndBlankMsgStr;
                LocationImageSource = GlobalSettings.UseCuvette ?
                    ApplicationResources.GetImageUriByKey("InsertCuvetteSource") : ApplicationResources.GetImageUriByKey("CleanAndLoadBlankSource");
            }
        }

        public override string PopupLayerName => "CleanAndBlankDialog";

        public string LocationImageSource
        {
            get => _locationImageSource;
            set => SetProperty(ref _locationImageSource, value);
        }
    }
}
