// Stand-in for the framework's image-based train parameters (MilPattern): train image, ROI and origin.
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilPattern
{
    public class ImageTrainParam
    {
        public MIL_ID TrainImage { get; set; } = MIL.M_NULL;
        public ROI TrainRoi { get; set; }
        /// <summary>The origin in image coordinates.</summary>
        public Cross TrainOrigin { get; set; }
        /// <summary>The origin relative to the train ROI's upper-left corner.</summary>
        public Cross TrainOriginInModel { get; set; }

        public ImageTrainParam Clone()
        {
            var trainParam = (ImageTrainParam)MemberwiseClone();
            trainParam.TrainRoi = TrainRoi?.Clone() as ROI;
            trainParam.TrainOrigin = TrainOrigin?.Clone() as Cross;
            trainParam.TrainOriginInModel = TrainOriginInModel?.Clone() as Cross;
            return trainParam;
        }
    }
}
