/*
 * Abstract base for display interaction modes. Subclasses handle mouse-button, mouse-move and
 * graphic-selection hook events and reset themselves through Clear. They share a helper that reads
 * the pointer position from a hook event.
 */
using Matrox.MatroxImagingLibrary;

namespace MilUI
{
    public abstract class DisplayMode
    {
        private const long MOUSE_POSITION_X = 4;
        private const long MOUSE_POSITION_Y = 5;

        public abstract void MouseLeftDown(MIL_ID EventID);

        public abstract void MouseRightDown(MIL_ID EventID);

        public abstract void MouseMove(MIL_ID EventID);

        public abstract void GraphicSelectionModified(MIL_ID EventID);

        public abstract void Clear();

        /// <summary>
        /// Reads X and Y with two separate queries on the same event ID and returns them as one
        /// ImagePoint.
        /// </summary>
        protected VisionCommon.ImagePoint GetMousePoint(MIL_ID EventID)
        {
            double mouseX = 0;
            double mouseY = 0;
            
            MIL.MdispGetHookInfo(EventID, MOUSE_POSITION_X, ref mouseX);
            MIL.MdispGetHookInfo(EventID, MOUSE_POSITION_Y, ref mouseY);

            return new VisionCommon.ImagePoint(mouseX, mouseY);
        }
    }
}
