// Stand-in for MIL's model types (MilCommon): shape models and model image types.
namespace MilCommon
{
    public enum eModelType
    {
        eCircle,
        eSquare,
        eRectangle,
        eEllipse,
        eCapsule,
        eUShape,
        eCross,
        eRing,
        NORMALIZED_GREYSCALE,
        UNSIGNED,
        NORMALIZED_UNSIGNED,
        NON_LINEAR,
        ANTI_ALIASED,
        COLOR,
        /// <summary>The width-height view's names: a circle stretched by width and height, a square likewise.</summary>
        CIRCLE = eEllipse,
        SQUARE = eRectangle,
        Rectangle = eRectangle,
        Ellipse = eEllipse,
        Ring = eRing,
    }
}
