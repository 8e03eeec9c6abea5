using System.Collections.Generic;
using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Client.Core.CommonUI.Report
{
    /// <summary>
    /// Report Template Method for AddInAssembly.
    /// </summary>
    public interface IReportTemplate
    {
        /// <summary>
        /// View the report
        /// </summary>
        /// <param name="sampleDataList">The sample data list.</param>
        void ViewReportTemplate(List<MeasurementTO> sampleDataList);

        /// <summary>
        /// Sets the absorbance wavelengths.
        /// </summary>
        /// <param name="absorbanceWavelengths">The absorbance wavelengths.</param>
        void SetAbsorbanceWavelengths(List<int> absorbanceWavelengths);
    }
}
