// Stand-in for the vision framework's inspection result status (VisionInspector).
namespace VisionInspector
{
    public enum InspStatus
    {
        Pass,
    }
}
