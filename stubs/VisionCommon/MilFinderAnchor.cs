namespace MilFinder
{
    public class MilFinderAnchor
    {
    }
}
