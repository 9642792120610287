// Stand-in for the vision framework's live button switcher (VisionCommon): a view's live start/stop buttons follow its camera's live state.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VisionCommon
{
    public static class CamLiveBtnManager
    {
        private static readonly Dictionary<(eDisplayType, FovInfo), IDisposable> _subscriptions = new Dictionary<(eDisplayType, FovInfo), IDisposable>();

        /// <summary>
        /// Start shows while the FOV's camera is not live, Stop while it is (CAMERA_LIVE_CHANGED).
        /// A second call for the same view replaces the first.
        /// </summary>
        public static void SetLiveBtnsForVisibility(eDisplayType displayType, FovInfo fovInfo, Button btnLiveStart, Button btnLiveStop)
        {
            var camName = VisionRecipeManager.GetCamRecipe(fovInfo)?.CamId.ToString();
            Action<bool> show = isLive =>
            {
                btnLiveStart.Visibility = isLive ? Visibility.Collapsed : Visibility.Visible;
                btnLiveStop.Visibility = isLive ? Visibility.Visible : Visibility.Collapsed;
            };
            show(false);

            var subscription = VisionEnv.AuroraEnv.EventObservable.AsObservable(VisionEventId.CAMERA_LIVE_CHANGED)
                .Subscribe(msg =>
                {
                    if (msg.From == camName)
                    {
                        btnLiveStart.Dispatcher.BeginInvoke(show, (bool)msg.Param);
                    }
                });
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue((displayType, fovInfo), out var old))
                {
                    old.Dispose();
                }
                _subscriptions[(displayType, fovInfo)] = subscription;
            }
        }
    }
}
