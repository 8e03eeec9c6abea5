// Stand-in for the maker's Client.Utilities.Operators library: the library imports this namespace and uses nothing from it.
namespace Client.Utilities.Operators
{
    // Only a type in metadata makes a namespace visible to a referencing assembly.
    internal static class NamespacePlaceholder
    {
    }
}
