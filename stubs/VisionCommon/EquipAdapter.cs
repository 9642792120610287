// Stand-in for the host equipment's adapter: its teaching motion and machine-specific patterns (VisionCommon).
namespace VisionCommon
{
    public class EquipAdapter
    {
        public static EquipAdapter Instance { get; } = new EquipAdapter();

        public TeachingMotionManager TeachingMotionManager { get; } = new TeachingMotionManager();

        public MachinePatternManager MachinePatternManager { get; } = new MachinePatternManager();
    }
}
