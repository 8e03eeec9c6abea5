/*
 * Registers the library's views, dialogs and report templates with a Prism container, and merges
 * the library's resource dictionary into the running application once the module is initialized.
 * RegisterTypes runs three groups of registrations. Report templates are named IReportTemplate
 * implementations, dialogs pair a view with its view model inside CustomDialogWindow, and the
 * remaining views are registered for region navigation. In every group the string is the lookup
 * key, so several keys can lead to one view model. Prism calls RegisterTypes before OnInitialized.
 */
using System;
using System.Windows;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.CommonUI.Report;
using Prism.Ioc;
using Prism.Modularity;

namespace Pegasus.Client.Core.CommonUI
{
    /// <summary>
    /// Registers what this library opens by name: the dialogs (hosted in CustomDialogWindow), the
    /// report templates by application name and the popup-layer views by their PopupLayerName.
    /// </summary>
    public class CommonUIModule : IModule
    {
        /// <summary>
        /// In a process without a WPF Application, such as a console program, Application.Current
        /// is null. The ?. then skips the merge and the report resources are not added.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The report tables and plots look their styles and colours up in the application's resources.
            Application.Current?.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Pegasus.Client.Core.CommonUI;component/Themes/CommonUIResources.xaml")
            });
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            RegisterReportTemplates(containerRegistry);
            RegisterDialogs(containerRegistry);
            RegisterPopupLayers(containerRegistry);
        }

        /// <summary>
        /// Register is a transient registration, so each resolve by name creates a new template.
        /// Three keys are shared: "NucleicAcid" plus four sub-type keys all give
        /// NucleicAcidReportViewModel, four protein assay names give ColorimetricsReportViewModel,
        /// and two custom-method keys give CustomMethodReportViewModel.
        /// </summary>
        private static void RegisterReportTemplates(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IReportTemplate, UvVisReportTemplateViewModel>("UVVis");
            containerRegistry.Register<IReportTemplate, NucleicAcidReportViewModel>("NucleicAcid");
            // Nucleic acid measurements are resolved by their sub-type (AppTypeSearchable), as the report branches on it.
            foreach (var subType in new[] { "dsDNA", "RNA", "oDNA", "oRNA" })
            {
                containerRegistry.Register<IReportTemplate, NucleicAcidReportViewModel>(subType);
            }
            containerRegistry.Register<IReportTemplate, ProteinA280ReportViewModel>("ProteinA280");
            containerRegistry.Register<IReportTemplate, ProteinA205ReportViewModel>("ProteinA205");
            containerRegistry.Register<IReportTemplate, ProteinsAndLabelsReportViewModel>("ProteinsAndLabels");
            containerRegistry.Register<IReportTemplate, MicroArrayReportViewModel>("MicroArray");
            containerRegistry.Register<IReportTemplate, ColorimetricsReportViewModel>("ProteinBCA");
            containerRegistry.Register<IReportTemplate, ColorimetricsReportViewModel>("ProteinBradford");
            containerRegistry.Register<IReportTemplate, ColorimetricsReportViewModel>("ProteinLowry");
            containerRegistry.Register<IReportTemplate, ColorimetricsReportViewModel>("ProteinPierce660nm");
            containerRegistry.Register<IReportTemplate, CustomMethodReportViewModel>("Customs");
            containerRegistry.Register<IReportTemplate, CustomMethodReportViewModel>("CustomMethodWithStandards");
            containerRegistry.Register<IReportTemplate, ChemometricReportViewModel>("Chemometrics");
            containerRegistry.Register<IReportTemplate, DiagnosticsPvReportViewModel>("DiagnosticsPV");
            containerRegistry.Register<IReportTemplate, DiagnosticsIntensityReportViewModel>("DiagnosticsIntensityCheck");
            containerRegistry.Register<IReportTemplate, DiagnosticsCameraReportViewModel>("DiagnosticsCamera");
        }

        private static void RegisterDialogs(IContainerRegistry containerRegistry)
        {
            // This window class hosts every dialog that the dialog service shows from the
            // registrations below.
            containerRegistry.RegisterDialogWindow<CustomDialogWindow>();
            // The string passed to the dialog service picks the pair; a name that is not
            // registered here cannot be shown as a dialog.
            containerRegistry.RegisterDialog<NotificationDialog, NotificationDialogViewModel>("NotificationDialog");
            containerRegistry.RegisterDialog<ConfirmationDialog, ConfirmationDialogViewModel>("ConfirmationDialog");
            containerRegistry.RegisterDialog<ExportConfirmation, ExportConfirmationViewModel>("ExportConfirmation");
            containerRegistry.RegisterDialog<ImportConfirmation, ImportConfirmationViewModel>("ImportConfirmation");
            containerRegistry.RegisterDialog<LoadDataViewerDatabaseConfirmation, LoadDataViewerDatabaseConfirmationViewModel>("LoadDataViewerDatabaseConfirmation");
            containerRegistry.RegisterDialog<LowerArmDialog, LowerArmDialogViewModel>("LowerArmDialog");
            containerRegistry.RegisterDialog<CuvetteSettingsDialog, CuvetteSettingsDialogViewModel>("CuvetteSettingsDialog");
            containerRegistry.RegisterDialog<CustomFactorSetupDialog, CustomFactorSetupDialogViewModel>("CustomFactorSetupDialog");
            containerRegistry.RegisterDialog<SignatureOverviewDialog, SignatureOverviewDialogViewModel>("SignatureOverviewDialog");
            containerRegistry.RegisterDialog<EndExperimentDialog, EndExperimentDialogViewModel>("EndExperimentDialog");
            // The example resolves EndExperimentWithSignViewModel straight from the container and
            // calls OnDialogOpened itself. That uses the view model without this view or the
            // dialog window.
            containerRegistry.RegisterDialog<EndExperimentWithSignDialog, EndExperimentWithSignViewModel>("EndExperimentWithSignDialog");
            containerRegistry.RegisterDialog<EndExperimentWithPrintExportDialog, EndExperimentWithPrintExportViewModel>("EndExperimentWithPrintExportDialog");
            containerRegistry.RegisterDialog<ManageTagsDialog, ManageTagsDialogViewModel>("ManageTagsDialog");
            containerRegistry.RegisterDialog<MethodSaveAsDialog, MethodSaveAsDialogViewModel>("MethodSaveAsDialog");
            containerRegistry.RegisterDialog<MethodOverwriteConfirmationDialog, MethodOverwriteConfirmationDialogViewModel>("MethodOverwriteConfirmationDialog");
            containerRegistry.RegisterDialog<WibHelpSelectionDialog, WibHelpSelectionDialogViewModel>("WibHelpSelectionDialog");
            containerRegistry.RegisterDialog<WibHelpWebDialog, WibHelpWebDialogViewModel>("WibHelpWebDialog");
            containerRegistry.RegisterDialog<ProteinCreateEditDialog, ProteinCreateEditDialogViewModel>("ProteinCreateEditDialog");
            containerRegistry.RegisterDialog<DyeCreateEditDialog, DyeCreateEditDialogViewModel>("DyeCreateEditDialog");
            containerRegistry.RegisterDialog<SignDialog, SignDialogViewModel>("SignDialog");
            containerRegistry.RegisterDialog<ExportDataDialog, ExportDataDialogViewModel>("ExportDataDialog");
        }

        private static void RegisterPopupLayers(IContainerRegistry containerRegistry)
        {
            // These views are reached by navigating a region to the key; no view model type is
            // named in these registrations.
            containerRegistry.RegisterForNavigation<BlankingDialog>("BlankingDialog");
            containerRegistry.RegisterForNavigation<CleanAndBlankDialog>("CleanAndBlankDialog");
            containerRegistry.RegisterForNavigation<CleanAndSampleDialog>("CleanAndSampleDialog");
            containerRegistry.RegisterForNavigation<CleanSampleAreaDialog>("CleanSampleAreaDialog");
            containerRegistry.RegisterForNavigation<DataImportingDialog>("DataImportingDialog");
            containerRegistry.RegisterForNavigation<HeaterStatusDialog>("HeaterStatusDialog");
            containerRegistry.RegisterForNavigation<LCStateNotificationDialog>("LCStateNotificationDialog");
            containerRegistry.RegisterForNavigation<MeasuringDialog>("MeasuringDialog");
            containerRegistry.RegisterForNavigation<SelfCheckDialog>("SelfCheckDialog");
        }
    }
}
