// Stand-in for the framework's graphic attribute codes (Actions): the MIL controls of a graphic's centre, radii and size.
using Matrox.MatroxImagingLibrary;

namespace Actions
{
    public enum CustomGraphicAttribute
    {
        /// <summary>Centre of a graphic (CrossSettingViewModel moves its rectangles by it).</summary>
        OriginX = (int)MIL.M_POSITION_X,
        OriginY = (int)MIL.M_POSITION_Y,
        /// <summary>Arc radii (1210/1211, as CircleSettingViewModel sets them).</summary>
        RadiusX = 1210,
        RadiusY = 1211,
        /// <summary>Rectangle width and height.</summary>
        DimensionX = (int)MIL.M_SIZE_X,
        DimensionY = (int)MIL.M_SIZE_Y,
    }
}
