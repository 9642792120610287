/*
 * Display mode where a right click reports the clicked image point through the SetForceOkPoint
 * callback, passing null as the angle. Left clicks, moves, selection changes and Clear do nothing.
 */
using Aurora.Api;
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// OK 포인트를 클릭해주는 모드
    /// </summary>
    class ForceOkMode : DisplayMode
    {
        /// <summary>
        /// OK 포인트 설정해주기
        /// </summary>
        public System.Action<ImagePoint, Angle> SetForceOkPoint;

        Logger _logger = new Logger(typeof(ForceOkMode).Name);

        public ForceOkMode() 
        {
        }
        public override void MouseLeftDown(MIL_ID EventID)
        {
        }
        public override void MouseMove(MIL_ID EventID)
        {
        }

        public override void MouseRightDown(MIL_ID EventID)
        {
            ImagePoint forceOkPoint = GetMousePoint(EventID);
            _logger.I($"Mouse right clicked : {forceOkPoint}", nameof(MouseRightDown));
            // The null-conditional call skips the callback when no handler is assigned, and the
            // click is still logged.
            SetForceOkPoint?.Invoke(forceOkPoint, null);
        }

        public override void GraphicSelectionModified(MIL_ID EventID)
        {
        }

        public override void Clear()
        {
        }
    }
}
