// Stand-in for the framework's blob run parameters (MilPattern).
namespace MilPattern
{
    public class BlobRunParam : RunParamBase
    {
    }
}
