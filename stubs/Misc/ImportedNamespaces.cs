// Stand-in for plug-in namespaces that the game's files import but take no name from (FullInspector, FullSerializer,
// Spine, Mopsicus.InfiniteScroll, Heavy.Entity, P31.Challenges, P31RestKit, Valteren.KongRender): each only has to exist.
namespace FullInspector { internal static class NamespaceMarker { } }
namespace FullSerializer { internal static class NamespaceMarker { } }
namespace Spine { internal static class NamespaceMarker { } }
namespace Mopsicus.InfiniteScroll { internal static class NamespaceMarker { } }
namespace Heavy.Entity { internal static class NamespaceMarker { } }
namespace P31.Challenges { internal static class NamespaceMarker { } }
namespace P31RestKit { internal static class NamespaceMarker { } }
namespace Valteren.KongRender { internal static class NamespaceMarker { } }
