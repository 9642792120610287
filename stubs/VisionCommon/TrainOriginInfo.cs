namespace MilPattern
{
    public class TrainOriginInfo
    {
    }
}
