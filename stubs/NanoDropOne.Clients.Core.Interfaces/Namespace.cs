// Stand-in for the maker's NanoDropOne.Clients.Core.Interfaces library: the library imports this namespace and uses nothing from it.
namespace NanoDropOne.Clients.Core.Interfaces
{
    // Only a type in metadata makes a namespace visible to a referencing assembly.
    internal static class NamespacePlaceholder
    {
    }
}
