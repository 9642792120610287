/*
 * Ruler display mode. A first right click marks a start cross, mouse moves draw a live measurement
 * on temporary graphics, and a second right click fixes the line and advances to the next of two
 * colours. Each measurement draws an end cross, the line, and text showing pixel distance,
 * distance scaled by the per-axis pixel size, and angle. Holding Shift snaps the line to
 * horizontal or vertical. State between the two clicks lives in _isMouseRighttDown and the stored
 * start point.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using VisionCommon;

namespace MilUI
{
    public class RulerMode : DisplayMode
    {
        const long MouseCombinationKeysInfo = 7L;
        /// <summary>
        /// Bit tested against the key state read with MouseCombinationKeysInfo to detect Shift.
        /// </summary>
        static readonly MIL_INT ShiftKeyFlag = 65536L;

        MIL_ID _displayId;
        MIL_ID _graphicContext;
        MIL_ID _graphicListId;
        ImagePoint _measurePointStart = new ImagePoint();
        ImagePoint _measurePointMove = new ImagePoint();
        ImagePoint _measurePointEnd = new ImagePoint();

        ImageSize _imageSize;
        StaticPoint _pixelSize;
        bool _isMouseRighttDown = false;

        MilGraphics _milGraphics;
        /// <summary>
        /// A separate graphics set for the live preview, cleared on each redraw so only the latest
        /// preview remains.
        /// </summary>
        MilGraphics _tempMilGraphics;

        List<MIL_INT> _colors;
        int _colorIndex = 0;

        int _crossLength = 30;
        public RulerMode(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, ImageSize imageSize, StaticPoint pixelSize)
        {
            _displayId = displayId;
            _graphicContext = graphicContext;
            _graphicListId = graphicListId;
            _imageSize = imageSize;
            _pixelSize = pixelSize;
            _milGraphics = new MilGraphics(_displayId, _graphicListId);
            _tempMilGraphics = new MilGraphics(_displayId, _graphicListId);

            // Two colours alternate between consecutive measurements, so neighbouring rulers can
            // be told apart.
            _colors = new List<MIL_INT>() { 1073807359L, 1090453759L };
        }

        public MIL_INT GetColor()
        {
            return _colors[_colorIndex];
        }

        public void ChangeColor()
        {
            _colorIndex++;
            // The index wraps at the list size, so with two colours it goes 0, 1, 0 and so on.
            if( _colors.Count <= _colorIndex ){
                _colorIndex = 0;
            }
        }

        public override void MouseLeftDown(MIL_ID EventID)
        {
        }

        public override void MouseMove(MIL_ID EventID)
        {
            if (_isMouseRighttDown)
            {
                var p = GetMousePoint(EventID);
                // The preview is redrawn only when the pointer has actually moved. The move point
                // is stored either way.
                if(_measurePointMove.X != p.X || _measurePointMove.Y != p.Y)
                {
                    MIL_INT ctrlstate = 0L;
                    MIL.MdispGetHookInfo(EventID, MouseCombinationKeysInfo, ref ctrlstate);
                    AddMeasureInfo(GetColor(), _tempMilGraphics, ctrlstate, _measurePointStart, p);
                }
                _measurePointMove = p;
            }
        }
        public override void MouseRightDown(MIL_ID EventID)
        {
            MIL_INT ctrlstate = 0L;
            // The key state is read before branching so the closing click can apply Shift snapping
            // to the final line.
            MIL.MdispGetHookInfo(EventID, MouseCombinationKeysInfo, ref ctrlstate);
            if (_isMouseRighttDown == false)
            {
                _isMouseRighttDown = true;

                _measurePointStart = GetMousePoint(EventID);

                // The start cross goes to the persistent graphics, so it stays when previews are
                // cleared.
                DisplayDrawer.AddCross(_displayId, _graphicContext, _graphicListId, GetColor(),
                                       _milGraphics, new Cross(_measurePointStart, _crossLength));
            }
            else
            {
                _isMouseRighttDown = false;
                _measurePointEnd = GetMousePoint(EventID);

                // The final measurement goes to the persistent graphics, and the colour changes
                // only after it is drawn.
                AddMeasureInfo(GetColor(), _milGraphics, ctrlstate, _measurePointStart, _measurePointEnd);
                ChangeColor();
            }
        }

        bool IsLocatedInImageArea(ImageSize imageSize, ImagePoint p)
        {
            return p.X < imageSize.Width &&
                   p.Y < imageSize.Height;
        }

        public override void GraphicSelectionModified(MIL_ID EventID)
        {
        }

        public override void Clear()
        {
            _milGraphics.Clear();
            _tempMilGraphics.Clear();
        }

        void AddMeasureInfo(MIL_INT color, MilGraphics milGraphics, MIL_INT combinationKeys, ImagePoint pStart, ImagePoint pEnd)
        {
            // With Shift held, the end point takes the start's Y for a near-horizontal line or the
            // start's X otherwise, giving a straight axis-aligned ruler.
            if ((combinationKeys & ShiftKeyFlag) == ShiftKeyFlag)
            {
                // 가로 혹은 세로 라인된 것 표시
                if (IsHorizontalLine(pStart, pEnd))
                {
                    pEnd.Y = pStart.Y;
                }
                else
                {
                    pEnd.X = pStart.X;
                }

            }
            // The preview is cleared on every call, whether this call draws a preview or the final
            // line, so no stale preview survives the closing click.
            _tempMilGraphics.Clear();
            DisplayDrawer.AddCross(_displayId, _graphicContext, _graphicListId, color, milGraphics, new Cross(pEnd, _crossLength));
            DisplayDrawer.AddLine(_graphicContext, _graphicListId, color, milGraphics, new Line<ImagePoint>(pStart, pEnd), false);
            List<string> measureInfo = GetDistanceText(pStart, pEnd);
            measureInfo.Add(GetAngleText(pStart, pEnd));
            // The text list is placed 10 pixels right of and below the end point.
            DisplayDrawer.AddTextList(_displayId, _graphicContext, _graphicListId, color, milGraphics, _imageSize, new ImagePoint(pEnd.X + 10, pEnd.Y + 10), measureInfo);
        }
        List<string> GetDistanceText(ImagePoint p1, ImagePoint p2)
        {
            var distance = MathUtil.CalculateDistance(p1, p2);
            var scaledDistance = GetDistance(p1, p2, _pixelSize);
            return new List<string>(){
                string.Format("{0:0.0000} [px]", distance),
                string.Format("{0:0.0000} [mm]", scaledDistance)
            };
        }
        double GetDistance(ImagePoint p1, ImagePoint p2, StaticPoint scale)
        {
            // Each axis difference is scaled before the Euclidean norm. For example, (0,0) to
            // (30,40) with scale (0.01, 0.01) gives 50 px and 0.5.
            return System.Math.Sqrt(System.Math.Pow((p1.X - p2.X) * scale.X, 2)
                           + System.Math.Pow((p1.Y - p2.Y) * scale.Y, 2));
        }
        string GetAngleText(ImagePoint p1, ImagePoint p2)
        {
            return string.Format("{0:0.0000} [deg]", GetLineAngle(p1, p2).Degree);
        }
        
        bool IsVerticalLine(ImagePoint p1, ImagePoint p2)
        {
            return !IsHorizontalLine(p1, p2);
        }

        bool IsHorizontalLine(ImagePoint p1, ImagePoint p2)
        {
            Angle angle = GetLineAngle(p1, p2);
            // Lines within 45 degrees of the x axis count as horizontal. For example, dx 10 and dy
            // -3 give about -16.7 degrees, so horizontal. Exactly 45 or 135 degrees counts as
            // vertical.
            return System.Math.Abs(angle.Degree) < 45 || System.Math.Abs(angle.Degree) > 135;
        }

        public static Angle GetLineAngle(ImagePoint p1, ImagePoint p2)
        {
            // +X를 0도로 기준으로
            // +Y : 90, -Y : -90;
            // x : p1 -> p2
            double dx = (p2.X - p1.X);
            double dy = (p2.Y - p1.Y); 
            // Atan2 takes dy first and yields -180 to 180 degrees measured from +X, so a line
            // pointing in the -X direction gives about 180 degrees.
            return Angle.CreateWithRadian(System.Math.Atan2(dy, dx));
        }
    }
}
