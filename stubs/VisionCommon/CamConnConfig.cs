// Stand-in for the vision framework's camera connection settings (VisionCommon): the frame grabber board and its slot.
namespace VisionCommon
{
    public class CamConnConfig
    {
        /// <summary>MIL system type of the board, e.g. "Host".</summary>
        public string BoardType { get; set; } = "Host";
        public int BoardSlotPos { get; set; }
    }
}
