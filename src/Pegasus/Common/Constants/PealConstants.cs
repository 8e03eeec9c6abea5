/*
 * Holds the factor that turns micrograms into nanograms: 2.5 × 1000 = 2500.
 */
namespace Pegasus.Common.Constants
{
    public static class PealConstants
    {
        public const double UG_TO_NG = 1000;
    }
}
