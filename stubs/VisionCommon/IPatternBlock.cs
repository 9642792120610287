// Stand-in for the framework's pattern block interface (MilPattern): a pattern built from two line patterns.
using System.Collections.Generic;

namespace MilPattern
{
    public interface IPatternBlock
    {
        /// <summary>The two line pattern ids; -1 where none is chosen.</summary>
        List<int> GetPatternBlockIds();
    }
}
