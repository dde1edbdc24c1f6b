// Stand-in for MiniJSON: its namespace, named only in unused usings (a namespace is exported only with a type).
namespace MiniJSON
{
    internal static class NamespaceMarker { }
}
