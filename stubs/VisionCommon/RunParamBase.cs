// Stand-in for the framework's common run parameters (MilPattern): the find ROI every finder searches in.
using Aurora.Api.DataType;
using VisionCommon;

namespace MilPattern
{
    public class RunParamBase : IRunParam
    {
        /// <summary>Empty means the whole image.</summary>
        public ROI FindROI { get; set; } = new ROI();

        public void SetFindROI(ROI findRoi)
        {
            FindROI = findRoi;
        }

        public ROI GetFindRoi()
        {
            return FindROI.Clone() as ROI;
        }

        /// <summary>A ROI with area that lies inside an image of this size.</summary>
        public bool IsValidFindRoi(ImageSize imageSize)
        {
            return !ROI.IsNullOrEmpty(FindROI) && FindROI.Left >= 0 && FindROI.Top >= 0
                && FindROI.Right <= imageSize.Width && FindROI.Bottom <= imageSize.Height;
        }

        public virtual IRunParam Clone()
        {
            var runParam = (RunParamBase)MemberwiseClone();
            runParam.FindROI = FindROI?.Clone() as ROI;
            return runParam;
        }
    }
}
