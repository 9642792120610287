// Stand-in for the vision framework's image file loader (VisionCommon): reads an image file into a new MIL buffer.
using Matrox.MatroxImagingLibrary;
using MilCommon;

namespace VisionCommon
{
    public class ImageManager
    {
        /// <summary>
        /// A new buffer on the board's system holding the file's pixels (MIL_ID as object): one band
        /// for an 8-bit palette file, else three. The caller frees it.
        /// </summary>
        public object LoadImage(string filePath, string boardType, int boardSlotPos)
        {
            MIL_ID image = MIL.M_NULL;
            MIL.MbufRestore(filePath, MilEnvironment.Instance.GetSystem(boardType, boardSlotPos), ref image);
            return image;
        }
    }
}
