namespace VisionInspector
{
    public enum InspStatus
    {
    }
}
