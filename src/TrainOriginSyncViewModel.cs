/*
 * Lists the main and sub patterns of one pattern with their origins and angles, and measures how
 * far each sits from a chosen reference row. Find searches every pattern in the camera image and
 * records where each was found. SyncXY then moves each other pattern's train origin by its
 * position offset, SyncT retrains each other pattern rotated by its angle offset, and both save
 * each pattern. The list and the selected index are the shared state: CalcOriginOffset rebuilds
 * the list with fresh offsets and announces both, and the sync commands use whatever offsets the
 * latest rebuild left.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

using Aurora.Api;
using Aurora.View;

using VisionCommon;
using MilCommon;
using MilPattern;
using Matrox.MatroxImagingLibrary;
using Aurora.Api.DataType;
using System.Windows;
using VisionCommonUI;
using VisionCommonUI.Resources;
using System.Linq;

namespace MilUI
{
    public class TrainOriginSyncViewModel : NotifyPropertyChangedBase
    {
        #region Properties
        //main view  binding properties
        public ICommand CMD_Clear { get; }
        public ICommand CMD_Find { get; }
        public ICommand CMD_SyncXY { get; }
        public ICommand CMD_SyncT { get; }
        public ICommand CMD_Cancel { get; }

        private bool _enableSyncT;
        /// <summary>
        /// Bound enable state of the SyncT command, set by SetEnableSyncT, which the constructor
        /// calls.
        /// </summary>
        public bool EnableSyncT { get { return _enableSyncT; } set { SetProperty(ref _enableSyncT, value); } }

        /// <summary>
        /// Replaced as a whole by CalcOriginOffset and Find rather than edited row by row, and the
        /// setter raises nothing, so each replacement is followed by an explicit notification.
        /// </summary>
        public ObservableCollection<TrainOriginInfo> TrainOriginInfos { get; set; }
        private int _selectedPatternIndex;
        /// <summary>
        /// Setting the index recomputes every offset against the new reference, so a selection
        /// change always refreshes the whole list. The index is kept only when it names a row, so
        /// a cleared selection (minus one) leaves the last reference in place.
        /// </summary>
        public int SelectedPatternIndex { get { return _selectedPatternIndex; } set { CalcOriginOffset(value); } }
        #endregion

        #region Member Variables
        private PatternAgentBase _patternAgent;
        private PatternInfo _patternInfo;
        private CameraDisplay _milCameraDisplay;
        private Logger _logger = new Logger("TrainOriginSyncVM");
        #endregion

        #region Constructors
        public TrainOriginSyncViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, ICameraDisplay cameraDisplay)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            // Clear and Find need a CameraDisplay, because the as cast leaves this field null for
            // any other ICameraDisplay.
            _milCameraDisplay = cameraDisplay as CameraDisplay;

            CMD_Clear = new DelegateCommand(Clear);
            CMD_Find = new DelegateCommand(Find);
            CMD_SyncXY = new DelegateCommand(SyncXY);
            CMD_SyncT = new DelegateCommand(SyncT);
            CMD_Cancel = new DelegateCommand(Cancel);

            SetEnableSyncT();
            // Starts with row 0 as reference, so every offset is first measured from the first
            // pattern the agent returns.
            InitTrainOriginInfos(0);
        }
        #endregion

        #region Methods
        public void SetEnableSyncT()
        {
            // SyncT is offered only for the eFixtureGuage pattern type, and every other type
            // leaves it disabled.
            EnableSyncT = _patternInfo.PatternType == ePatternType.eFixtureGuage;
        }

        public void InitTrainOriginInfos(int initIndex)
        {
            try
            {
                // Invoke runs the rebuild synchronously on the UI thread, so the bound collection
                // changes only there. An exception inside it reaches the catch below and is only
                // logged.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (TrainOriginInfos == null)
                    {
                        TrainOriginInfos = new ObservableCollection<TrainOriginInfo>();
                    }
                    TrainOriginInfos.Clear();

                    List<PatternInfo> mainPatterns = _patternAgent.GetMainSubPatterns(_patternInfo);
                    foreach (PatternInfo each in mainPatterns)
                    {
                        // Each row gets a brush picked by its sub id, so a pattern keeps the same
                        // color across rebuilds.
                        TrainOriginInfo info = new TrainOriginInfo(each, GetSolidColorBrush(each.GetPatternSubId()));
                        TrainOriginInfos.Add(info);
                    }
                    // Going through the setter runs CalcOriginOffset, which swaps in a new list
                    // with offsets; an out-of-range index is logged and the old index is kept.
                    SelectedPatternIndex = initIndex;
                }));
            }
            catch (Exception e)
            {
                _logger.FuncE(e.Message, "InitTrainOriginInfos");
            }
        }

        /// <summary>
        /// Rebuilds the list so each row's offset is the reference minus that row. With the
        /// reference at (100, 50) and a row at (90, 55), the row gets offset (10, -5), and the
        /// reference row itself gets (0, 0). Angle offsets are worked out the same way from T.
        /// </summary>
        private void CalcOriginOffset(int selectedIndex)
        {
            // An index past the end is logged and ignored; a negative index, such as minus one
            // from a cleared selection, is skipped by the next check. Either way the kept index
            // stays as it was.
            if (TrainOriginInfos.Count <= selectedIndex)
            {
                _logger.FuncE($"TrainOriginInfos does not contain the index [{selectedIndex}].", "CalcOriginOffset");
                return;
            }

            if (0 < TrainOriginInfos.Count && 0 <= selectedIndex)
            {
                ObservableCollection<TrainOriginInfo> newPatternOrginPoints = new ObservableCollection<TrainOriginInfo>();

                ImagePoint selectedOriginPoint = TrainOriginInfos[selectedIndex].OriginPoint.Clone() as ImagePoint;
                Angle selectedOriginT = TrainOriginInfos[selectedIndex].T.Clone() as Angle;

                foreach (TrainOriginInfo orginPoint in TrainOriginInfos)
                {
                    TrainOriginInfo newPatternOrginPoint = orginPoint.Clone();

                    newPatternOrginPoint.OriginOffset = selectedOriginPoint - orginPoint.OriginPoint as ImagePoint;
                    newPatternOrginPoint.TOffset = selectedOriginT - orginPoint.T;

                    newPatternOrginPoints.Add(newPatternOrginPoint);
                }
                // The new list is announced first, so the index announced next points into it.
                TrainOriginInfos = newPatternOrginPoints;
                NotifyPropertyChanged(nameof(TrainOriginInfos));

                _selectedPatternIndex = selectedIndex;
                NotifyPropertyChanged(nameof(SelectedPatternIndex));
            }
        }

        private void Clear(object obj)
        {
            // Drops the crosses drawn by Find and rebuilds the rows from the agent, with row 0 as
            // reference again.
            _milCameraDisplay.ClearMeasureGraphics(eGraphicToClear.GraphicList);

            InitTrainOriginInfos(0);
        }

        private void Find(object obj)
        {
            // Removes the crosses of the previous search before new ones are drawn.
            _milCameraDisplay.ClearMeasureGraphics(eGraphicToClear.GraphicList);

            // The selected pattern, not its row, is kept before the list is replaced, since rows
            // of patterns not found drop out; its new row is the reference after the search.
            int selectedSubId = _selectedPatternIndex < TrainOriginInfos.Count ? TrainOriginInfos[_selectedPatternIndex].PaternInfo.GetPatternSubId() : -1;

            ObservableCollection<TrainOriginInfo> patternOrginPoints = new ObservableCollection<TrainOriginInfo>();
            List<int> failedPatternSubIds = new List<int>();

            List<PatternInfo> mainPatterns = _patternAgent.GetMainSubPatterns(_patternInfo);
            foreach (PatternInfo pattern in mainPatterns)
            {
                IRunParam runParam = _patternAgent.GetRunParam(pattern);
                _patternAgent.SetRunParam(pattern, runParam);
                
                PatternResult result = _patternAgent.Find(pattern, _milCameraDisplay.GetImage(), null);
                if(result.Status == eFoundStatus.NotFound)
                {
                    failedPatternSubIds.Add(pattern.GetPatternSubId());
                    continue;
                }
               
                // Only the first result is used: its position becomes the row's origin and its
                // angle the row's angle, so offsets computed afterwards compare found positions.
                BaseResult foundResult = result.Results.ToList()[0];                
                // A cross of size 50 marks each hit, drawn with the negated found angle and the
                // color for its sub id.
                _milCameraDisplay.AddCross(new Cross(foundResult.ImagePosition.Clone() as ImagePoint, -foundResult.Angle, 50), GetDrawingColor(pattern.GetPatternSubId()));

                patternOrginPoints.Add(new TrainOriginInfo(pattern, GetSolidColorBrush(pattern.GetPatternSubId()))
                {
                    OriginPoint = foundResult.ImagePosition,
                    T = foundResult.Angle.Clone() as Angle
                });
            }

            TrainOriginInfos = patternOrginPoints;
            // Announced here too, because the offset calculation announces nothing for an empty
            // list. If the selected pattern was missed, the first row becomes the reference.
            NotifyPropertyChanged(nameof(TrainOriginInfos));
            // FindIndex gives minus one when the kept sub id is minus one or absent, and Math.Max
            // turns that into row 0. When no pattern was found, row 0 is out of range, so the
            // calculation only logs and the list stays empty.
            CalcOriginOffset(Math.Max(0, patternOrginPoints.ToList().FindIndex(x => x.PaternInfo.GetPatternSubId() == selectedSubId)));

            if (0 < failedPatternSubIds.Count)
            {
                // Sub ids of missed patterns are joined with a comma and a space, so misses of sub
                // ids 1 and 3 read "1, 3" in the warning.
                string patternSubids = string.Empty;
                for (int i = 0; i < failedPatternSubIds.Count; i++)
                {
                    patternSubids += failedPatternSubIds[i].ToString();

                    if (i != failedPatternSubIds.Count-1)
                        patternSubids += ", ";
                }

                MessageBoxUtil.ShowMessageBoxWarning(string.Format(StrTokens.MSG_W_PatternNotFoundFormat, patternSubids));
            }
        }

        /// <summary>
        /// For every row other than the reference, adds the row's offset to the pattern's train
        /// origin in the model, rounds each coordinate to one decimal, and saves the pattern. For
        /// example, an origin of (20.0, 30.0) with offset (10, -5) becomes (30.0, 25.0).
        /// </summary>
        private void SyncXY(object obj)
        {            
            // The question shows the row index of the reference, not its sub id.
            MessageBoxResult result = MessageBoxUtil.ShowMessageBoxQuestion(string.Format(StrTokens.MSG_Q_SyncPatternOriginFormat, SelectedPatternIndex));

            if (result == MessageBoxResult.Yes)
            {
                bool isSaved = true;
                foreach (TrainOriginInfo originInfo in TrainOriginInfos)
                {
                    // The reference row is recognized by comparing its PatternInfo with ==, and
                    // its own pattern is left untouched.
                    if (originInfo.PaternInfo == TrainOriginInfos[SelectedPatternIndex].PaternInfo)
                        continue;

                    // The agent's pattern must implement IPatternTrain, IPatternMask and
                    // IPatternFinder, since all three casts are used without checks.
                    IPatternTrain pattern = _patternAgent.GetPattern(originInfo.PaternInfo) as IPatternTrain;
                    ImageTrainParam trainParam = pattern.GetTrainParam() as ImageTrainParam;
                    
                    Cross newTrainOriginInModel = new Cross(new ImagePoint(Math.Round(trainParam.TrainOriginInModel.Origin.X + originInfo.OriginOffset.X, 1), 
                                                                 Math.Round(trainParam.TrainOriginInModel.Origin.Y + originInfo.OriginOffset.Y, 1)));
                    _logger.I($"oldTrainOrigin : {trainParam.TrainOriginInModel}, offset : {originInfo.OriginOffset}");
                    _logger.I($"newTrainOrigin : {newTrainOriginInModel.Origin}");
                    (pattern as IPatternMask).SetTrainOrigin(newTrainOriginInModel);

                    // A failed save is only recorded. The loop goes on so every other pattern is
                    // still updated, and one error message afterwards covers all failures.
                    if ((pattern as IPatternFinder).Save() != ErrorCodes.FUNC_OK)
                    {
                        isSaved = false;
                    }
                    // The pattern is now found at the reference point, so its offset is spent and a
                    // second SyncXY adds nothing.
                    originInfo.OriginPoint = TrainOriginInfos[SelectedPatternIndex].OriginPoint.Clone() as ImagePoint;
                }
                // Rebuilding after the loop shows the spent offsets as zero.
                CalcOriginOffset(SelectedPatternIndex);
                if (!isSaved)
                {
                    MessageBoxUtil.ShowMessageBoxError(VisionCommonUI.Resources.StrTokens.MSG_E_SaveFailed);
                    return;
                }
                MessageBoxUtil.ShowMessageBoxOk(VisionCommonUI.Resources.StrTokens.MSG_O_SaveCompleted);
            }
        }

        /// <summary>
        /// For every row other than the reference, rotates the pattern's mask by minus its angle
        /// offset about the train origin. It then retrains the pattern on a new image built from
        /// its gray model image and saves it. Run parameters read before training are set back
        /// afterwards, and the rotated mask is set again after Train.
        /// </summary>
        private void SyncT(object obj)
        {
            MessageBoxResult result = MessageBoxUtil.ShowMessageBoxQuestion(string.Format(StrTokens.MSG_Q_SyncPatternOriginFormat, SelectedPatternIndex));

            if (result == MessageBoxResult.Yes)
            {
                bool isSaved = true;
                foreach (TrainOriginInfo originInfo in TrainOriginInfos)
                {
                    if (originInfo.PaternInfo == TrainOriginInfos[SelectedPatternIndex].PaternInfo)
                        continue;

                    IPatternFinder pattern = _patternAgent.GetPattern(originInfo.PaternInfo);
                    IPatternTrain patternTrain = pattern as IPatternTrain;
                    IPatternMask patternMask = pattern as IPatternMask;//get mask image
                    ImageTrainParam trainParam = patternTrain.GetTrainParam() as ImageTrainParam;
                    ModelFinderRunParam runParam = pattern.GetRunParam() as ModelFinderRunParam;

                    MIL_ID grayModelImage = patternMask.GetGrayModelImage();
                    MIL_ID maskImage = patternMask.GetMaskImage();
                    // The mask is rotated in place about the train origin, so an angle offset of 2
                    // degrees turns it by -2.
                    MIL.MimRotate(maskImage, maskImage, originInfo.TOffset.Degree * -1, trainParam.TrainOriginInModel.Origin.X, trainParam.TrainOriginInModel.Origin.Y, trainParam.TrainOriginInModel.Origin.X, trainParam.TrainOriginInModel.Origin.Y, 64);

                    // The new train image reaches 100 pixels past the ROI's right and bottom
                    // edges. An ROI ending at (300, 200) gives a 400 by 300 single-channel 8-bit
                    // buffer on the mask's MIL system.
                    ImageSize imageSize = new ImageSize() { Width = (int)(trainParam.TrainRoi.Right + 100), Height = (int)(trainParam.TrainRoi.Bottom + 100), Channel = 1, BitDepth = 8 };
                    MIL_ID newTrainImage = MilEnvironment.GetCompatibleGrayImageBuffer(imageSize, MilEnvironment.GetSystemOfBuffer(maskImage));
                    // The gray model image is copied in with its top-left at the ROI's top-left
                    // corner, and any part falling outside the buffer is clipped.
                    MIL.MbufCopyClip(grayModelImage, newTrainImage, (int)trainParam.TrainRoi.Left, (int)trainParam.TrainRoi.Top);

                    trainParam.TrainImage = newTrainImage;
                    // The ROI angle is set to the angle offset itself, while the mask was turned
                    // by its negative.
                    trainParam.TrainRoi.Angle = Angle.CreateWithDegree(originInfo.TOffset.Degree);

                    patternTrain.Train(trainParam);

                    patternMask.SetMaskImage(maskImage);

                    pattern.SetRunParam(runParam);
                    if (pattern.Save() != ErrorCodes.FUNC_OK)
                    {
                        isSaved = false;
                    }
                    // The pattern now takes the reference angle, so its angle offset is spent.
                    originInfo.T = TrainOriginInfos[SelectedPatternIndex].T.Clone() as Angle;

                    // The three buffers are freed for each pattern once it has been trained and
                    // saved.
                    MilEnvironment.FreeImage(grayModelImage);
                    MilEnvironment.FreeImage(maskImage);
                    MilEnvironment.FreeImage(newTrainImage);
                }
                CalcOriginOffset(SelectedPatternIndex);
                if (!isSaved)
                {
                    MessageBoxUtil.ShowMessageBoxError(VisionCommonUI.Resources.StrTokens.MSG_E_SaveFailed);
                    return;
                }
                MessageBoxUtil.ShowMessageBoxOk(VisionCommonUI.Resources.StrTokens.MSG_O_SaveCompleted);
            }
        }
        
        /// <summary>
        /// Picks a row brush by sub id: 0 to 3 have their own colors, and every other sub id shares
        /// the default.
        /// </summary>
        private SolidColorBrush GetSolidColorBrush(int patternSubId)
        {
            switch (patternSubId)
            {
                case 0:
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 255));//cyan
                case 1:
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 255));//magenta(0,255,255)의 보색
                case 2:
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 95, 31));//YELLOWWISHORANGE     
                case 3:
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 0));//YELLOW
                default:
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 0));//LIME
            }
        }

        /// <summary>
        /// Gives the drawing color for Find's crosses, keyed by sub id the same way as the row
        /// brushes, with one shared color for sub ids other than 0 to 3.
        /// </summary>
        private MIL_INT GetDrawingColor(int patternSubId)
        {
            switch (patternSubId)
            {
                case 0:
                    return 0x40FFFF00;//cyan(0,255,255)
                case 1:
                    return 0x40FF00FF;//magenta
                case 2:
                    return MIL.M_RGB888(255, 95, 31);//YELLOWWISHORANGE
                case 3:
                    return MIL.M_RGB888(255, 255, 0);//YELLOW
                default:
                    return 0x4000FF00;//LIME(0,255,0)
            }
        }
        #endregion

        #region ICommand Methods
        private void Cancel(object obj)
        {
            CloseWindow(obj);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Closes the window only when the command parameter is a Window; any other parameter does
        /// nothing.
        /// </summary>
        private void CloseWindow(object obj)
        {
            if (obj is System.Windows.Window win)
                win.Close();
        }
        #endregion
    }
}
