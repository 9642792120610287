// Stand-in for the framework's run parameter interface (MilPattern): what a pattern searches with.
namespace MilPattern
{
    public interface IRunParam
    {
        IRunParam Clone();
    }
}
