namespace VisionCommonUI.Resources
{
    public class StrTokens
    {
    }
}
