namespace MilPattern
{
    public class Pattern
    {
    }
}
