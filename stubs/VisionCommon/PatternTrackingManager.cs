// Stand-in for the vision framework's pattern tracking history (VisionCommon): the latest found crosses of each FOV.
using System.Collections.Generic;
using System.Linq;

namespace VisionCommon
{
    public static class PatternTrackingManager
    {
        /// <summary>Older crosses are dropped past this many per FOV.</summary>
        private const int MAX_CROSSES = 100;

        private static readonly Dictionary<FovInfo, List<Cross>> _crosses = new Dictionary<FovInfo, List<Cross>>();

        public static void AddCross(FovInfo fovInfo, Cross cross)
        {
            lock (_crosses)
            {
                if (!_crosses.TryGetValue(fovInfo, out var list))
                {
                    list = _crosses[fovInfo] = new List<Cross>();
                }
                list.Add(cross);
                if (list.Count > MAX_CROSSES)
                {
                    list.RemoveAt(0);
                }
            }
        }

        /// <summary>The last count crosses of the FOV, oldest first (a new list).</summary>
        public static List<Cross> GetCrosses(FovInfo fovInfo, int count)
        {
            lock (_crosses)
            {
                return _crosses.TryGetValue(fovInfo, out var list) ? list.Skip(list.Count - count).ToList() : new List<Cross>();
            }
        }
    }
}
