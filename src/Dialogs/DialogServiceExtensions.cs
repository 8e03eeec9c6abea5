using CommonServiceLocator;
using NanoDropOne.Clients.Core.Interfaces;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Events;
using Pegasus.Client.Core.Infrastructure.Models;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Static helpers over Prism's IDialogService. Modal dialogs are opened by registered name;
    /// status overlays go through the event aggregator and only one is tracked at a time.
    /// </summary>
    public static class DialogServiceExtensions
    {
        /// <summary>
        /// Resolved once when the class is first touched, so the service locator must already be
        /// set up by then.
        /// </summary>
        private static readonly IEventAggregator EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

        /// <summary>
        /// The overlay currently shown, if any. Opening a new overlay closes this one first, so at
        /// most one is tracked.
        /// </summary>
        private static CustomDialogViewModelBase CurrentPopupLayer;

        /// <summary>
        /// Custom Dialog
        /// </summary>
        /// <param name="dialogService">DialogService</param>
        /// <param name="name">The name of dialog want to show</param>
        /// <param name="title">The title of the dialog</param>
        /// <param name="message">The message to show in the message area</param>
        /// <param name="parameters">The parameters to be passed to the dialog content</param>
        /// <param name="closeWhen">The condition to close the dialog</param>
        /// <param name="callback">The callback action after dialog exited</param>
        public static void ShowCustomDialog(this IDialogService dialogService, string name, string title, string message,
            DialogParameters parameters, Func<bool> closeWhen, Action<IDialogResult> callback)
        {
            // Values already in the caller's parameters win over title, message and closeWhen. A
            // passed-in instance is changed in place, so the caller sees the added keys.
            var dlgParams = parameters ?? new DialogParameters();
            if (!dlgParams.ContainsKey("Title"))
            {
                dlgParams.Add("Title", title);
            }

            if (!dlgParams.ContainsKey("Message"))
            {
                dlgParams.Add("Message", message);
            }
            if (!dlgParams.ContainsKey("CloseWhen"))
            {
                dlgParams.Add("CloseWhen", closeWhen);
            }

            // With Prism's ShowDialog this call blocks until the dialog closes, and the callback
            // runs before it returns.
            dialogService.ShowDialog(name, dlgParams, callback);
        }

        public static void ShowCustomDialogAsync(this IDialogService dialogService, string name, Func<bool> closeWhen)
        {
            // Queues the dialog on the UI thread and returns at once, so any thread may call this
            // and nothing waits for the result.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                dialogService.ShowCustomDialog(name, null, null, null, closeWhen, null);
            });
        }

        /// <summary>
        /// Show a notification dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="callback"></param>
        public static void ShowNotification(this IDialogService dialogService, string title, string message,
                                Action<IDialogResult> callback = null)
        {
            // The close condition is always true, so nothing in the close condition holds the
            // dialog open.
            dialogService.ShowCustomDialog("NotificationDialog", title, message, null, () => true, callback);
        }

        public static void ShowConfirmation(this IDialogService dialogService, string title, string message,
                                            Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ConfirmationDialog", title, message, null, () => true, callback);
        }

        /// <summary>
        /// Show export confirmation
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="folderPath">Folder containing newly-exported data files</param>
        public static void ShowExportConfirmation(this IDialogService dialogService, string folderPath)
        {
            var dialogParams = new DialogParameters();
            dialogParams.Add("FolderPath", folderPath);

            // Title and message are empty strings; the dialog gets its content from the
            // "FolderPath" parameter.
            dialogService.ShowCustomDialog("ExportConfirmation", "", "", dialogParams, () => true, null);
        }

        /// <summary>
        /// Show import confirmation
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="msg"></param>
        public static void ShowImportConfirmation(this IDialogService dialogService, string msg)
        {
            var dialogParams = new DialogParameters();
            dialogParams.Add("Msg", msg);

            dialogService.ShowCustomDialog("ImportConfirmation", "", "", dialogParams, () => true, null);
        }

        /// <summary>
        /// Show Data Import Confirmation
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="msg"></param>
        public static void ShowLoadDataViewerDatabaseConfirmation(this IDialogService dialogService, string msg)
        {
            var dialogParams = new DialogParameters();
            dialogParams.Add("Msg", msg);

            dialogService.ShowCustomDialog("LoadDataViewerDatabaseConfirmation", "", "", dialogParams, () => true, null);
        }

        /// <summary>
        /// Show Self check notification
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ShowSelfCheckDialogAsync(this IDialogService dialogService)
        {
            ShowPopupLayer(new SelfCheckDialogViewModel());
        }

        /// <summary>
        /// Show Cleaning and Blanking notification
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ShowCleanAndBlankDialogAsync(this IDialogService dialogService, Action<IDialogResult> callback)
        {
            ShowPopupLayer(new CleanAndBlankDialogViewModel { Callback = callback });
        }

        public static void ShowBlankingDialogAsync(this IDialogService dialogService)
        {
            ShowPopupLayer(new BlankingDialogViewModel());
        }

        /// <summary>
        /// Show Importing Notification
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="vm"></param>
        public static void ShowImportingDialogAsync(this IDialogService dialogService, DataImportingDialogViewModel vm)
        {
            ShowPopupLayer(vm);
        }

        /// <summary>
        /// Show Cleaning and Sample notification
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ShowCleanAndSampleDialogAsync(this IDialogService dialogService, string sampleName)
        {
            // With the setting off, no overlay is shown, but a close event is still published so
            // that any overlay already open is dismissed.
            if (!GlobalSettings.ShowCleanAndSampleNotification)
            {
                // The empty string is passed as the event payload; the code here does not say how
                // subscribers read it.
                EventAggregator.GetEvent<PopupLayerCloseEvent>().Publish("");
                return;
            }

            ShowPopupLayer(new CleanAndSampleDialogViewModel(sampleName));
        }

        public static void ShowCleanAndSampleDialogAsync(this IDialogService dialogService, string title, string message)
        {
            if (!GlobalSettings.ShowCleanAndSampleNotification)
            {
                EventAggregator.GetEvent<PopupLayerCloseEvent>().Publish("");
                return;
            }

            ShowPopupLayer(new CleanAndSampleDialogViewModel() { Title = title, Message = message });
        }

        public static void ShowMeasuringDialogAsync(this IDialogService dialogService)
        {
            ShowPopupLayer(new MeasuringDialogViewModel());
        }

        /// <summary>
        /// Show Clean Sample Area dialog
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ShowCleanSampleAreaDialog(this IDialogService dialogService)
        {
            var vm = new CleanSampleAreaDialogViewModel();

            ShowPopupLayer(vm);

            // Blocks the caller until the overlay reports IsClosed while still pumping the
            // dispatcher, so the UI stays live.
            WaitForExit(vm);
        }

        /// <summary>
        /// Show Heater Status dialog
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ShowHeaterStatusDialog(this IDialogService dialogService)
        {
            var vm = new HeaterStatusDialogViewModel();

            ShowPopupLayer(vm);

            WaitForExit(vm);


        }


        /// <summary>
        /// Show Lid Notification
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ShowLCStateNotification(this IDialogService dialogService)
        {
            var vm = new LCStateNotificationDialogViewModel();
            ShowPopupLayer(vm);

            WaitForExit(vm);
        }

        /// <summary>
        /// Show Lower Arm dialog to advise user to lower the LC Arm before next action
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ShowLowerArmDialogAsync(this IDialogService dialogService)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // A null closeWhen is added under "CloseWhen", so the dialog has to cope with a
                // missing condition.
                dialogService.ShowCustomDialog("LowerArmDialog", null, null, null, null, null);
            });
        }


        /// <summary>
        /// Show Cuvette Settings Dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowCuvetteSettingsDialog(this IDialogService dialogService, Action<IDialogResult> callback)
        {
            dialogService.ShowDialog("CuvetteSettingsDialog", null, callback);
        }

        /// <summary>
        /// Show Custom Factor Setup Dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="parameters"></param>
        /// <param name="callback"></param>
        public static void ShowCustomFactorSetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowDialog("CustomFactorSetupDialog", parameters, callback);
        }

        /// <summary>
        /// Show Oligo Quantitation DNA Calculation Dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="parameters"></param>
        /// <param name="callback"></param>
        public static void ShowOligoDNASetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowDialog("OligoDnaCalculatorView", parameters, callback);
        }


        /// <summary>
        /// Show Oligo Quantitation RNA Calculation Dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="parameters"></param>
        /// <param name="callback"></param>
        public static void ShowOligoRNASetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowDialog("OligoRnaCalculatorView", parameters, callback);
        }

        /// <summary>
        /// Show Signature Overview Dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="parameters"></param>
        public static void ShowSignatureOverviewDialog(this IDialogService dialogService, DialogParameters parameters)
        {
            dialogService.ShowDialog("SignatureOverviewDialog", parameters, null);
        }

        /// <summary>
        /// Show End Experiment With Sign Notification
        /// </summary>
        /// <param name="dialogService"></param>
        public static string ShowEndExperimentDialog(this IDialogService dialogService, DialogParameters parameters = null)
        {
            // This is only set inside the callback. Because ShowDialog is modal it has run by the
            // return; it stays "" unless the user pressed OK.
            string experimentName = "";
            dialogService.ShowCustomDialog("EndExperimentWithSignDialog", "", "", parameters, () => true, (IDialogResult rel) =>
            {
                // Any result other than OK, including None, gives an empty name.
                experimentName = (ButtonResult.OK == rel.Result) ?
                    rel.Parameters.GetValue<string>("ExperimentName") : "";
            });

            return experimentName;
        }

        /// <summary>
        /// Show Print And Export Dialog
        /// </summary>
        /// <param name="dialogService"></param>
        public static bool ShowPrintAndExportDialog(this IDialogService dialogService, DialogParameters parameters)
        {
            dialogService.ShowCustomDialog("EndExperimentWithPrintExportDialog", "", "", parameters, () => true, null);

            // Always returns true whatever the user chose in the dialog.
            return true;
        }

        public static bool ShowManageTagsDialog(this IDialogService dialogService, DialogParameters parameters = null)
        {
            bool exited = false;

            dialogService.ShowCustomDialog("ManageTagsDialog", "", "", parameters, () => true, (IDialogResult rel) =>
            {
                // True only when the dialog closed with OK.
                exited = ButtonResult.OK == rel.Result;
            });

            return exited;
        }

        #region WIB Method Save As and Overwrite confirmation dialog
        public static void ShowMethodSaveAsDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("MethodSaveAsDialog", "", "", parameters, () => true, callback);
        }

        public static void ShowMethodOverwriteConfirmationDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("MethodOverwriteConfirmationDialog", "", "", parameters, () => true, callback);
        }
        #endregion

        public static void ShowWibHelpSelectionDialog(this IDialogService dialogService, DialogParameters parameters)
        {            
            dialogService.ShowCustomDialog("WibHelpSelectionDialog", "", "", parameters, () => true, null);
        }

        public static void ShowWibHelpWebDialog(this IDialogService dialogService, DialogParameters parameters)
        {
            dialogService.ShowCustomDialog("WibHelpWebDialog", "", "", parameters, () => true, null);
        }

        /// <summary>
        /// Show ProteinA280 Edit/Create dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowProteinA280SetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ProteinA280SetupView", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Show ProteinA205 Edit/Create dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowProteinA205SetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ProteinA205SetupView", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Show Proteins And Labels Edit/Create dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowProteinsAndLabelsSetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ProteinsAndLabelsSetupView", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Show Colorimetrics Edit/Create dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowColorimetricsSetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ColorimetricsSetupView", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Show Colorimetrics "Data Load" dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="parameters"></param>
        /// <param name="callback"></param>
        public static void ShowColorimetricsLoadDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ColorimetricsLoadView", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Show Colorimetrics "Load complete standards" dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowColorimetricsCompleteStandardDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ColorimetricsCompleteStandardsView", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// MicroArray Setup dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowMicroArraySetupDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("MicroArraySetupView", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Protein Create/edit dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="parameters"></param>
        /// <param name="callback"></param>
        public static void ShowProteinCreateEditDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("ProteinCreateEditDialog", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Dye Create/edit dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="parameters"></param>
        /// <param name="callback"></param>
        public static void ShowDyeCreateEditDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("DyeCreateEditDialog", "", "", parameters, () => true, callback);
        }

        /// <summary>
        /// Show Sign Dialog
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="callback"></param>
        public static void ShowSignDialog(this IDialogService dialogService, DialogParameters parameters, Action<IDialogResult> callback)
        {
            dialogService.ShowCustomDialog("SignDialog", "", "", parameters, () => true, callback);
        }

        private static void ShowPopupLayer(CustomDialogViewModelBase vm)
        {
            // Closes the previous overlay before replacing it, so a stale one cannot stay on
            // screen.
            CurrentPopupLayer?.Close();

            CurrentPopupLayer = vm;

            // The view side subscribes to this event and shows the view model; this class does not
            // show the overlay itself.
            EventAggregator.GetEvent<PopupLayerRequestEvent>().Publish(vm);
        }

        /// <summary>
        /// Polls about every 20 ms. Each pass runs an empty Background-priority Invoke so
        /// higher-priority dispatcher work, such as input, rendering and the close, gets processed
        /// first.
        /// </summary>
        private static void WaitForExit(CustomDialogViewModelBase vm)
        {
            while (!vm.IsClosed)
            {
                // Leaves the loop during app shutdown, because IsClosed may never turn true once
                // the dispatcher stops.
                if (Application.Current.Dispatcher.HasShutdownStarted ||
                    Application.Current.Dispatcher.HasShutdownFinished)
                {
                    break;
                }

                // If called from a worker thread, this blocks that thread until the UI thread
                // reaches Background priority.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                    new ThreadStart(() => { }));

                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Close current popup layer, call it manually if needed
        /// </summary>
        /// <param name="dialogService"></param>
        public static void ClosePopupLayer(this IDialogService dialogService)
        {
            // The tracked reference is not cleared, so a later ShowPopupLayer calls Close on it
            // again.
            CurrentPopupLayer?.Close();
        }

        public static void CloseDialog(this IDialogService dialogService, string name)
        {
            // Every open DialogViewModelBase gets this, and only the one whose DialogName matches
            // closes itself.
            EventAggregator.GetEvent<DialogCloseEvent>().Publish(name);            
        }
    }
}
