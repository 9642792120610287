namespace Actions
{
    public enum CustomGraphicAttribute
    {
    }
}
