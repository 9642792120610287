namespace VisionCommon.Inspections
{
    public class InspectionsAnchor
    {
    }
}
