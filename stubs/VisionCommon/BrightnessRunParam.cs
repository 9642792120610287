namespace MilPattern
{
    public class BrightnessRunParam
    {
    }
}
