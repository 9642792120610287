namespace Aurora.Api.Utilities
{
    public class UtilitiesAnchor
    {
    }
}
