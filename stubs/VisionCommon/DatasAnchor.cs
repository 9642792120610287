namespace VisionCommon.Datas
{
    public class DatasAnchor
    {
    }
}
