// Stand-in for the framework's brightness run parameters (MilPattern).
namespace MilPattern
{
    public class BrightnessRunParam : RunParamBase
    {
    }
}
