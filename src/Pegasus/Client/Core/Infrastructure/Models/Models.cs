namespace Pegasus.Client.Core.Infrastructure.Models
{
}
