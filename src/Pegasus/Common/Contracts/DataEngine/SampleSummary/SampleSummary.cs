namespace Pegasus.Common.Contracts.DataEngine.SampleSummary
{
}
