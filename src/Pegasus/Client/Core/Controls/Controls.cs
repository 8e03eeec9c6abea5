namespace Pegasus.Client.Core.Controls.BlankView
{
}
namespace Pegasus.Client.Core.Controls.CuvetteView
{
}
namespace Pegasus.Client.Core.Controls.Filter
{
}
namespace Pegasus.Client.Core.Controls.Instrument
{
}
namespace Pegasus.Client.Core.Controls.PedestalView
{
}
namespace Pegasus.Client.Core.Controls.ProcessViews.Process
{
}
namespace Pegasus.Client.Core.Controls.StepPanel
{
}
