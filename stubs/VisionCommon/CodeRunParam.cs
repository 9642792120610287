namespace MilPattern
{
    public class CodeRunParam
    {
    }
}
