// Stand-in for the namespaces that src/ only imports (UnityEngine.Serialization, UnityEngine.SocialPlatforms, UnityEditor, UnityEditor.UI).
namespace UnityEngine.Serialization { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespacePlaceholder { } }
namespace UnityEditor { internal static class NamespacePlaceholder { } }
namespace UnityEditor.UI { internal static class NamespacePlaceholder { } }
