namespace MilPrim
{
    public class MilPrimAnchor
    {
    }
}
