// Stand-in for the vision framework's FOV pattern agents (VisionCommon): one agent per sub-system.
using System.Collections.Generic;

namespace VisionCommon
{
    public static class FovPatternAgentManager
    {
        private static readonly Dictionary<SubSysInfo, FovPatternAgent> _agents = new Dictionary<SubSysInfo, FovPatternAgent>();

        /// <summary>Made on first use; FOVs of the same sub-system share it.</summary>
        public static FovPatternAgent GetAgent(SubSysInfo subSysInfo)
        {
            if (!_agents.TryGetValue(subSysInfo, out FovPatternAgent agent))
            {
                agent = new FovPatternAgent(subSysInfo);
                _agents[subSysInfo] = agent;
            }
            return agent;
        }
    }
}
