// Stand-in for the vision framework's registry of teaching motion directors, one per sub-system (VisionDirector).
using System.Collections.Concurrent;
using VisionCommon;

namespace VisionDirector
{
    public class TeachingDirectorManager
    {
        private readonly ConcurrentDictionary<SubSysInfo, MotionDirector> _directors = new ConcurrentDictionary<SubSysInfo, MotionDirector>();

        public static TeachingDirectorManager Instance { get; } = new TeachingDirectorManager();

        /// <summary>
        /// The sub-system's director, made on first use.
        /// </summary>
        public MotionDirector GetDirector(SubSysInfo subSysInfo)
        {
            return _directors.GetOrAdd(subSysInfo, s => new MotionDirector(s));
        }
    }
}
