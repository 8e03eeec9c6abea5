namespace Pegasus.Common.Extensions
{
}
