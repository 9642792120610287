// Stand-in for the vision framework's MIL environment (MilCommon): the MIL application, systems, displays and image-buffer helpers.
using System;
using System.Collections.Generic;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilCommon
{
    public class MilEnvironment
    {
        private static readonly Lazy<MilEnvironment> _instance = new Lazy<MilEnvironment>(() => new MilEnvironment());

        private MIL_ID _applicationId = MIL.M_NULL;
        private readonly Dictionary<string, MIL_ID> _systems = new Dictionary<string, MIL_ID>();

        public static MilEnvironment Instance => _instance.Value;

        private MilEnvironment()
        {
            MIL.MappAlloc(ref _applicationId);
        }

        /// <summary>
        /// The licence check. The stand-in library holds no licence, so it always refuses.
        /// </summary>
        public bool HasValidLicense()
        {
            return false;
        }

        /// <summary>The MIL system of a board (type and slot), allocated on first use.</summary>
        public MIL_ID GetSystem(string boardType, int boardSlotPos)
        {
            lock (_systems)
            {
                string key = $"{boardType}:{boardSlotPos}";
                if (!_systems.TryGetValue(key, out var systemId))
                {
                    MIL.MsysAlloc(boardType, boardSlotPos, ref systemId);
                    _systems[key] = systemId;
                }
                return systemId;
            }
        }

        /// <summary>A display on the image's system that shows the image in the window.</summary>
        public MIL_ID CreateDisplay(IntPtr windowHandle, MIL_ID imageId)
        {
            MIL_ID displayId = MIL.M_NULL;
            MIL.MdispAlloc(GetSystemOfBuffer(imageId), ref displayId);
            SelectDisplay(windowHandle, imageId, displayId);
            return displayId;
        }

        public void SelectDisplay(IntPtr windowHandle, MIL_ID imageId, MIL_ID displayId)
        {
            MIL.MdispSelectWindow(displayId, imageId, windowHandle);
        }

        public static ImageSize GetImageSize(MIL_ID imageId)
        {
            MIL_INT sizeX = 0, sizeY = 0, bands = 0, bits = 0;
            MIL.MbufInquire(imageId, MIL.M_SIZE_X, ref sizeX);
            MIL.MbufInquire(imageId, MIL.M_SIZE_Y, ref sizeY);
            MIL.MbufInquire(imageId, MIL.M_SIZE_BAND, ref bands);
            MIL.MbufInquire(imageId, MIL.M_SIZE_BIT, ref bits);
            return new ImageSize { Width = (int)sizeX, Height = (int)sizeY, Channel = (int)bands, BitDepth = (int)bits };
        }

        public static ImagePoint GetImageCenter(MIL_ID imageId)
        {
            var size = GetImageSize(imageId);
            return new ImagePoint(size.Width * 0.5, size.Height * 0.5);
        }

        /// <summary>True when there is no size or it has no area.</summary>
        public static bool IsImageSizeNull(ImageSize imageSize)
        {
            return imageSize == null || imageSize.Width <= 0 || imageSize.Height <= 0;
        }

        public static MIL_ID GetSystemOfBuffer(MIL_ID imageId)
        {
            MIL_INT systemId = 0;
            MIL.MbufInquire(imageId, MIL.M_OWNER_SYSTEM, ref systemId);
            return (MIL_ID)systemId;
        }

        /// <summary>A new buffer of the size, channels and depth (8 bits when none) on the board's system.</summary>
        public static MIL_ID GetCompatibleImageBuffer(ImageSize imageSize, string boardType, int boardSlotPos)
        {
            return Allocate(Instance.GetSystem(boardType, boardSlotPos), Math.Max(1, imageSize.Channel), imageSize);
        }

        /// <summary>A new one-channel buffer of the image's size and depth on the image's system.</summary>
        public static MIL_ID GetCompatibleGrayImageBuffer(MIL_ID imageId)
        {
            return GetCompatibleGrayImageBuffer(GetImageSize(imageId), GetSystemOfBuffer(imageId));
        }

        public static MIL_ID GetCompatibleGrayImageBuffer(ImageSize imageSize, MIL_ID systemId)
        {
            return Allocate(systemId, 1, imageSize);
        }

        public static void CopyImage(MIL_ID srcImageId, MIL_ID dstImageId)
        {
            MIL.MbufCopy(srcImageId, dstImageId);
        }

        /// <summary>A new buffer of the same format holding a copy of the image.</summary>
        public static MIL_ID CloneImage(MIL_ID imageId)
        {
            var size = GetImageSize(imageId);
            if (IsImageSizeNull(size))
            {
                return MIL.M_NULL;
            }
            MIL_ID clone = Allocate(GetSystemOfBuffer(imageId), size.Channel, size);
            MIL.MbufCopy(imageId, clone);
            return clone;
        }

        public static void ClearImage(MIL_ID imageId)
        {
            MIL.MbufClear(imageId, 0);
        }

        public static void FreeImage(MIL_ID imageId)
        {
            if (imageId != MIL.M_NULL)
            {
                MIL.MbufFree(imageId);
            }
        }

        /// <summary>Writes the image to a file; the extension picks the format.</summary>
        public static void SaveImage(string filePath, MIL_ID imageId)
        {
            MIL.MbufSave(filePath, imageId);
        }

        /// <summary>
        /// A new colour buffer of the display's image (or of the given size, clipped) with the display's
        /// graphics drawn in. The caller frees it.
        /// </summary>
        public static MIL_ID GetOverlayImage(IMilCameraDisplay cameraDisplay, ImageSize overlaySize)
        {
            MIL_ID imageId = cameraDisplay.GetImage();
            var size = overlaySize ?? GetImageSize(imageId);
            if (imageId == MIL.M_NULL || IsImageSizeNull(size))
            {
                return MIL.M_NULL;
            }
            MIL_ID overlay = Allocate(GetSystemOfBuffer(imageId), 3, new ImageSize { Width = size.Width, Height = size.Height, BitDepth = 8 });
            MIL.MbufCopy(imageId, overlay);
            MIL.MgraDraw(cameraDisplay.GetGraphicListId(), overlay);
            return overlay;
        }

        private static MIL_ID Allocate(MIL_ID systemId, int channels, ImageSize imageSize)
        {
            MIL_ID imageId = MIL.M_NULL;
            MIL.MbufAllocColor(systemId, channels, imageSize.Width, imageSize.Height, imageSize.BitDepth > 0 ? imageSize.BitDepth : 8, ref imageId);
            return imageId;
        }
    }
}
