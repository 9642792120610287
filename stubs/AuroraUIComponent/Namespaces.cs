// Namespaces of the stood-in libraries that src files import without using a type from them;
// each holds one internal marker so that those using lines compile.
namespace AuroraUIComponent.ImageBoardBase { internal static class NamespaceMarker { } }
