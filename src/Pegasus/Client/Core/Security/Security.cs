namespace Pegasus.Client.Core.Security
{
}
