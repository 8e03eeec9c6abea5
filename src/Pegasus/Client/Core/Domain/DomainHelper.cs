using System.Collections.Generic;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.Domain
{
    /// <summary>
    /// A concentration unit with the name reports print in column headers.
    /// </summary>
    public class UnitInfo
    {
        public string UnitName { get; set; }
    }

    public static class DomainHelper
    {
        // The names match the scaling of the concentration converters: nucleic acid values are
        // stored in ng/µL (Picogram shows them ×0.001), protein values in mg/mL (ugml shows ×1000).
        private static readonly Dictionary<NucleicAcidUnitsEnum, string> NucleicAcidUnits =
            new Dictionary<NucleicAcidUnitsEnum, string>
            {
                { NucleicAcidUnitsEnum.NucleicAcidUnitsNone, "ng/µL" },
                { NucleicAcidUnitsEnum.Picogram, "µg/µL" }
            };

        private static readonly Dictionary<ProteinUnitsEnum, string> ProteinUnits =
            new Dictionary<ProteinUnitsEnum, string>
            {
                { ProteinUnitsEnum.mgml, "mg/mL" },
                { ProteinUnitsEnum.ugml, "µg/mL" }
            };

        public static UnitInfo GetNucleicAcidUnitById(NucleicAcidUnitsEnum id)
        {
            return new UnitInfo { UnitName = NucleicAcidUnits[id] };
        }

        public static UnitInfo GetProteinUnitById(ProteinUnitsEnum id)
        {
            return new UnitInfo { UnitName = ProteinUnits[id] };
        }
    }
}
