// Stand-in for the framework's pattern finder interface (MilPattern): a kept pattern's run parameters and storage.
namespace MilPattern
{
    public interface IPatternFinder
    {
        IRunParam GetRunParam();
        int SetRunParam(IRunParam runParam);
        /// <summary>Writes the pattern to its agent's store.</summary>
        int Save();
    }
}
