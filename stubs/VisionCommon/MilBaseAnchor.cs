namespace MilBase
{
    public class MilBaseAnchor
    {
    }
}
