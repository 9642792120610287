/*
 * A display mode in which a right-click moves the teaching motion so that the clicked image point
 * ends up at the image center. The image center and the click are both transformed into calibrated
 * space and subtracted. The director then maps that offset onto motion directions, and a relative
 * move runs on a background task. _isMoving, guarded by _lockObj, rejects new clicks while a move
 * is pending. The left-button, move and selection handlers do nothing.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using System.Threading.Tasks;
using VisionCalibrator;
using VisionCommon;
using VisionCommon.Devices;
using VisionDirector;
using Position = Aurora.Api.Devices.Position;

namespace MilUI
{
    public class MovePositionMode : DisplayMode
    {
        private FovInfo _fovInfo;
        private ImageSize _imageSize;
        private ImagePoint _imageCenter;
        private Calibrator _calibrator;
        private MotionDirector _teachingDirector;
        private readonly object _lockObj = new object();
        private Aurora.Api.Logger _logger = new Logger(nameof(MovePositionMode));
        private bool _isMoving = false;

        public MovePositionMode(FovInfo fovInfo, ImageSize imageSize)
        {
            _fovInfo = fovInfo;
            _imageSize = imageSize;
            // The center is computed once from the size given at construction. For a 1920x1080
            // image it is (960, 540).
            _imageCenter = new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5);
            // The calibrator and director are fetched once, so later changes in their managers are
            // not seen here.
            _calibrator = CalibratorManager.GetCalibrator(_fovInfo);
            _teachingDirector = TeachingDirectorManager.Instance.GetDirector(fovInfo.ToSubSysInfo());
        }

        public override void MouseLeftDown(MIL_ID EventID)
        {
        }

        public override void MouseMove(MIL_ID EventID)
        {
        }

        public override void MouseRightDown(MIL_ID EventID)
        {
            // The check and the set happen under one lock, so two quick clicks cannot both start a
            // move.
            lock (_lockObj)
            {
                if (IsMoving())
                {
                    MessageUtil.ShowErrorToast("Motor is Moving");
                    return;
                }
                SetIsMoving(true);
            }

            var imagePos = GetMousePoint(EventID);
            // A click outside the image clears the flag and moves nothing.
            if (IsLocatedInImageArea(_imageSize, imagePos))
            {
                // imagePos 가 이미지 중심에 오도록 이동
                var p1 = _calibrator.TransformToCalibratedSpace(_imageCenter, _imageSize);
                var p2 = _calibrator.TransformToCalibratedSpace(imagePos, _imageSize);
                // The offset is center minus click in calibrated space. For example, a center of
                // (10, 5) and a click at (12, 5) give (-2, 0), which ApplyDirection then maps to
                // motion axes.
                var offset = p1 - p2;
                var moveOffset = _teachingDirector.ApplyDirection(offset);
                _logger.I($"{imagePos}, {offset}, {moveOffset}");
                // RelMove is async void, so this handler returns before the move finishes. The
                // flag is cleared later, on the task.
                RelMove(moveOffset);
            }
            else
            {
                SetIsMoving(false);
            }
        }

        private bool IsMoving()
        {
            // The C# lock is reentrant, so calling this while _lockObj is already held, as
            // MouseRightDown does, does not block.
            lock (_lockObj) return _isMoving;
        }
        private void SetIsMoving(bool isMovsing)
        {
            lock (_lockObj) _isMoving = isMovsing;
        }

        /// <summary>
        /// The flag is cleared when RelMove returns or throws; a failed move is shown as an error
        /// toast, so the next click can move again.
        /// </summary>
        private async void RelMove(DoublePoint moveOffset)
        {
            await Task.Run(() =>
            {
                try
                {
                    EquipAdapter.Instance.TeachingMotionManager.RelMove(_fovInfo,
                        new Position { X = moveOffset.X, Y = moveOffset.Y });
                }
                catch (System.Exception ex)
                {
                    _logger.FuncE(ex.Message, nameof(RelMove));
                    // The toast is raised from the background task's thread.
                    MessageUtil.ShowErrorToast(ex.Message);
                }
                finally
                {
                    SetIsMoving(false);
                }
            });
        }

        private bool IsLocatedInImageArea(ImageSize imageSize, ImagePoint p)
        {
            // The bounds are half-open. For a width of 1920, X = 1919.5 is inside and X = 1920 is
            // outside.
            return 0.0 <= p.X
                && 0.0 <= p.Y
                && p.X < imageSize.Width
                && p.Y < imageSize.Height;
        }

        public override void GraphicSelectionModified(MIL_ID EventID)
        {
        }

        /// <summary>
        /// This mode draws no graphics, so there is nothing to clear.
        /// </summary>
        public override void Clear()
        {
        }
    }
}
