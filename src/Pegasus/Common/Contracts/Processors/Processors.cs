namespace Pegasus.Common.Contracts.Processors
{
}
