// Stand-in for CreativeShip.Xml: its namespace, named only in an unused using (a namespace is exported only with a type).
namespace CreativeShip.Xml
{
    internal static class NamespaceMarker { }
}
