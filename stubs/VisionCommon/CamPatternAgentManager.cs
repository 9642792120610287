// Stand-in for the vision framework's camera pattern agents (VisionCommon): one agent per camera.
using System.Collections.Generic;

namespace VisionCommon
{
    public static class CamPatternAgentManager
    {
        private static readonly Dictionary<eCamId, CamPatternAgent> _agents = new Dictionary<eCamId, CamPatternAgent>();

        /// <summary>Made on first use.</summary>
        public static CamPatternAgent GetAgent(eCamId camId)
        {
            if (!_agents.TryGetValue(camId, out CamPatternAgent agent))
            {
                agent = new CamPatternAgent(camId);
                _agents[camId] = agent;
            }
            return agent;
        }
    }
}
