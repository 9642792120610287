// Stand-in for the vision framework's event ids (VisionCommon), published through VisionEnv.AuroraEnv.
using System;
using Aurora.Api;

namespace VisionCommon
{
    public static class VisionEventId
    {
        public const string RECIPE_UPDATED = "VISION_RECIPE_UPDATED";
        public const string CAMERA_UPDATE_GRAB_IMAGE_BUFFER = "VISION_CAMERA_UPDATE_GRAB_IMAGE_BUFFER";
        public const string PATTERN_EDITTING = "VISION_PATTERN_EDITTING";
        public const string SHOW_FOV_CAMERA_VIEW_WINDOW = "VISION_SHOW_FOV_CAMERA_VIEW_WINDOW";
        /// <summary>A camera's live started or stopped: From is the camera's name, Param a bool (live).</summary>
        public const string CAMERA_LIVE_CHANGED = "VISION_CAMERA_LIVE_CHANGED";

        /// <summary>Fires each time VisionRecipeManager loads or saves the recipes.</summary>
        public static IObservable<EventMessage> GetRecipeUpdateObservable()
        {
            return VisionEnv.AuroraEnv.EventObservable.AsObservable(RECIPE_UPDATED);
        }
    }
}
