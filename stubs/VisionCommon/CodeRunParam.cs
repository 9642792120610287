// Stand-in for the framework's barcode run parameters (MilPattern).
namespace MilPattern
{
    public class CodeRunParam : RunParamBase
    {
    }
}
