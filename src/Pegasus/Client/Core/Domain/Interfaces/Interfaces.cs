namespace Pegasus.Client.Core.Domain.Interfaces
{
}
