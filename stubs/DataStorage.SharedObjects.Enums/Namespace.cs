// Stand-in for the maker's DataStorage.SharedObjects.Enums library: the library imports this namespace and uses nothing from it.
namespace DataStorage.SharedObjects.Enums
{
    // Only a type in metadata makes a namespace visible to a referencing assembly.
    internal static class NamespacePlaceholder
    {
    }
}
