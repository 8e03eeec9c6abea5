/*
 * An unset field of this type reads Uninitialized, the zero value.
 */
namespace Pegasus.Common.Contracts.MeasureEngine
{
    public enum InstrumentMeasureStatus
    {
        Uninitialized,
        AutoBlanking,
        AutoMeasureReady,
        AutoMeasuring
    }
}
