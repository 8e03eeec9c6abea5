// Stand-in for Prism.Regions: the region manager's navigation request and its result.
using System;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
    }

    public class NavigationResult
    {
        public NavigationResult(bool? result, Exception error = null)
        {
            Result = result;
            Error = error;
        }

        public bool? Result { get; }

        public Exception Error { get; }
    }
}
