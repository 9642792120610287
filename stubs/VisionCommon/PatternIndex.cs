// Stand-in for the vision framework's pattern index (VisionCommon): scope, pattern id and sub id.
using System;

namespace VisionCommon
{
    /// <summary>
    /// Sub id 0 is the main pattern; 1 and up are its sub-patterns. The scope (a FOV or a camera)
    /// groups the patterns that one agent keeps apart.
    /// </summary>
    public abstract class PatternIndex : ICloneable
    {
        public int PatternId { get; set; }
        public int PatternSubId { get; set; }

        public abstract string Scope { get; }

        /// <summary>"Scope_Id_SubId", e.g. "Fov1_3_0"; the agent's key and file name.</summary>
        public string Key => $"{Scope}_{PatternId}_{PatternSubId}";

        protected PatternIndex(int patternId, int patternSubId)
        {
            PatternId = patternId;
            PatternSubId = patternSubId;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
