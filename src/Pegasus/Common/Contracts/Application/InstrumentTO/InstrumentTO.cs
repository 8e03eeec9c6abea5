namespace Pegasus.Common.Contracts.Application.InstrumentTO
{
}
