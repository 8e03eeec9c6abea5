namespace Pegasus.Client.Core.Messaging.Events
{
}
