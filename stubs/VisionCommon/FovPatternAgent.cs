// Stand-in for the vision framework's pattern agent of a sub-system's FOVs (VisionCommon).
using Matrox.MatroxImagingLibrary;
using MilCommon;

namespace VisionCommon
{
    public class FovPatternAgent : PatternAgentBase
    {
        public FovPatternAgent(SubSysInfo subSysInfo)
            : base(subSysInfo.SubSysName)
        {
        }

        /// <summary>The MIL system of the board the camera's config names.</summary>
        public static MIL_ID GetMilSystemId(eCamId camId)
        {
            var camConfig = VisionEnv.AuroraEnv.DeviceManager.GetDeviceConfig(camId.ToString()) as CamConfig;
            if (camConfig == null)
            {
                return MIL.M_NULL;
            }
            return MilEnvironment.Instance.GetSystem(camConfig.CamConnConfig.BoardType, camConfig.CamConnConfig.BoardSlotPos);
        }

        /// <summary>The camera the FOV's recipe names.</summary>
        protected override MIL_ID GetMilSystemIdOf(PatternIndex patternIndex)
        {
            var fovInfo = (patternIndex as FovPatternIndex)?.FovInfo;
            CamRecipe camRecipe = fovInfo == null ? null : VisionRecipeManager.GetFovRecipe(fovInfo)?.CamRecipe;
            return camRecipe == null ? MIL.M_NULL : GetMilSystemId(camRecipe.CamId);
        }
    }
}
