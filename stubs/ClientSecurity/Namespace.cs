// Stand-in for the maker's ClientSecurity library: the library imports this namespace and uses nothing from it.
namespace ClientSecurity
{
    // Only a type in metadata makes a namespace visible to a referencing assembly.
    internal static class NamespacePlaceholder
    {
    }
}
