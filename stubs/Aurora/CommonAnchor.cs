namespace Aurora.View.Common
{
    public class CommonAnchor
    {
    }
}
