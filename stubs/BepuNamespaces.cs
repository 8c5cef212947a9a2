// Stands in for BEPUphysics v1 namespaces that the game names only in using-directives. A namespace is only
// seen from another assembly when a type lives in it, so each holds one internal, empty marker class.
namespace BEPUphysics.CollisionShapes.ConvexShapes { internal static class NamespaceMarker { } }
namespace BEPUphysics.Constraints.SingleEntity { internal static class NamespaceMarker { } }
namespace BEPUphysics.Constraints.TwoEntity { internal static class NamespaceMarker { } }
namespace BEPUphysics.Constraints.TwoEntity.Joints { internal static class NamespaceMarker { } }
namespace BEPUphysics.Constraints.TwoEntity.Motors { internal static class NamespaceMarker { } }
namespace BEPUphysics.Materials { internal static class NamespaceMarker { } }
namespace BEPUphysics.MathExtensions { internal static class NamespaceMarker { } }
namespace BEPUphysics.Paths.PathFollowing { internal static class NamespaceMarker { } }
