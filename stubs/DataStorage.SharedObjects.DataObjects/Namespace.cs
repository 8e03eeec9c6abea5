// Stand-in for the maker's DataStorage.SharedObjects.DataObjects library: the library imports this namespace and uses nothing from it.
namespace DataStorage.SharedObjects.DataObjects
{
    // Only a type in metadata makes a namespace visible to a referencing assembly.
    internal static class NamespacePlaceholder
    {
    }
}
