namespace Pegasus.Common.Constants
{
    public enum NucleicAcidUnitsEnum
    {
        // ng/µL: shown as measured.
        NucleicAcidUnitsNone = 0,
        NoUnit = NucleicAcidUnitsNone,
        // Shown ×0.001.
        Picogram = 1
    }
}
