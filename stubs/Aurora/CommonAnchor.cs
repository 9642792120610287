// Keeps the host platform's namespace Aurora.View.Common present for the src files that import it; they use no type from it.
namespace Aurora.View.Common
{
    public class CommonAnchor
    {
    }
}
