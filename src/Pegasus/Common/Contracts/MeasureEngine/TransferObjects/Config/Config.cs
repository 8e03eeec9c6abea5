namespace Pegasus.Common.Contracts.MeasureEngine.TransferObjects.Config
{
}
