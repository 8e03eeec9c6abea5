// Stand-in for the maker's NanoDropOne.Common.ViewObjects library: the library imports this namespace and uses nothing from it.
namespace NanoDropOne.Common.ViewObjects
{
    // Only a type in metadata makes a namespace visible to a referencing assembly.
    internal static class NamespacePlaceholder
    {
    }
}
