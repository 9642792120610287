/*
 * Draws a calibration guide overlay into a MIL graphic list: a grid of vertical and horizontal
 * lines around the image center, an orange center cross, a cross through the reference point, and
 * an axis indicator. NarrowOn and WideOn rebuild the whole overlay and remember which mode they
 * drew. Update redraws the remembered mode for a new image size, without error rotation. Drawing
 * steps pass their graphics to the shared MilGraphics helper so that Clear can remove them
 * together.
 */
using Matrox.MatroxImagingLibrary;
using MilUI;
using System;
using System.Collections.Generic;
using VisionCalibrator;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// Draws the guide overlay into one graphic list; Clear removes everything added through
    /// _milGraphics, so NarrowOn and WideOn first clear and then re-add.
    /// </summary>
    public class GridGuideLine
    {
        private MIL_ID _diplayId;
        private MIL_ID _graphicContext;
        private MIL_ID _graphicListId;
        private MilGraphics _milGraphics;
        private FovInfo _fovInfo;
        private Aurora.Api.Logger _Logger = new Aurora.Api.Logger(nameof(GridGuideLine));
        /// <summary>
        /// Last mode drawn. Clear resets it to None, after which Update draws nothing.
        /// </summary>
        private eGridMode _gridMode = eGridMode.None;
        private int COLOR_ORANGE = MIL.M_RGB888(255, 165, 0);

        public GridGuideLine(MIL_ID diplayId, MIL_ID graphicContext, MIL_ID graphicListId, FovInfo fovInfo)
        {
            _diplayId = diplayId;
            _graphicContext = graphicContext;
            _graphicListId = graphicListId;
            _milGraphics = new MilGraphics(_diplayId, _graphicListId);
            _fovInfo = fovInfo;
        }
        /// <summary>
        /// Goes from camera recipe to device config. Returns null when the config is not a
        /// CamConfig, and a null here makes DrawCoordDirection skip the axis indicator.
        /// </summary>
        private CoordSystem GetCameraSetupDirection(FovInfo fovInfo)
        {
            var camRecipe = VisionRecipeManager.GetCamRecipe(fovInfo);
            var camConfig = VisionEnv.AuroraEnv.DeviceManager.GetDeviceConfig(camRecipe.CamId.ToString()) as CamConfig;
            if (camConfig is not null) return camConfig.SetupDirection.ToCoordSystem();
            return null;
        }

        /// <summary>
        /// Null when no calibration recipe exists for the subsystem.
        /// </summary>
        private CoordSystem GetStaticCoordSystem(SubSysInfo subSysInfo)
        {
            var calRecipe = VisionRecipeManager.GetCalRecipe(subSysInfo);
            return calRecipe?.CoordSystem;
        }

        /// <summary>
        /// Only Narrow and Wide redraw; None leaves the overlay as it is.
        /// </summary>
        public void Update(Aurora.Api.DataType.ImageSize imageSize)
        {
            switch (_gridMode)
            {
                case eGridMode.Narrow:
                    NarrowOn(imageSize);
                    break;
                case eGridMode.Wide:
                    WideOn(imageSize);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Clears first so that repeated calls do not stack overlays. errRotation only affects the
        /// grid, while the reference cross always receives the recipe's ErrRotationX. The mode is
        /// stored last because Clear resets it to None.
        /// </summary>
        public void NarrowOn(Aurora.Api.DataType.ImageSize imageSize, bool errRotation = false)
        {
            Clear();

            var calFovRecipe = VisionRecipeManager.GetCalFovRecipe(_fovInfo);
            if (errRotation)
            {
                DrawGridLines(eGridMode.Narrow, imageSize, calFovRecipe.ErrRotationX);
            }
            else
            {
                DrawGridLines(eGridMode.Narrow, imageSize);
            }
            DrawRefLine(imageSize, calFovRecipe.ErrRotationX);
            DrawCoordDirection(imageSize);
            _gridMode = eGridMode.Narrow;
        }
        /// <summary>
        /// Same sequence as NarrowOn, but the grid uses 5 lines per direction instead of 11.
        /// </summary>
        public void WideOn(Aurora.Api.DataType.ImageSize imageSize, bool errRotation = false)
        {
            Clear();

            var calFovRecipe = VisionRecipeManager.GetCalFovRecipe(_fovInfo);
            if (errRotation)
            {
                DrawGridLines(eGridMode.Wide, imageSize, calFovRecipe.ErrRotationX);
            }
            else
            {
                DrawGridLines(eGridMode.Wide, imageSize);
            }

            DrawRefLine(imageSize, calFovRecipe.ErrRotationX);
            DrawCoordDirection(imageSize);
            _gridMode = eGridMode.Wide;
        }

        /// <summary>
        /// Centers on the image and draws the dense grid first, then a single-line orange cross on
        /// top. Narrow uses 11 lines per direction and wide uses 5.
        /// </summary>
        private void DrawGridLines(eGridMode gridMode, Aurora.Api.DataType.ImageSize imageSize, Angle errRotation = null)
        {
            ImagePoint crossPos = new ImagePoint(imageSize.Width / 2, imageSize.Height / 2);
            if (gridMode == eGridMode.Narrow)
            {
                DrawGuideLines(imageSize, crossPos, 11, 0x40A4A0A0, errRotation);
                DrawGuideLines(imageSize, crossPos, 1, COLOR_ORANGE, errRotation);
            }
            else
            {
                DrawGuideLines(imageSize, crossPos, 5, 0x40A4A0A0, errRotation);
                DrawGuideLines(imageSize, crossPos, 1, COLOR_ORANGE, errRotation);
            }            
        }
        /// <summary>
        /// Logs and returns when no reference recipe exists. It also returns silently when both
        /// offset components are zero, so no reference cross is drawn in that case.
        /// </summary>
        public void DrawRefLine(Aurora.Api.DataType.ImageSize imageSize, Angle errRotation)
        {
            var refPointRecipe = VisionRecipeManager.GetRefPointRecipe(_fovInfo);

            if (refPointRecipe is null)
            {
                _Logger.E("refPointRecipe is null", "DrawRefLine");
                return;
            }

            if (refPointRecipe.Offset.X == 0 && refPointRecipe.Offset.Y == 0)
            {
                return;
            }

            ImagePoint refImagePos = GetRefPos(imageSize);
            DrawGuideLines(imageSize, refImagePos, 1, 0x4000FFFF, errRotation);
        }

        /// <summary>
        /// Converts the recipe reference point into image coordinates with this FOV's calibrator.
        /// </summary>
        private ImagePoint GetRefPos(Aurora.Api.DataType.ImageSize imageSize)
        {
            var calibrator = CalibratorManager.GetCalibrator(_fovInfo);
            var refPoint = VisionRecipeManager.GetRefPoint(_fovInfo);
            var refImagePos = calibrator.TransformToImagePoint(refPoint, imageSize);

            return new ImagePoint(refImagePos.X, refImagePos.Y);
        }

        /// <summary>
        /// Draws lineCount vertical and lineCount horizontal full-length lines, evenly spaced and
        /// centered on crossPos. An even lineCount is raised to the next odd number. Example: width
        /// 1200, lineCount 5, crossPos.X 600 gives space 200, and center runs from -2 to 2, so the
        /// verticals land at x = 200, 400, 600, 800, 1000. Exceptions are logged and not rethrown,
        /// so a failure draws nothing.
        /// </summary>
        public void DrawGuideLines(Aurora.Api.DataType.ImageSize imageSize, ImagePoint crossPos, int lineCount, int color, Angle errRotation = null)
        {
            try
            {
                var intCount = ConvertToOddNumber(lineCount);
                // The first intCount slots hold vertical lines and the next intCount slots hold
                // horizontal ones. The start and end points of each segment go in parallel arrays.
                var xPosArr = new double[intCount * 2];
                var yPosArr = new double[intCount * 2];

                var xPosArr2 = new double[intCount * 2];
                var yPosArr2 = new double[intCount * 2];

                var imageWidth = imageSize.Width;
                // Dividing by intCount + 1 leaves equal gaps at both edges when crossPos is the
                // image center.
                var space = imageWidth / (intCount + 1);

                var imageHeight = imageSize.Height;
                var spaceV = imageHeight / (intCount + 1);

                var nextLinePos = intCount;
                // Starting at -(intCount / 2) makes the lines symmetric about crossPos, with the
                // middle line through it. For lineCount 1, center is 0, so a single line passes
                // through crossPos.
                var center = (intCount / 2) * -1;

                for (int i = 0; i < intCount; i++)
                {
                    var vDotPos = new ImagePoint(crossPos.X + (space * center), 0);
                    var vDotPos2 = new ImagePoint(vDotPos.X, imageHeight);

                    var hDotPor = new ImagePoint(0, crossPos.Y + (spaceV * center));
                    var hDotPor2 = new ImagePoint(imageWidth, hDotPor.Y);

                    // Both endpoints are rotated about crossPos, so every line pivots around the
                    // cross point.
                    if (errRotation is not null)
                    {
                        var rotatedVDotPos = MathUtil.Rotate(vDotPos, errRotation, crossPos);
                        var rotatedVDotPos2 = MathUtil.Rotate(vDotPos2, errRotation, crossPos);
                        xPosArr[i] = rotatedVDotPos.X;
                        yPosArr[i] = rotatedVDotPos.Y;
                        xPosArr2[i] = rotatedVDotPos2.X;
                        yPosArr2[i] = rotatedVDotPos2.Y;

                        var rotatedHDotPos = MathUtil.Rotate(hDotPor, errRotation, crossPos);
                        var rotatedHDotPos2 = MathUtil.Rotate(hDotPor2, errRotation, crossPos);
                        xPosArr[nextLinePos + i] = rotatedHDotPos.X;
                        yPosArr[nextLinePos + i] = rotatedHDotPos.Y;
                        xPosArr2[nextLinePos + i] = rotatedHDotPos2.X;
                        yPosArr2[nextLinePos + i] = rotatedHDotPos2.Y;
                    }
                    else
                    {
                        xPosArr[i] = vDotPos.X;
                        yPosArr[i] = vDotPos.Y;
                        xPosArr2[i] = vDotPos2.X;
                        yPosArr2[i] = vDotPos2.Y;
                        xPosArr[nextLinePos + i] = hDotPor.X;
                        yPosArr[nextLinePos + i] = hDotPor.Y;
                        xPosArr2[nextLinePos + i] = hDotPor2.X;
                        yPosArr2[nextLinePos + i] = hDotPor2.Y;
                    }
                    center++;
                }

                // The color is set on the context just before drawing, and all intCount * 2
                // segments go out in one MgraLines call. The result is then registered with
                // _milGraphics so Clear removes it.
                MIL.MgraColor(_graphicContext, color);
                MIL.MgraLines(_graphicContext, _graphicListId, intCount * 2, xPosArr, yPosArr, xPosArr2, yPosArr2, 16L);
                _milGraphics.Add();
            }
            catch (System.Exception ex)
            {
                _Logger.FuncE(ex.Message, "DrawGuideLines");
            }
        }

        /// <summary>
        /// Even values gain one, for example 4 becomes 5 and 0 becomes 1. Odd values are returned
        /// unchanged.
        /// </summary>
        private int ConvertToOddNumber(int number)
        {
            if (number % 2 == 0) { return number + 1; }
            return number;
        }
        /// <summary>
        /// Removes every graphic registered through _milGraphics and forgets the mode.
        /// </summary>
        public void Clear()
        {
            _milGraphics.Clear();
            _gridMode = eGridMode.None;
        }
        /// <summary>
        /// Places the indicator 150 pixels from the right edge and 150 from the top. It compares
        /// the camera setup direction with the static calibration coordinate system and labels the
        /// axes with prefix "S".
        /// </summary>
        public void DrawCoordDirection(Aurora.Api.DataType.ImageSize imageSize)
        {
            DrawCoordDirection(GetCameraSetupDirection(_fovInfo), GetStaticCoordSystem(_fovInfo.ToSubSysInfo()), new ImagePoint(imageSize.Width - 150, 150), "S");
        }

        /// <summary>
        /// coordSystem을 이미지 위에 그리는 함수
        /// </summary>
        /// <param name="prefix">"", "S"</param>
        private void DrawCoordDirection(CoordSystem imageCoordSystem, CoordSystem staticCoordSystem, ImagePoint drawPosition, string prefix)
        {
            // Draws only when both coordinate systems are available.
            if (imageCoordSystem is not null && staticCoordSystem is not null)
            {
                var coordSystem = staticCoordSystem - imageCoordSystem;
                var RotationX = GetCorrectionRotationX(imageCoordSystem, staticCoordSystem);
                var FlipY = (int)GetCorrectionFlipY(imageCoordSystem, staticCoordSystem);


                // 100-pixel unit axes. Both are rotated by the correction angle, and the Y axis is
                // then multiplied by the correction flip.
                var xAxis = new ImagePoint(100, 0);
                var yAxis = new ImagePoint(0, 100);

                xAxis = MathUtil.Rotate(xAxis, RotationX);
                yAxis = (MathUtil.Rotate(yAxis, RotationX) * FlipY) as ImagePoint;

                DisplayDrawer.AddVectors(
                    _diplayId, 
                    _graphicContext, 
                    _graphicListId, 
                    COLOR_ORANGE,
                    _milGraphics, 
                    new List<Line<ImagePoint>>
                    {
                        new Line<ImagePoint>(drawPosition, (drawPosition + xAxis) as ImagePoint),
                        new Line<ImagePoint>(drawPosition, (drawPosition + yAxis) as ImagePoint),
                    },
                    false);

                // With dotOffset -20, the labels sit at (80, 20) for X and (20, 80) for Y before
                // the transform, just inside the tips and shifted toward the other axis. The Y
                // label receives the same flip as the Y axis.
                var dotOffset = -20;
                var x = new ImagePoint(100 + dotOffset, 0 - dotOffset);
                var y = new ImagePoint(0 - dotOffset, 100 + dotOffset);

                x = (MathUtil.Rotate(x, RotationX) + drawPosition) as ImagePoint;
                y = (MathUtil.Rotate(y, RotationX) * FlipY + drawPosition) as ImagePoint;

                // Labels become prefix + "X" and prefix + "Y", for example "SX" and "SY".
                DisplayDrawer.AddText(_graphicContext, _graphicListId, COLOR_ORANGE, _milGraphics, new Aurora.Api.DataType.ImageSize(), x, (prefix + "X"));
                DisplayDrawer.AddText(_graphicContext, _graphicListId, COLOR_ORANGE, _milGraphics, new Aurora.Api.DataType.ImageSize(), y, (prefix + "Y"));
            }
        }

        /// <summary>
        /// Takes the difference in degrees times the integer value of the source FlipY. Example:
        /// target 90 and source 30 give 60, and a source FlipY of value -1 turns this into -60.
        /// </summary>
        public Angle GetCorrectionRotationX(CoordSystem sourceCS, CoordSystem targetCS)
        {
            return Angle.CreateWithDegree((targetCS.RotationX.Degree - sourceCS.RotationX.Degree) * (int)sourceCS.FlipY);
        }

        /// <summary>
        /// Multiplies the integer values of both FlipY settings. If those values are ±1, matching
        /// flips give 1 and differing flips give -1.
        /// </summary>
        public eFlipY GetCorrectionFlipY(CoordSystem sourceCS, CoordSystem targetCS)
        {
            return (eFlipY)((int)targetCS.FlipY * (int)sourceCS.FlipY);
        }
    }
}
