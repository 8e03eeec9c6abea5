namespace Pegasus.Client.Core.Domain.Events
{
}
