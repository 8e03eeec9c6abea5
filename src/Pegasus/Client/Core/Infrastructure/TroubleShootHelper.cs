using System.Collections.Generic;
using System.Linq;

namespace Pegasus.Client.Core.Infrastructure
{
    public static class TroubleShootHelper
    {
        /// <summary>
        /// The health of each monitored service by name, as the services monitor reports it.
        /// </summary>
        public static Dictionary<string, bool> ServicesStatus { get; } = new Dictionary<string, bool>();

        public static bool AllServicesStatusIsHealthy()
        {
            return ServicesStatus.Values.All(healthy => healthy);
        }
    }
}
