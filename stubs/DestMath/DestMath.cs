// Stand-in for Dest.Math: its namespace, named only in an unused using (a namespace is exported only with a type).
namespace Dest.Math
{
    internal static class NamespaceMarker { }
}
