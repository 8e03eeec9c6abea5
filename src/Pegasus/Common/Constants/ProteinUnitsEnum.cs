namespace Pegasus.Common.Constants
{
    public enum ProteinUnitsEnum
    {
        // mg/mL (= µg/µL): shown as measured.
        mgml = 0,
        Conc = mgml,
        Microgram = mgml,
        // µg/mL: shown ×1000.
        ugml = 1
    }
}
