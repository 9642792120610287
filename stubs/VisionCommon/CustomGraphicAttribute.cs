// Stand-in for the framework's graphic attribute codes (Actions), the same MIL codes the display code writes as literals.
namespace Actions
{
    public enum CustomGraphicAttribute
    {
        /// <summary>Position of a graphic (13312/17408, as CircleSettingViewModel reads its arc).</summary>
        OriginX = 13312,
        OriginY = 17408,
        /// <summary>Arc radii (1210/1211, as CircleSettingViewModel sets them).</summary>
        RadiusX = 1210,
        RadiusY = 1211,
        /// <summary>Rectangle size (1212/1213, as WidthHeightSettingViewModel sets it).</summary>
        DimensionX = 1212,
        DimensionY = 1213,
        /// <summary>The ring guide is one arc with the inner and outer radius as its two radii.</summary>
        RadiusA = RadiusX,
        RadiusB = RadiusY,
    }
}
