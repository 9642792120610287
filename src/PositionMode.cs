/*
 * A display mode in which each right-click drops a cross and a four-line text label at the clicked
 * point. The lines give the image position, the offset from the image center, the calibrated
 * position, and the calibrated offset from the calibrated center. Cross and text share one color,
 * and the color alternates between two entries with each click. All drawn graphics are recorded
 * through one MilGraphics, so Clear removes them together.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using VisionCalibrator;
using VisionCommon;

namespace MilUI
{
    public class PositionMode : DisplayMode
    {
        private MIL_ID _displayId;
        private MIL_ID _graphicContext;
        private MIL_ID _graphicListId;
        private ImageSize _imageSize;
        private StaticPoint _pixelSize;
        private MilGraphics _milGraphics;


        /// <summary>
        /// Index into _colors for the next click. It cycles through the list.
        /// </summary>
        int _colorIndex = 0;
        /// <summary>
        /// The cross size passed to each Cross.
        /// </summary>
        int _crossLength = 30;
        List<MIL_INT> _colors;

        private FovInfo _fovInfo;

        public PositionMode(FovInfo fovInfo, MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, ImageSize imageSize, StaticPoint pixelSize)
        {
            _fovInfo = fovInfo;

            _displayId = displayId;
            _graphicContext = graphicContext;
            _graphicListId = graphicListId;
            _imageSize = imageSize;
            _pixelSize = pixelSize;
            _milGraphics = new MilGraphics(displayId, _graphicListId);
            // Two color entries. ChangeColor cycles through them one per click.
            _colors = new List<MIL_INT>
            {
                (MIL_INT)0x4000FFFF,
                (MIL_INT)0x40FF00FF
            };
           
        }

        public override void MouseLeftDown(MIL_ID EventID)
        {
        }

        public override void MouseMove(MIL_ID EventID)
        {
        }

        public override void MouseRightDown(MIL_ID EventID)
        {
            var position = GetMousePoint(EventID);
            // GetColor is read twice before ChangeColor, so the cross and its text share one
            // color.
            DisplayDrawer.AddCross(_displayId, _graphicContext, _graphicListId, GetColor(), _milGraphics, new Cross(position, _crossLength));
            AddPositionText(_graphicContext, _graphicListId, GetColor(), _milGraphics, _imageSize, position);
            ChangeColor();
        }

        private void AddPositionText(MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, ImageSize imageSize, ImagePoint imagePosition)
        {
            // With a 1000x800 image the center is (500, 400), and a click at (600, 350) shows
            // I.O(100.00, -50.00).
            var imageCenter = new ImagePoint(imageSize.Width / 2, imageSize.Height / 2);
            var imageOffset = ((imagePosition - imageCenter) as ImagePoint);

            var recipe = VisionRecipeManager.GetCalFovRecipe(_fovInfo);
            var calibrator = CalibratorManager.GetCalibrator(_fovInfo);
            // The calibrator is fetched on every click, so a recalibration shows up on the next
            // label.
            var stageSpacePos = calibrator.TransformToCalibratedSpace(imagePosition, imageSize);
            var stageSpaceCenter = calibrator.TransformToCalibratedSpace(imageCenter, imageSize);
            
            // This is the difference of the two calibrated points, not a transform of the image
            // offset.
            var stageSpaceOffset = ((stageSpacePos - stageSpaceCenter) as StaticPoint);
            
            // Every value is printed with two decimals.
            var msgs = new List<string>
            {
                $"I.P({imagePosition.X:0.00}, {imagePosition.Y:0.00})",
                $"I.O({imageOffset.X:0.00}, {imageOffset.Y:0.00})",
                $"S.P({stageSpacePos.X:0.00}, {stageSpacePos.Y:0.00})",
                $"S.O({stageSpaceOffset.X:0.00}, {stageSpaceOffset.Y:0.00})",
            };

            DisplayDrawer.AddTextList(_displayId, graphicContext, graphicListId, color, milGraphics, _imageSize, imagePosition, msgs);
        }

        public override void GraphicSelectionModified(MIL_ID EventID)
        {
        }

        public override void Clear()
        {
            // Removes only the recorded graphics. The color index is not reset.
            _milGraphics.Clear();
        }

        public MIL_INT GetColor()
        {
            return _colors[_colorIndex];
        }
        public void ChangeColor()
        {
            _colorIndex++;
            // Wraps back to 0, so with two colors the sequence runs 0, 1, 0, 1.
            if (_colors.Count <= _colorIndex)
            {
                _colorIndex = 0;
            }
        }
    }
}
