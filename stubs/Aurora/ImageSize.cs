namespace Aurora.Api.DataType
{
    public class ImageSize
    {
    }
}
