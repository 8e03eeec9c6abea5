namespace Pegasus.Client.Core.Messaging.UiRequests
{
}
