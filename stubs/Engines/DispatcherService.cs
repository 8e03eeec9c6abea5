// Stand-in for the client's UI dispatcher service: there is no UI thread here, so the action runs in place.
using System;
using Pegasus.Client.Core.Infrastructure.Services;

namespace Engines
{
    public class DispatcherService : IDispatcherService
    {
        public void BeginInvoke(Action action) => action();
    }
}
