// Stand-in for a camera device (VisionCommon): a grab fills a MIL buffer from the image file its config names, else with a grey ramp.
using System;
using System.IO;
using Aurora.Api;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using MilCommon;

namespace VisionCommon
{
    public class CameraBase
    {
        private readonly Logger _logger = new Logger("CameraBase");
        private readonly ImageManager _imageManager = new ImageManager();
        private string _framePath;
        private DateTime _frameTime;
        private MIL_ID _frame = MIL.M_NULL;

        public CamConfig Config { get; }

        public CameraBase(CamConfig config)
        {
            Config = config;
        }

        /// <summary>The image file's size when the config names an existing file, else the config's (8-bit grey).</summary>
        public ImageSize GetImageSize()
        {
            var frame = GetFileFrame();
            return frame != MIL.M_NULL ? MilEnvironment.GetImageSize(frame)
                : new ImageSize { Width = Config.Width, Height = Config.Height, Channel = 1, BitDepth = 8 };
        }

        /// <summary>
        /// Fills the buffer, which has GetImageSize()'s size: with the file's pixels, or with a
        /// diagonal ramp from 0 at the top left to 255 at the bottom right.
        /// </summary>
        public void Grab(MIL_ID image)
        {
            var frame = GetFileFrame();
            if (frame != MIL.M_NULL)
            {
                MIL.MbufCopy(frame, image);
                return;
            }
            int w = Config.Width, h = Config.Height;
            int range = Math.Max(1, w + h - 2);
            var pixels = new byte[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    pixels[y * w + x] = (byte)((x + y) * 255 / range);
                }
            }
            MIL.MbufPut(image, pixels);
        }

        /// <summary>
        /// The named file loaded into a buffer, loaded again only when the file changes; M_NULL
        /// without a file. A relative path is under the root folder.
        /// </summary>
        private MIL_ID GetFileFrame()
        {
            lock (this)
            {
                var path = string.IsNullOrEmpty(Config.ImageFile) ? null
                    : Path.Combine(VisionSettingManager.VisionSetting.RootDirPath, Config.ImageFile);
                var time = path != null && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (path != _framePath || time != _frameTime)
                {
                    MilEnvironment.FreeImage(_frame);
                    try
                    {
                        _frame = time == DateTime.MinValue ? MIL.M_NULL
                            : (MIL_ID)_imageManager.LoadImage(path, Config.CamConnConfig.BoardType, Config.CamConnConfig.BoardSlotPos);
                    }
                    catch (Exception ex)
                    {
                        // An unreadable file grabs the ramp, as no file does.
                        _logger.FuncE(ex.Message, nameof(GetFileFrame));
                        _frame = MIL.M_NULL;
                    }
                    _framePath = path;
                    _frameTime = time;
                }
                return _frame;
            }
        }
    }
}
