namespace Pegasus.Client.Core.Domain.Models.LIMS
{
}

namespace Pegasus.Client.Core.Domain.Models.Visualization
{
}
