// Stand-in for the maker's DataVectorResources library: display titles of axis units.
using DataVectorInterfaces;

namespace DataVectorResources
{
    public static class DataVectorStrings
    {
        public static string GetLongAxisTitle(AxisTypes axisType)
        {
            switch (axisType)
            {
                case AxisTypes.Wavelength:
                    return "Wavelength (nm)";
                case AxisTypes.Absorbance:
                    return "Absorbance";
                case AxisTypes.Concentration:
                    return "Concentration";
                default:
                    return axisType.ToString();
            }
        }
    }
}
