// Stand-in for the vision framework's camera agent (VisionCommon): grabs from one camera device into MIL buffers and runs its live loop.
using System;
using System.Threading;
using System.Threading.Tasks;
using Aurora.Api;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using MilCommon;

namespace VisionCommon
{
    public class CameraAgentBase
    {
        /// <summary>Live period in ms (10 frames a second).</summary>
        private const int LIVE_PERIOD = 100;

        private readonly Logger _logger;
        private readonly object _lock = new object();
        private MIL_ID _imageBuffer = MIL.M_NULL;
        private CancellationTokenSource _liveCts;

        private readonly CameraBase _camera;

        public CameraAgentBase(CameraBase camera)
        {
            _camera = camera;
            _logger = new Logger($"CameraAgent[{camera.Config.Name}]");
        }

        /// <summary>
        /// Grabs a frame into the agent's buffer (sized to the camera's current settings) and returns
        /// a new copy of it (MIL_ID as object); the caller frees it.
        /// </summary>
        public object CloneImageBuffer()
        {
            lock (_lock)
            {
                _imageBuffer = GrabInto(_imageBuffer);
                return MilEnvironment.CloneImage(_imageBuffer);
            }
        }

        /// <summary>
        /// Grabs into image (a MIL_ID), reallocating it first when it is M_NULL or not the camera's
        /// size, then shows it on the display (when given).
        /// </summary>
        public void GrabSync(ICameraDisplay display, ref object image)
        {
            MIL_ID buffer;
            lock (_lock)
            {
                buffer = GrabInto((MIL_ID)image);
            }
            image = buffer;
            display?.SetImage(buffer);
        }

        /// <summary>Grabs and shows a frame every LIVE_PERIOD ms on a worker thread until StopLive.</summary>
        public void StartLive(ICameraDisplay display)
        {
            CancellationToken token;
            lock (_lock)
            {
                if (_liveCts != null)
                {
                    return;
                }
                _liveCts = new CancellationTokenSource();
                token = _liveCts.Token;
            }
            PublishLiveState(true);
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        MIL_ID frame;
                        lock (_lock)
                        {
                            frame = _imageBuffer = GrabInto(_imageBuffer);
                        }
                        display.SetImage(frame);
                    }
                    catch (Exception ex)
                    {
                        _logger.FuncE(ex.Message, nameof(StartLive));
                    }
                    await Task.Delay(LIVE_PERIOD).ConfigureAwait(false);
                }
            });
        }

        /// <summary>Ends the live loop after its current frame; does not wait for it.</summary>
        public void StopLive()
        {
            lock (_lock)
            {
                if (_liveCts == null)
                {
                    return;
                }
                _liveCts.Cancel();
                _liveCts = null;
            }
            PublishLiveState(false);
        }

        private MIL_ID GrabInto(MIL_ID image)
        {
            // The grab goes through MIL, so without its licence no frame is taken.
            if (!MilEnvironment.Instance.HasValidLicense())
            {
                _logger.FuncE("No MIL licence: nothing grabbed.", nameof(GrabInto));
                return image;
            }
            var size = _camera.GetImageSize();
            if (image == MIL.M_NULL || !SameSize(MilEnvironment.GetImageSize(image), size))
            {
                MilEnvironment.FreeImage(image);
                image = MilEnvironment.GetCompatibleImageBuffer(size, _camera.Config.CamConnConfig.BoardType, _camera.Config.CamConnConfig.BoardSlotPos);
            }
            _camera.Grab(image);
            return image;
        }

        private static bool SameSize(ImageSize a, ImageSize b)
        {
            return a.Width == b.Width && a.Height == b.Height && a.Channel == b.Channel && a.BitDepth == b.BitDepth;
        }

        private void PublishLiveState(bool isLive)
        {
            VisionEnv.AuroraEnv.EventPublisher.Publish(new EventMessage(_camera.Config.Name, VisionEventId.CAMERA_LIVE_CHANGED, isLive));
        }
    }
}
