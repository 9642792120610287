// Stand-in for the vision framework UI's event name constants (VisionCommonUI), imported with `using static`.
namespace VisionCommonUI
{
    public static class EventConstant
    {
    }
}
