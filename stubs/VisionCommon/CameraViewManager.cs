// Stand-in for the vision framework's registry of camera views (VisionCommon): views by screen and FOV, and the FOVs sharing each screen slot.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VisionCommon
{
    /// <summary>
    /// Of the FOVs that share a slot, one view is shown at a time; SetVisibilities picks which.
    /// </summary>
    public class CameraViewManager
    {
        public static CameraViewManager Instance { get; } = new CameraViewManager();

        private readonly object _lock = new object();
        private readonly Dictionary<(eDisplayType, FovInfo), ICameraView> _views = new Dictionary<(eDisplayType, FovInfo), ICameraView>();
        private readonly Dictionary<(eDisplayType, eFovUiPos), List<FovInfo>> _slots = new Dictionary<(eDisplayType, eFovUiPos), List<FovInfo>>();

        /// <summary>Adds the FOV to the slot's list, once, in registration order.</summary>
        public void SetSameUiPosFovInfos(eDisplayType displayType, eFovUiPos pos, FovInfo fovInfo)
        {
            lock (_lock)
            {
                if (!_slots.TryGetValue((displayType, pos), out var fovInfos))
                {
                    fovInfos = _slots[(displayType, pos)] = new List<FovInfo>();
                }
                if (!fovInfos.Contains(fovInfo))
                {
                    fovInfos.Add(fovInfo);
                }
            }
        }

        /// <summary>A copy of the slot's FOVs; empty for an unknown slot.</summary>
        public List<FovInfo> GetSameUiPosFovInfos(eDisplayType displayType, eFovUiPos pos)
        {
            lock (_lock)
            {
                return _slots.TryGetValue((displayType, pos), out var fovInfos) ? fovInfos.ToList() : new List<FovInfo>();
            }
        }

        /// <summary>
        /// Registers the view and names it; it starts shown only when its FOV is the first of its slot.
        /// </summary>
        public void SetCameraView(eDisplayType displayType, FovInfo fovInfo, ICameraView view)
        {
            var recipe = VisionRecipeManager.GetFovRecipe(fovInfo);
            var pos = VisionRecipeManager.GetFovUiPos(recipe, displayType);
            lock (_lock)
            {
                _views[(displayType, fovInfo)] = view;
            }
            view.SetDisplayName(VisionRecipeManager.GetDisplayName(fovInfo.SubSysName, recipe?.FovName));
            var first = GetSameUiPosFovInfos(displayType, pos).FirstOrDefault();
            SetVisible(view, first == null || first.Equals(fovInfo));
        }

        /// <summary>Shows the FOV's view and hides the other views of the slot.</summary>
        public void SetVisibilities(FovInfo fovInfo, eFovUiPos pos, eDisplayType displayType)
        {
            foreach (var each in GetSameUiPosFovInfos(displayType, pos))
            {
                ICameraView view;
                lock (_lock)
                {
                    _views.TryGetValue((displayType, each), out view);
                }
                if (view != null)
                {
                    SetVisible(view, each.Equals(fovInfo));
                }
            }
        }

        public void Remove(eDisplayType displayType, eFovUiPos pos, FovInfo fovInfo)
        {
            lock (_lock)
            {
                _views.Remove((displayType, fovInfo));
                if (_slots.TryGetValue((displayType, pos), out var fovInfos))
                {
                    fovInfos.Remove(fovInfo);
                }
            }
        }

        private static void SetVisible(ICameraView view, bool isVisible)
        {
            if (view is UIElement element)
            {
                element.Dispatcher.Invoke(() => element.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed);
            }
        }
    }
}
