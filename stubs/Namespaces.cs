// Stand-in for outside products whose namespaces the game only imports (DOTween, Highlighting System, Standard Assets image effects, UnityLib.Json, System.ArrayExtensions):
// no member of them is used. A namespace with no type is not written into the assembly, so each holds one internal marker for the game's `using` to find.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace HighlightingSystem { internal static class NamespaceMarker { } }
namespace UnityStandardAssets.ImageEffects { internal static class NamespaceMarker { } }
namespace UnityLib.Json { internal static class NamespaceMarker { } }
namespace System.ArrayExtensions { internal static class NamespaceMarker { } }
