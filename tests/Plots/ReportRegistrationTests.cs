using System;
using System.Collections.Generic;
using System.IO;
using Pegasus.Client.Core.CommonUI;
using Pegasus.Client.Core.CommonUI.Report;
using Prism.Ioc;
using Xunit;

public class ReportRegistrationTests
{
    // Records what the module registers; resolving would build the report's WPF document.
    private class Registry : IContainerRegistry
    {
        public readonly Dictionary<string, Type> Reports = new Dictionary<string, Type>();

        public void Register<TFrom, TTo>(string name = null) where TTo : TFrom
        {
            if (typeof(TFrom) == typeof(IReportTemplate)) Reports.Add(name, typeof(TTo));
        }

        public void RegisterInstance<TInterface>(TInterface instance) { }
        public void RegisterForNavigation<TView>(string name = null) { }
        public void RegisterDialog<TView, TViewModel>(string name = null) { }
        public void RegisterDialogWindow<TWindow>() where TWindow : Prism.Services.Dialogs.IDialogWindow { }
    }

    private static readonly Dictionary<string, Type> Registered = Register();

    private static Dictionary<string, Type> Register()
    {
        var registry = new Registry();
        try
        {
            new CommonUIModule().RegisterTypes(registry);
        }
        catch (FileNotFoundException)
        {
            // Mono has no WPF: the dialog views cannot be named; the report templates come first.
        }

        return registry.Reports;
    }

    [Theory]
    [InlineData("UVVis", typeof(UvVisReportTemplateViewModel))]
    [InlineData("NucleicAcid", typeof(NucleicAcidReportViewModel))]
    [InlineData("dsDNA", typeof(NucleicAcidReportViewModel))]
    [InlineData("ProteinA280", typeof(ProteinA280ReportViewModel))]
    [InlineData("ProteinA205", typeof(ProteinA205ReportViewModel))]
    [InlineData("ProteinsAndLabels", typeof(ProteinsAndLabelsReportViewModel))]
    [InlineData("MicroArray", typeof(MicroArrayReportViewModel))]
    [InlineData("ProteinBCA", typeof(ColorimetricsReportViewModel))]
    [InlineData("ProteinBradford", typeof(ColorimetricsReportViewModel))]
    [InlineData("ProteinLowry", typeof(ColorimetricsReportViewModel))]
    [InlineData("ProteinPierce660nm", typeof(ColorimetricsReportViewModel))]
    [InlineData("Customs", typeof(CustomMethodReportViewModel))]
    [InlineData("CustomMethodWithStandards", typeof(CustomMethodReportViewModel))]
    [InlineData("Chemometrics", typeof(ChemometricReportViewModel))]
    [InlineData("DiagnosticsPV", typeof(DiagnosticsPvReportViewModel))]
    [InlineData("DiagnosticsIntensityCheck", typeof(DiagnosticsIntensityReportViewModel))]
    [InlineData("DiagnosticsCamera", typeof(DiagnosticsCameraReportViewModel))]
    public void ApplicationNameSelectsItsReport(string application, Type report)
    {
        Assert.Equal(report, Registered[application]);
    }
}
