// Stand-in for MsgPack-CLI: its namespaces, named only in unused usings (a namespace is exported only with a type).
namespace MsgPack
{
    internal static class NamespaceMarker { }
}

namespace MsgPack.Serialization
{
    internal static class NamespaceMarker { }
}
