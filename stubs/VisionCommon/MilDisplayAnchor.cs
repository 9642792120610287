namespace MilDisplay
{
    public class MilDisplayAnchor
    {
    }
}
