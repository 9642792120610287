// Stand-in for the host equipment's teaching motion (VisionCommon).
using Aurora.Api.Devices;
using VisionDirector;

namespace VisionCommon
{
    public class TeachingMotionManager
    {
        /// <summary>
        /// Moves the FOV's sub-system axes by the offset: its director keeps the new target.
        /// </summary>
        public void RelMove(FovInfo fovInfo, Position offset)
        {
            TeachingDirectorManager.Instance.GetDirector(fovInfo.ToSubSysInfo()).RelMove(offset);
        }
    }
}
