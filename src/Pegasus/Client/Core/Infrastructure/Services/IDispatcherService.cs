using System;

namespace Pegasus.Client.Core.Infrastructure.Services
{
    /// <summary>
    /// Queues work onto the UI thread.
    /// </summary>
    public interface IDispatcherService
    {
        void BeginInvoke(Action action);
    }
}
