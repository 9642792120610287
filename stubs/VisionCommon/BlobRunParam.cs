namespace MilPattern
{
    public class BlobRunParam
    {
    }
}
