/*
 * Backs a dialog that offers print and export for an experiment that has just ended.
 * OnDialogOpened builds an Experiment from the dialog parameters, stamps its name onto each
 * measurement passed in, and keeps an optional wavelength list. Print and OpenExportDialog both
 * rely on that data. Print resolves a report template by application type from the service locator
 * and shows the non-blank measurements. Export opens a separate dialog with the experiment's
 * details.
 */
using CommonServiceLocator;
using Pegasus.Client.Core.CommonUI.Report;
using Pegasus.Client.Core.Domain.Exporter;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Client.Core.Infrastructure.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using Pegasus.Client.Core.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class EndExperimentWithPrintExportViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Stays null unless the "WavelengthList" parameter is supplied. When set, Print forwards
        /// it to the report.
        /// </summary>
        private List<int> _wavelengthList;
        private List<MeasurementTO> _measurementTOs = new List<MeasurementTO>();
        private IDialogService _dialogService;
        private IEventAggregator _eventAggregator;
        private Experiment _experiment;

        public DelegateCommand PrintCommand { get; }
        public DelegateCommand ExportCommand { get; }

        public DelegateCommand<string> CloseCommand { get; }

        public EndExperimentWithPrintExportViewModel(IDialogService dialogService, IEventAggregator eventAggregator)
        {
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            CloseCommand = new DelegateCommand<string>(Close);
            PrintCommand = new DelegateCommand(Print);
            ExportCommand = new DelegateCommand(OpenExportDialog);
        }


        public Experiment Experiment
        {
            get => _experiment;
            set => SetProperty(ref _experiment, value);
        }

        public void OnDialogClosed(IDialogParameters parameters)
        {
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            DateTime firstMeasurementTime = parameters.GetValue<DateTime>("FirstMeasurementTime");
            Experiment = new Experiment
            {
                Id = parameters.GetValue<Guid>("ExperimentId"),
                FirstMeasurementTime = firstMeasurementTime,
                LastMeasurementTime = parameters.GetValue<DateTime>("LastMeasurementTime"),
                MeasurementCount = parameters.GetValue<int>("MeasurementCount"),
                Name = parameters.GetValue<string>("NewExperimentName")
            };
            // "MeasurementTOs" is required, since the loop below would throw on a null list. The
            // loop changes the caller's measurement objects, so the report shows the new
            // experiment name.
            _measurementTOs = parameters.GetValue<List<MeasurementTO>>("MeasurementTOs");
            foreach (var measure in _measurementTOs)
            {
                measure.ExperimentName = Experiment.Name;
            }

            if (parameters.ContainsKey("WavelengthList"))
            {
                _wavelengthList = parameters.GetValue<List<int>>("WavelengthList");
            }
        }

        private void Close(string parameter)
        {
            CloseDialog(parameter);
        }

        private void Print()
        {
            // Measurements whose type is "Blank" are never printed. If only blanks exist, Print
            // does nothing and shows no message.
            var measurementTosFilter = _measurementTOs.Where(i => i.MeasurementType != "Blank").ToList();

            if (measurementTosFilter.Count > 0)
            {
                // The first non-blank measurement's application type chooses the report template
                // for the whole list.
                var appType = measurementTosFilter.First().AppType;
                var appTypeSearchable = measurementTosFilter.First().AppTypeSearchable;
                // Only the part before "^" is kept. For example, "MicroArray^x" gives
                // "MicroArray", which also becomes the lookup key. For "Other^x" the key stays as
                // AppTypeSearchable.
                if (appType.Contains("^"))
                {
                    appType = appType.Split('^')[0];
                    if (appType == "MicroArray" || appType == "ProteinsAndLabels")
                    {
                        appTypeSearchable = appType;
                    }
                }

                try
                {
                    // The template is a named registration. An unknown key throws inside this try
                    // block and is reported in a message box.
                    IReportTemplate report = ServiceLocator.Current.GetInstance<IReportTemplate>(appTypeSearchable);
                    if (_wavelengthList != null)
                    {
                        report.SetAbsorbanceWavelengths(_wavelengthList);
                    }

                    // Diagnostics reports receive only the last non-blank measurement instead of
                    // the full list.
                    if (appTypeSearchable == "DiagnosticsIntensityCheck" || appTypeSearchable == "DiagnosticsCamera")
                    {
                        MeasurementTO measurementTO = measurementTosFilter.Last();
                        measurementTosFilter = new List<MeasurementTO> { measurementTO };
                    }
                    report.ViewReportTemplate(measurementTosFilter);
                }
                catch (Exception e)
                {
                    // The error is written to the console and shown to the user, and the dialog
                    // stays open.
                    Console.WriteLine(e);
                    MessageBoxWPF.Show(e.Message);
                }
            }
        }

        private void OpenExportDialog()
        {
            // The application types come from global settings, not from the measurements.
            var experimentDetails = new ExperimentDetails
            {
                ExperimentId = Experiment.Id,
                ExperimentName = Experiment.Name,
                FirstMeasurementTime = Experiment.FirstMeasurementTime,
                LastMeasurementTime = Experiment.LastMeasurementTime,
                ApplicationMajorType = GlobalSettings.CurrentApplicationMajorType,
                ApplicationType = GlobalSettings.CurrentApplicationType,
            };

            var parameters = new DialogParameters
            {
                {"ExperimentDetails", new List<ExperimentDetails> { experimentDetails } }
            };

            // The callback is null, so the export dialog's result is ignored and this dialog stays
            // open.
            _dialogService.ShowDialog("ExportDataDialog", parameters, null);
        }
    }
}
