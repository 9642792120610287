// Keeps the host platform's namespace Aurora.Api.Utilities present for the src files that import it; they use no type from it.
namespace Aurora.Api.Utilities
{
    public class UtilitiesAnchor
    {
    }
}
