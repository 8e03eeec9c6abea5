namespace Pegasus.Common.Contracts.DataEngine.TransferObjects
{
}
