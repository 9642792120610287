namespace Aurora
{
    public class AuroraAnchor
    {
    }
}
