// Stand-in for the vision framework's pattern agent (VisionCommon): keeps the patterns of a sub-system or camera and runs them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Matrox.MatroxImagingLibrary;
using MilPattern;

namespace VisionCommon
{
    /// <summary>
    /// Patterns are kept by index key. Create/SetRunParam/Train change the kept pattern; Save
    /// writes it to "Patterns/{agent}/{Scope_Id_SubId}.xml" under VisionSetting.RootDirPath (in
    /// memory only when the root is empty), and ReloadPattern reads it back. Int results are 0
    /// (ErrorCodes.FUNC_OK) on success.
    /// </summary>
    public abstract class PatternAgentBase
    {
        private readonly string _name;
        private readonly Dictionary<string, MilPattern.Pattern> _patterns = new Dictionary<string, MilPattern.Pattern>();
        private readonly HashSet<string> _loadedScopes = new HashSet<string>();

        protected PatternAgentBase(string name)
        {
            _name = name;
        }

        #region Pattern store
        string GetDirPath()
        {
            string root = VisionSettingManager.VisionSetting.RootDirPath;
            return string.IsNullOrEmpty(root) ? null : Path.Combine(root, "Patterns", _name);
        }

        /// <summary>Reads the saved patterns of the index's scope the first time the scope is asked for.</summary>
        void LoadScope(PatternIndex sameScope)
        {
            string dirPath = GetDirPath();
            if (!_loadedScopes.Add(sameScope.Scope) || dirPath == null || !Directory.Exists(dirPath))
            {
                return;
            }
            foreach (XElement e in Directory.GetFiles(dirPath, sameScope.Scope + "_*.xml").Select(XElement.Load).Where(e => (string)e.Attribute("Scope") == sameScope.Scope))
            {
                MilPattern.Pattern pattern = MilPattern.Pattern.FromXml(this, e, sameScope);
                pattern.Info.MilSystemId = GetMilSystemIdOf(pattern.Info.PatternIndex);
                _patterns[pattern.Info.PatternIndex.Key] = pattern;
            }
        }

        /// <summary>The MIL system of the camera a pattern index belongs to.</summary>
        protected abstract MIL_ID GetMilSystemIdOf(PatternIndex patternIndex);

        MilPattern.Pattern Get(PatternIndex patternIndex)
        {
            LoadScope(patternIndex);
            return _patterns.TryGetValue(patternIndex.Key, out MilPattern.Pattern pattern) ? pattern : null;
        }

        /// <summary>Copies of the kept infos of the scope that pass the filter, by id then sub id.</summary>
        List<PatternInfo> Select(PatternInfo patternInfo, System.Func<PatternIndex, bool> filter)
        {
            LoadScope(patternInfo.PatternIndex);
            return _patterns.Values.Select(p => p.Info)
                .Where(pi => pi.PatternIndex.Scope == patternInfo.PatternIndex.Scope && filter(pi.PatternIndex))
                .OrderBy(pi => pi.GetPatternId()).ThenBy(pi => pi.GetPatternSubId())
                .Select(pi => pi.Clone() as PatternInfo).ToList();
        }

        internal int Write(MilPattern.Pattern pattern)
        {
            string dirPath = GetDirPath();
            if (dirPath != null)
            {
                Directory.CreateDirectory(dirPath);
                pattern.ToXml().Save(Path.Combine(dirPath, pattern.Info.PatternIndex.Key + ".xml"));
            }
            return ErrorCodes.FUNC_OK;
        }
        #endregion

        public bool IsPatternExist(PatternIndex patternIndex)
        {
            return Get(patternIndex) != null;
        }

        /// <summary>Fails when a pattern already has this index.</summary>
        public int Create(PatternInfo patternInfo)
        {
            if (IsPatternExist(patternInfo.PatternIndex) || patternInfo.PatternType == ePatternType.NoPattern)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            _patterns[patternInfo.PatternIndex.Key] = new MilPattern.Pattern(this, patternInfo.Clone() as PatternInfo);
            return ErrorCodes.FUNC_OK;
        }

        /// <summary>Takes the info as it is now (description, activation, light, pre-processing) and writes the pattern.</summary>
        public int Save(PatternInfo patternInfo)
        {
            MilPattern.Pattern pattern = Get(patternInfo.PatternIndex);
            if (pattern == null)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            pattern.Info = patternInfo.Clone() as PatternInfo;
            return Write(pattern);
        }

        public int Remove(PatternInfo patternInfo)
        {
            return Remove(patternInfo.PatternIndex);
        }

        public int Remove(PatternIndex patternIndex)
        {
            if (Get(patternIndex) == null)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            _patterns.Remove(patternIndex.Key);
            string dirPath = GetDirPath();
            if (dirPath != null)
            {
                File.Delete(Path.Combine(dirPath, patternIndex.Key + ".xml"));
            }
            return ErrorCodes.FUNC_OK;
        }

        /// <summary>Drops unsaved changes: the pattern is read again from its file, if it has one.</summary>
        public int ReloadPattern(PatternInfo patternInfo)
        {
            string dirPath = GetDirPath();
            string file = dirPath == null ? null : Path.Combine(dirPath, patternInfo.PatternIndex.Key + ".xml");
            if (file == null || !File.Exists(file))
            {
                return ErrorCodes.FUNC_FAIL;
            }
            MilPattern.Pattern pattern = MilPattern.Pattern.FromXml(this, XElement.Load(file), patternInfo.PatternIndex);
            pattern.Info.MilSystemId = GetMilSystemIdOf(pattern.Info.PatternIndex);
            _patterns[patternInfo.PatternIndex.Key] = pattern;
            return ErrorCodes.FUNC_OK;
        }

        /// <summary>Copies the source pattern (params, model, mask) to the destination index, replacing what is there.</summary>
        public int CopyPattern(PatternIndex srcIndex, PatternIndex destIndex)
        {
            MilPattern.Pattern src = Get(srcIndex);
            if (src == null)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            var info = src.Info.Clone() as PatternInfo;
            info.PatternIndex = destIndex.Clone() as PatternIndex;
            _patterns[destIndex.Key] = MilPattern.Pattern.FromXml(this, src.ToXml(), info.PatternIndex);
            _patterns[destIndex.Key].Info = info;
            return ErrorCodes.FUNC_OK;
        }

        public IPatternFinder GetPattern(PatternInfo patternInfo)
        {
            return GetPattern(patternInfo.PatternIndex);
        }

        public IPatternFinder GetPattern(PatternIndex patternIndex)
        {
            return Get(patternIndex);
        }

        /// <summary>A copy of the kept info, or null.</summary>
        public PatternInfo GetPatternInfo(PatternIndex patternIndex)
        {
            return Get(patternIndex)?.Info.Clone() as PatternInfo;
        }

        public PatternInfo GetMainPatternInfo(PatternInfo patternInfo)
        {
            return GetMainPatternInfo(patternInfo.PatternIndex);
        }

        public PatternInfo GetMainPatternInfo(PatternIndex patternIndex)
        {
            var mainIndex = patternIndex.Clone() as PatternIndex;
            mainIndex.PatternSubId = 0;
            return GetPatternInfo(mainIndex);
        }

        public static PatternIndex GetSubPatternIndex(PatternInfo patternInfo, int patternSubId)
        {
            var subIndex = patternInfo.PatternIndex.Clone() as PatternIndex;
            subIndex.PatternSubId = patternSubId;
            return subIndex;
        }

        /// <summary>The main patterns (sub id 0) of the info's scope.</summary>
        public List<PatternInfo> GetMainPatterns(PatternInfo patternInfo)
        {
            return Select(patternInfo, index => index.PatternSubId == 0);
        }

        public List<PatternInfo> GetMainPatterns(PatternInfo patternInfo, ePatternType patternType)
        {
            return GetMainPatterns(patternInfo).Where(pi => pi.PatternType == patternType).ToList();
        }

        /// <summary>The sub-patterns (sub id 1 and up) of the info's pattern id.</summary>
        public List<PatternInfo> GetSubPatterns(PatternInfo patternInfo)
        {
            return Select(patternInfo, index => index.PatternId == patternInfo.GetPatternId() && index.PatternSubId > 0);
        }

        /// <summary>The main pattern and its sub-patterns.</summary>
        public List<PatternInfo> GetMainSubPatterns(PatternInfo patternInfo)
        {
            return Select(patternInfo, index => index.PatternId == patternInfo.GetPatternId());
        }

        public bool HasSubPattern(PatternInfo patternInfo)
        {
            return GetSubPatterns(patternInfo).Count > 0;
        }

        /// <summary>Ids of the other main patterns of the scope, the ones this pattern can be fixtured on.</summary>
        public IEnumerable<int> GetFixturePatternIndexListForFov(PatternInfo patternInfo)
        {
            return GetMainPatterns(patternInfo).Select(pi => pi.GetPatternId()).Where(id => id != patternInfo.GetPatternId()).ToList();
        }

        public IRunParam GetRunParam(PatternInfo patternInfo)
        {
            return Get(patternInfo.PatternIndex)?.GetRunParam();
        }

        public int SetRunParam(PatternInfo patternInfo, IRunParam runParam)
        {
            return Get(patternInfo.PatternIndex)?.SetRunParam(runParam) ?? ErrorCodes.FUNC_FAIL;
        }

        public object GetTrainParam(PatternInfo patternInfo)
        {
            return Get(patternInfo.PatternIndex)?.GetTrainParam();
        }

        public int Train(PatternInfo patternInfo, object trainParam)
        {
            return Get(patternInfo.PatternIndex)?.Train(trainParam) ?? ErrorCodes.FUNC_FAIL;
        }

        /// <summary>Trained with an image (image model or correlation), so it has a train ROI and origin.</summary>
        public bool IsTrainPattern(PatternInfo patternInfo)
        {
            MilPattern.Pattern pattern = Get(patternInfo.PatternIndex);
            return pattern != null && pattern.IsTrained() && pattern.GetTrainParam() is ImageTrainParam;
        }

        /// <summary>
        /// Searches the image with the kept run parameters; findParam may be a ROI that replaces
        /// the find ROI (anything else is ignored). A block pattern is found when both of its line
        /// patterns are: a line intersection where the two lines cross (not for parallel lines), a
        /// line width at their midpoint. Inactive or unknown patterns are not found.
        /// </summary>
        public PatternResult Find(PatternInfo patternInfo, MIL_ID imageId, object findParam = null)
        {
            MilPattern.Pattern pattern = Get(patternInfo.PatternIndex);
            if (pattern == null || !patternInfo.IsActivated)
            {
                return new PatternResult();
            }
            if (PatternConstants.IsPatternBlock(pattern.Info.PatternType))
            {
                return FindBlock(pattern, imageId);
            }
            var runParam = pattern.GetRunParam() as RunParamBase;
            return pattern.Find(imageId, findParam as ROI ?? runParam?.FindROI);
        }

        PatternResult FindBlock(MilPattern.Pattern pattern, MIL_ID imageId)
        {
            var result = new PatternResult();
            var lineResults = new List<BaseResult>();
            foreach (int id in pattern.GetPatternBlockIds())
            {
                var lineIndex = pattern.Info.PatternIndex.Clone() as PatternIndex;
                lineIndex.PatternId = id;
                lineIndex.PatternSubId = 0;
                PatternInfo lineInfo = GetPatternInfo(lineIndex);
                PatternResult lineResult = lineInfo == null ? new PatternResult() : Find(lineInfo, imageId);
                if (lineResult.Status != eFoundStatus.OK)
                {
                    return result;
                }
                lineResults.Add(lineResult.Results[0]);
            }
            ImagePoint position = pattern.Info.PatternType == ePatternType.LineIntersection
                ? ImageFinder.Intersect(lineResults[0], lineResults[1])
                : new ImagePoint(lineResults.Average(r => r.ImagePosition.X), lineResults.Average(r => r.ImagePosition.Y));
            if (position == null)
            {
                return result;
            }
            result.Status = eFoundStatus.OK;
            result.Results.Add(new BaseResult
            {
                ImagePosition = position,
                Angle = Angle.CreateWithDegree(lineResults.Average(r => r.Angle.Degree)),
                Score = lineResults.Average(r => r.Score),
            });
            return result;
        }

        /// <summary>
        /// Draws the searched ROI and, per result, a cross and "description score": green when
        /// found, red when not. With foundOnly, a result that was not found draws nothing.
        /// </summary>
        public int Draw(PatternInfo patternInfo, PatternResult patternResult, ICameraDisplay cameraDisplay, bool foundOnly = false)
        {
            if (patternResult == null || cameraDisplay == null)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            bool isFound = patternResult.Status == eFoundStatus.OK;
            if (!isFound && foundOnly)
            {
                return ErrorCodes.FUNC_OK;
            }
            eColor color = isFound ? eColor.Green : eColor.Red;
            if (patternResult.FindRoi != null)
            {
                cameraDisplay.AddRoi(patternResult.FindRoi, color);
            }
            foreach (BaseResult result in patternResult.Results)
            {
                cameraDisplay.AddCross(new Cross(result.ImagePosition, result.Angle, 20), color);
                cameraDisplay.AddTextList(color, result.ImagePosition, new List<string> { $"{patternInfo.Description} {result.Score:0.0}" });
            }
            return ErrorCodes.FUNC_OK;
        }
    }
}
