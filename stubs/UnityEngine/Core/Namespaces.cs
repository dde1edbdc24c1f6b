// Stand-in for UnityEngine (Unity 4 engine): namespaces the game only names in a `using` (a namespace needs a type to exist in a referenced assembly).
namespace UnityEngine.SocialPlatforms { internal static partial class NamespaceMarker { } }
namespace UnityEngine.UI { internal static partial class NamespaceMarker { } }
