namespace Pegasus.Client.Core.Infrastructure.MessageBoxService
{
}
