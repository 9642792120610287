// Stand-in for the vision framework's pattern types (VisionCommon).
namespace VisionCommon
{
    public enum ePatternType
    {
        NoPattern,
        Image,
        Shape,
        Correlation,
        Line,
        MultiLine,
        Edge,
        Caliper,
        Blob,
        Barcode,
        Brightness,
        LineIntersection,
        LineWidth,
        Mask,
        eFixtureGuage,
        Pinhole,
        Fiducial,
        Golden,
        Ocv,
        PinholeOcv,
        Tray,
        TrayOcv,
        Contact,
        ContactOcv,
        MachinePattern1,
        MachinePattern2,
        MachinePattern3,
        ImageModelFinder = Image,
        SHAPE_MODEL_FINDER = Shape,
        LineFinder = Line,
    }
}
