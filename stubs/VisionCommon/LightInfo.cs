// Stand-in for the vision framework's light setting of a pattern (VisionCommon): one level per channel.
using System.Collections.Generic;

namespace VisionCommon
{
    public class LightInfo
    {
        public List<int> Levels { get; set; } = new List<int>();

        public LightInfo Clone()
        {
            return new LightInfo { Levels = new List<int>(Levels) };
        }
    }
}
