// Namespaces of the stood-in libraries that src files import without using a type from them;
// each holds one internal marker so that those using lines compile.
namespace VisionCommon.Datas { internal static class NamespaceMarker { } }
namespace VisionCommon.Devices { internal static class NamespaceMarker { } }
namespace VisionCommon.Directors { internal static class NamespaceMarker { } }
namespace VisionCommon.Events { internal static class NamespaceMarker { } }
namespace VisionCommon.Helpers { internal static class NamespaceMarker { } }
namespace VisionCommon.Input { internal static class NamespaceMarker { } }
namespace VisionCommon.Inspections { internal static class NamespaceMarker { } }
namespace VisionCommon.Pattern.LightParam { internal static class NamespaceMarker { } }
namespace MilBase { internal static class NamespaceMarker { } }
namespace MilDevice { internal static class NamespaceMarker { } }
namespace MilDisplay { internal static class NamespaceMarker { } }
namespace MilEnv { internal static class NamespaceMarker { } }
namespace MilFinder { internal static class NamespaceMarker { } }
namespace MilPrim { internal static class NamespaceMarker { } }
namespace VisionCommon.PatternFinderImpl { internal static class NamespaceMarker { } }
