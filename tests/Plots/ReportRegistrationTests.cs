/*
 * Runs the module's type registration against a recording registry and checks which report
 * template class each application name is registered to. The nested Registry keeps only
 * registrations whose service type is IReportTemplate, keyed by their name, and ignores every
 * other call. Register builds that map once into a static field shared by all theory rows. If
 * registration stops with FileNotFoundException, the templates recorded up to that point are still
 * returned and checked. Each row then compares the simple class name of the registered type with
 * the expected one.
 */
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
        /// <summary>
        /// Add throws on a repeated or null name, so two templates registered under one name make
        /// the static initialiser fail, and with it every row of the theory.
        /// </summary>
        public readonly Dictionary<string, Type> Reports = new Dictionary<string, Type>();

        /// <summary>
        /// Only an exact IReportTemplate service type counts: Register&lt;IReportTemplate,
        /// X&gt;("UVVis") stores X under "UVVis", and a registration for any other interface is
        /// dropped.
        /// </summary>
        public void Register<TFrom, TTo>(string name = null) where TTo : TFrom
        {
            if (typeof(TFrom) == typeof(IReportTemplate))
            {
                Reports.Add(name, typeof(TTo));
            }
        }

        /// <summary>
        /// These members only satisfy the interface; nothing they receive is recorded.
        /// </summary>
        public void RegisterInstance<TInterface>(TInterface instance) { }
        public void RegisterForNavigation<TView>(string name = null) { }
        public void RegisterDialog<TView, TViewModel>(string name = null) { }
        public void RegisterDialogWindow<TWindow>() where TWindow : Prism.Services.Dialogs.IDialogWindow { }
    }

    /// <summary>
    /// Filled when the class is first used, so the module's RegisterTypes runs once for the whole
    /// theory, not once per row.
    /// </summary>
    private static readonly Dictionary<string, Type> Registered = Register();

    private static Dictionary<string, Type> Register()
    {
        var registry = new Registry();
        // An exception other than FileNotFoundException escapes and fails type initialisation, so
        // every row fails.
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

    /// <summary>
    /// Several names share one class, e.g. both "NucleicAcid" and "dsDNA" expect
    /// NucleicAcidReportViewModel, and a name never registered fails its row with
    /// KeyNotFoundException.
    /// </summary>
    [Theory]
    [InlineData("UVVis", "UvVisReportTemplateViewModel")]
    [InlineData("NucleicAcid", "NucleicAcidReportViewModel")]
    [InlineData("dsDNA", "NucleicAcidReportViewModel")]
    [InlineData("ProteinA280", "ProteinA280ReportViewModel")]
    [InlineData("ProteinA205", "ProteinA205ReportViewModel")]
    [InlineData("ProteinsAndLabels", "ProteinsAndLabelsReportViewModel")]
    [InlineData("MicroArray", "MicroArrayReportViewModel")]
    [InlineData("ProteinBCA", "ColorimetricsReportViewModel")]
    [InlineData("ProteinBradford", "ColorimetricsReportViewModel")]
    [InlineData("ProteinLowry", "ColorimetricsReportViewModel")]
    [InlineData("ProteinPierce660nm", "ColorimetricsReportViewModel")]
    [InlineData("Customs", "CustomMethodReportViewModel")]
    [InlineData("CustomMethodWithStandards", "CustomMethodReportViewModel")]
    [InlineData("Chemometrics", "ChemometricReportViewModel")]
    [InlineData("DiagnosticsPV", "DiagnosticsPvReportViewModel")]
    [InlineData("DiagnosticsIntensityCheck", "DiagnosticsIntensityReportViewModel")]
    [InlineData("DiagnosticsCamera", "DiagnosticsCameraReportViewModel")]
    public void ApplicationNameSelectsItsReport(string application, string report)
    {
        // By name: an attribute naming the report class would not load without WPF.
        Assert.Equal(report, Registered[application].Name);
    }
}
