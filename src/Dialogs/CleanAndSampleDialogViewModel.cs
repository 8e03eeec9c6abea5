/*
 * Popup asking the user to clean the instrument and load a named sample. The name is formatted
 * into the message, and the message and picture depend on the application type and the cuvette
 * setting. On close it records whether the clean-and-sample notification should keep showing.
 */
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class CleanAndSampleDialogViewModel : CustomDialogViewModelBase
    {
        /// <summary>
        /// The parameterless form passes the literal "sample". That text is non-empty, so it is
        /// used as is rather than the localized Strings.strSample.
        /// </summary>
        public CleanAndSampleDialogViewModel()
            : this("sample")
        {

        }

        private string _locationImageSource = ApplicationResources.GetImageUriByKey("CleanAndLoadSampleSource");

        public CleanAndSampleDialogViewModel(string sampleName)
        {
            // A null or empty name falls back to the localized sample word.
            sampleName = string.IsNullOrEmpty(sampleName) ? Strings.strSample : sampleName;
            Title = Strings.PrepareInstrumentTitleStr;
            if (GlobalSettings.CurrentApplicationType == "DiagnosticsPV")
            {
                Message = string.Format(Strings.CleanAndSampleMsgStr, sampleName);
                LocationImageSource = ApplicationResources.GetImageUriByKey("CleanAndLoadSampleSource");
            }
            else
            {
                Message = string.Format(GlobalSettings.UseCuvette ? Strings.CleanAndSampleCMsgStr : Strings.CleanAndSampleMsgStr, sampleName);
                LocationImageSource = GlobalSettings.UseCuvette ?
                    ApplicationResources.GetImageUriByKey("InsertCuvetteSource") : ApplicationResources.GetImageUriByKey("CleanAndLoadSampleSource");
            }
        }

        public override string PopupLayerName => "CleanAndSampleDialog";

        protected override void ProcessClosing()
        {
            // A skipped dialog stores false, which turns the notification off. Closing without
            // skipping stores true.
            GlobalSettings.ShowCleanAndSampleNotification = !IsSkipped;
        }

        public string LocationImageSource
        {
            get => _locationImageSource;
            set => SetProperty(ref _locationImageSource, value);
        }
    }
}
