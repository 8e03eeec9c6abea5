namespace Pegasus.Client.Core.Messaging.ServersMonitoring
{
}
