namespace Pegasus.Common.Contracts.Instrument.Methods.Runtime
{
}
