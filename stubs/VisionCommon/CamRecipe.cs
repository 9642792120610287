namespace VisionCommon
{
    public class CamRecipe
    {
    }
}
