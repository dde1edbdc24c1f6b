// Stand-in for the Parse wrapper and the Parse SDK's namespace; the SDK is absent, so there is nothing to set up.
public static class ParseManager
{
    public static void Initialize() { }
}

namespace Parse
{
    // A namespace reaches other assemblies only through a type in it.
    internal static class NamespaceMarker { }
}
