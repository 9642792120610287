namespace VisionCommon
{
    public class FovRecipe
    {
    }
}
