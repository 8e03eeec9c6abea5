// Stand-in for the maker's DataStorage.SharedObjects.EventArgsObjects library: the library imports this namespace and uses nothing from it.
namespace DataStorage.SharedObjects.EventArgsObjects
{
    // Only a type in metadata makes a namespace visible to a referencing assembly.
    internal static class NamespacePlaceholder
    {
    }
}
