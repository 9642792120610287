// Namespaces of the stood-in libraries that src files import without using a type from them;
// each holds one internal marker so that those using lines compile.
namespace Aurora { internal static class NamespaceMarker { } }
namespace Aurora.View.Common { internal static class NamespaceMarker { } }
namespace Aurora.Api.Config { internal static class NamespaceMarker { } }
namespace Aurora.Api.Utilities { internal static class NamespaceMarker { } }
