// Stand-in for the vision framework's manual grab & find helpers (VisionSequence): agent lookup, find & draw, and clearing what was drawn.
using System.Collections.Generic;
using System.Linq;
using Aurora.Api;
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace VisionSequence.Pattern
{
    public static class GrabFindSeqUtil
    {
        private static readonly Logger _logger = new Logger("GrabFindSeqUtil");

        /// <summary>The display each FOV's last manual result was drawn on.</summary>
        private static readonly Dictionary<FovInfo, ICameraDisplay> _drawnDisplays = new Dictionary<FovInfo, ICameraDisplay>();

        /// <summary>
        /// Clears the result graphics that the manual sequences drew for the FOVs of this sub-system.
        /// </summary>
        public static void Clear(SubSysInfo subSysInfo)
        {
            foreach (FovInfo fovInfo in _drawnDisplays.Keys.Where(f => f.ToSubSysInfo().Equals(subSysInfo)).ToList())
            {
                _drawnDisplays[fovInfo].ClearMeasureGraphics(eGraphicToClear.Measure);
                _drawnDisplays.Remove(fovInfo);
            }
        }

        /// <summary>
        /// The agent that holds the pattern: the FOV sub-system's for a FovPatternInfo, else the one of
        /// the camera in the FOV recipe (as the pattern lists and ForceOkView pick it).
        /// </summary>
        public static PatternAgentBase GetPatternAgent(FovInfo fovInfo, PatternInfo patternInfo)
        {
            if (patternInfo is FovPatternInfo)
            {
                return FovPatternAgentManager.GetAgent(fovInfo.ToSubSysInfo());
            }
            return CamPatternAgentManager.GetAgent(VisionRecipeManager.GetFovRecipe(fovInfo).CamRecipe.CamId);
        }

        /// <summary>Finds the pattern in the image and draws the result on the display.</summary>
        public static PatternResult FindAndDraw(FovInfo fovInfo, PatternInfo patternInfo, MIL_ID image, ICameraDisplay display)
        {
            PatternAgentBase patternAgent = GetPatternAgent(fovInfo, patternInfo);
            PatternResult result = patternAgent.Find(patternInfo, image, null);
            patternAgent.Draw(patternInfo, result, display);
            _drawnDisplays[fovInfo] = display;
            _logger.I($"{fovInfo} pattern {patternInfo.GetPatternId()}: {result.Status}", "FindAndDraw");
            return result;
        }
    }
}
