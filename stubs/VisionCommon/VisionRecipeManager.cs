// Stand-in for the vision framework's recipe store (VisionCommon): FOV, calibration and pattern recipes, in memory and in VisionRecipe.xml under the root folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aurora.Api;
using VisionCalibrator;

namespace VisionCommon
{
    /// <summary>
    /// Loads on first use (without an event). The getters hand out the live recipe objects, so edits followed by Save
    /// are written back. Load and Save publish VisionEventId.RECIPE_UPDATED.
    /// </summary>
    public static class VisionRecipeManager
    {
        private class SubSysRecipe
        {
            public bool ForceOkEnabled;
            public CalRecipe CalRecipe = new CalRecipe();
            public List<(FovInfo Info, FovRecipe Recipe)> Fovs = new List<(FovInfo, FovRecipe)>();
        }

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, SubSysRecipe> _subSystems = new Dictionary<string, SubSysRecipe>();
        private static bool _loaded;

        private static string FilePath => string.IsNullOrEmpty(VisionSettingManager.VisionSetting.RootDirPath)
            ? null : Path.Combine(VisionSettingManager.VisionSetting.RootDirPath, "VisionRecipe.xml");

        /// <summary>Replaces the recipes with the file's; without a root folder or file, none remain.</summary>
        public static void Load()
        {
            lock (_lock)
            {
                LoadFile();
            }
            PublishUpdate();
        }

        private static void LoadFile()
        {
            _subSystems.Clear();
            _loaded = true;
            var path = FilePath;
            if (path != null && File.Exists(path))
            {
                foreach (var s in XDocument.Load(path).Root.Elements("SubSys"))
                {
                    var subSys = GetOrAddSubSys((string)s.Attribute("Name"));
                    subSys.ForceOkEnabled = (bool?)s.Attribute("ForceOkEnabled") ?? false;
                    subSys.CalRecipe.CoordSystem = new CoordSystem(Angle.CreateWithDegree((double?)s.Attribute("CoordRotationX") ?? 0),
                        (eFlipY)Enum.Parse(typeof(eFlipY), (string)s.Attribute("CoordFlipY") ?? "None"));
                    foreach (var f in s.Elements("Fov"))
                    {
                        AddFov(subSys, FovRecipe.FromXml((string)s.Attribute("Name"), f));
                    }
                }
            }
        }

        /// <summary>Writes every recipe to the file; without a root folder they stay in memory only.</summary>
        public static void Save()
        {
            lock (_lock)
            {
                var path = FilePath;
                if (path != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    new XElement("VisionRecipe", _subSystems.Select(s => new XElement("SubSys",
                        new XAttribute("Name", s.Key),
                        new XAttribute("ForceOkEnabled", s.Value.ForceOkEnabled),
                        new XAttribute("CoordRotationX", s.Value.CalRecipe.CoordSystem.RotationX.Degree),
                        new XAttribute("CoordFlipY", s.Value.CalRecipe.CoordSystem.FlipY),
                        s.Value.Fovs.Select(f => f.Recipe.ToXml())))).Save(path);
                }
            }
            PublishUpdate();
        }

        /// <summary>Adds (or replaces) the recipe of its sub-system and FOV id; returns its FovInfo.</summary>
        public static FovInfo AddFovRecipe(FovRecipe fovRecipe)
        {
            lock (_lock)
            {
                EnsureLoaded();
                return AddFov(GetOrAddSubSys(fovRecipe.SubSysName), fovRecipe);
            }
        }

        /// <summary>The stored FovInfo equal to fovInfo, or null when no recipe holds that FOV.</summary>
        public static FovInfo GetFovInfo(FovInfo fovInfo)
        {
            return Find(fovInfo).Info;
        }

        public static FovRecipe GetFovRecipe(FovInfo fovInfo)
        {
            return Find(fovInfo).Recipe;
        }

        public static CamRecipe GetCamRecipe(FovInfo fovInfo)
        {
            return GetFovRecipe(fovInfo)?.CamRecipe;
        }

        public static CalFovRecipe GetCalFovRecipe(FovInfo fovInfo)
        {
            return GetFovRecipe(fovInfo)?.CalFovRecipe;
        }

        public static RefPointRecipe GetRefPointRecipe(FovInfo fovInfo)
        {
            return GetFovRecipe(fovInfo)?.RefPointRecipe;
        }

        /// <summary>The FOV's reference point in calibrated units (a copy).</summary>
        public static StaticPoint GetRefPoint(FovInfo fovInfo)
        {
            var offset = GetRefPointRecipe(fovInfo)?.Offset;
            return offset == null ? null : new StaticPoint(offset.X, offset.Y);
        }

        public static PatternRecipe GetPatternRecipe(SubSysInfo subSysInfo, int fovId)
        {
            return GetFovRecipe(new FovInfo(subSysInfo.SubSysName, fovId, null))?.PatternRecipe;
        }

        public static CalRecipe GetCalRecipe(SubSysInfo subSysInfo)
        {
            return GetSubSys(subSysInfo)?.CalRecipe;
        }

        public static bool IsForceOkEnaled(SubSysInfo subSysInfo)
        {
            return GetSubSys(subSysInfo)?.ForceOkEnabled ?? false;
        }

        /// <summary>A FOV keeps its slot on every kind of screen.</summary>
        public static eFovUiPos GetFovUiPos(FovRecipe fovRecipe, eDisplayType displayType)
        {
            return fovRecipe?.UiPos ?? eFovUiPos.NONE;
        }

        /// <summary>"SubSys - Fov", e.g. "Main - Align1".</summary>
        public static string GetDisplayName(string subSysName, string fovName)
        {
            return $"{subSysName} - {fovName}";
        }

        private static void EnsureLoaded()
        {
            if (!_loaded)
            {
                LoadFile();
            }
        }

        private static SubSysRecipe GetSubSys(SubSysInfo subSysInfo)
        {
            lock (_lock)
            {
                EnsureLoaded();
                return _subSystems.TryGetValue(subSysInfo.SubSysName, out var subSys) ? subSys : null;
            }
        }

        private static (FovInfo Info, FovRecipe Recipe) Find(FovInfo fovInfo)
        {
            lock (_lock)
            {
                EnsureLoaded();
                if (fovInfo != null && _subSystems.TryGetValue(fovInfo.SubSysName, out var subSys))
                {
                    return subSys.Fovs.FirstOrDefault(f => f.Info.Equals(fovInfo));
                }
                return default;
            }
        }

        private static SubSysRecipe GetOrAddSubSys(string name)
        {
            if (!_subSystems.TryGetValue(name, out var subSys))
            {
                subSys = _subSystems[name] = new SubSysRecipe();
            }
            return subSys;
        }

        private static FovInfo AddFov(SubSysRecipe subSys, FovRecipe fovRecipe)
        {
            var info = new FovInfo(fovRecipe.SubSysName, fovRecipe.FovId, fovRecipe.FovName);
            subSys.Fovs.RemoveAll(f => f.Info.Equals(info));
            subSys.Fovs.Add((info, fovRecipe));
            return info;
        }

        private static void PublishUpdate()
        {
            VisionEnv.AuroraEnv.EventPublisher.Publish(new EventMessage(nameof(VisionRecipeManager), VisionEventId.RECIPE_UPDATED, null));
        }
    }
}
