namespace MilPattern
{
    public class CaliperRunParam
    {
    }
}
