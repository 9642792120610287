// Stand-in for the vision framework's camera agent lookup (VisionCommon): one agent per camera device.
using System.Collections.Generic;

namespace VisionCommon
{
    public static class CameraAgentManager
    {
        private static readonly Dictionary<CameraBase, CameraAgentBase> _agents = new Dictionary<CameraBase, CameraAgentBase>();

        /// <summary>The agent of the camera in the FOV's recipe; null when the FOV or its camera is unknown.</summary>
        public static CameraAgentBase GetCameraAgent(FovInfo fovInfo)
        {
            var camRecipe = VisionRecipeManager.GetCamRecipe(fovInfo);
            if (camRecipe == null || !(VisionEnv.AuroraEnv.DeviceManager[camRecipe.CamId.ToString()] is CameraBase camera))
            {
                return null;
            }
            lock (_agents)
            {
                if (!_agents.TryGetValue(camera, out var agent))
                {
                    agent = _agents[camera] = new CameraAgentBase(camera);
                }
                return agent;
            }
        }
    }
}
