using Aurora.Api;
using Aurora.Api.DataType;
using AuroraUIComponent.ImageBoardBase;
using Matrox.MatroxImagingLibrary;
using System;
using System.Collections.Generic;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// CircleMode 로직을 수행하는 클래스
    /// </summary>
    public class CircleMode : DisplayMode
    {
        /// <summary>
        /// Passed as the info type to MdispGetHookInfo to read which modifier keys (CTRL, SHIFT)
        /// were held during the mouse event.
        /// </summary>
        const long COMBINATION_KEYS = 7;

        MIL_ID _displayId;
        MIL_ID _graphicContext;
        MIL_ID _graphicListId;
        Aurora.Api.DataType.ImageSize _imageSize;
        StaticPoint _pixelSize;
        MilGraphics _milGraphics;
        MilGraphics _tempMilGraphics;
        /// <summary>
        /// Toggled by each right press: the first press starts a measurement, the second ends it,
        /// so no button release event is needed.
        /// </summary>
        bool _isMouseRighttDown = false;
        ImagePoint _measurePointStart = new ImagePoint();
        ImagePoint _measurePointMove = new ImagePoint();
        ImagePoint _measurePointEnd = new ImagePoint();
        List<MIL_INT> _colors;
        int _colorIndex = 0;

        /// <summary>
        /// CircleMode 클래스
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">Graphics List의 식별자</param>
        /// <param name="imageSize">화상의 사이즈</param>
        /// <param name="pixelSize">Pixel 사이즈</param>
        public CircleMode(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, Aurora.Api.DataType.ImageSize imageSize, StaticPoint pixelSize)
        {
            this._displayId = displayId;
            this._graphicContext = graphicContext;
            this._graphicListId = graphicListId;
            this._imageSize = imageSize;
            this._pixelSize = pixelSize;
            this._milGraphics = new MilGraphics(this._displayId, this._graphicListId);
            // A second wrapper over the same display and list holds the rubber-band preview drawn
            // while dragging, so it can be cleared without removing committed circles.
            this._tempMilGraphics = new MilGraphics(this._displayId, this._graphicListId);
            //반지름, 지름 색상 순서로 정의
            _colors = new List<MIL_INT>() { (MIL_INT)0x4000FFFF, (MIL_INT)0x40FF00FF };
        }

        /// <summary>
        /// 해당 Index의 Color 반환하는 함수
        /// </summary>
        /// <returns>MIL Color Type</returns>
        public MIL_INT GetColor()
        {
            // The index is kept below the list count by ChangeColor, so this never reads past the
            // end while the list is non-empty.
            return _colors[_colorIndex];
        }

        /// <summary>
        /// 그리기 색상 변경하는 함수
        /// </summary>
        public void ChangeColor()
        {
            _colorIndex ++;
            // Wraps after the last entry: with two colours the index runs 0, 1, 0, 1.
            if (!(_colors.Count > _colorIndex))
            {
                _colorIndex = 0;
            }
        }

        /// <summary>
        /// 좌클릭시 로직을 수행하는 함수
        /// </summary>
        /// <param name="EventID">MIL MdispHookFunction 이벤트의 식별자</param>
        public override void MouseLeftDown(MIL_ID EventID)
        {

        }

        /// <summary>
        /// 마우스 움직일 때 로직을 수행하는 함수
        /// </summary>
        /// <param name="EventID">MIL MdispHookFunction 이벤트의 식별자</param>
        public override void MouseMove(MIL_ID EventID)
        {
            // Preview is drawn only between the first and second right press.
            if (this._isMouseRighttDown == false) return;

            ImagePoint newPoint = this.GetMousePoint(EventID);
            // Redraws only when the pointer actually moved, avoiding a clear-and-redraw for
            // repeated events at the same pixel.
            if (this._measurePointMove.X != newPoint.X || this._measurePointMove.Y != newPoint.Y)
            {
                MIL_INT combinationKeys = 0;
                //CTRL, SHIFT
                MIL.MdispGetHookInfo(EventID, COMBINATION_KEYS, ref combinationKeys);
                // Draws into the preview graphics, which AddMeasureInfo clears first, so only the
                // latest preview circle remains.
                this.AddMeasureInfo(GetColor(),this._tempMilGraphics, combinationKeys, this._measurePointStart, newPoint);
            }

            // Stored even when unchanged so the next event compares against the latest position.
            this._measurePointMove = newPoint;
        }

        /// <summary>
        /// 우클릭시 로직을 수행하는 함수
        /// </summary>
        /// <param name="EventID">MIL MdispHookFunction 이벤트의 식별자</param>
        public override void MouseRightDown(MIL_ID EventID)
        {
            MIL_INT combinationKeys = 0;
            //CTRL, SHIFT
            MIL.MdispGetHookInfo(EventID, COMBINATION_KEYS, ref combinationKeys);
            // Both presses arrive as right-down events; the flag decides whether this press starts
            // or finishes the circle.
            if (!this._isMouseRighttDown) //다운 상태
            {
                this._isMouseRighttDown = true;
                this._measurePointStart = this.GetMousePoint(EventID);
            }
            else //업 상태
            {
                this._isMouseRighttDown = false;
                this._measurePointEnd = this.GetMousePoint(EventID);
                // The finished circle goes to the persistent graphics, and the preview is cleared
                // inside AddMeasureInfo before it is drawn.
                this.AddMeasureInfo(GetColor(),this._milGraphics, combinationKeys, this._measurePointStart, this._measurePointEnd);
                // Advanced only after a circle is committed, so the preview and its final circle
                // share one colour.
                this.ChangeColor();
            }
        }

        /// <summary>
        /// 화상 범위에 위치하는지 확인하는 함수
        /// </summary>
        /// <param name="imageSize">화상의 사이즈</param>
        /// <param name="p">확인하고자하는 이미지 좌표</param>
        /// <returns> True(화상 위치), False(화상 범위 넘어간 곳에 위치)</returns>
        private bool IsLocatedInImageArea(Aurora.Api.DataType.ImageSize imageSize, ImagePoint p)
        {
            // Checks only the upper bounds; negative coordinates are reported as inside.
            if (p.X < imageSize.Width && p.Y < imageSize.Height)
                return true;

            return false;
        }

        /// <summary>
        /// 그래픽 선택이 수준 변형되면 로직을 수행하는 함수
        /// </summary>
        /// <param name="EventID">MIL MdispHookFunction 이벤트의 식별자</param>
        public override void GraphicSelectionModified(MIL_ID EventID)
        {
        }

        /// <summary>
        /// 생성한 Graphic을 전부 Clear 해주는 함수
        /// </summary>
        public override void Clear()
        {
            // Clears both the committed circles and any preview left from an unfinished drag.
            this._milGraphics.Clear();
            this._tempMilGraphics.Clear();
        }

        /// <summary>
        /// 측정 수준을 추가하는 함수
        /// </summary>
        /// <param name="combinationKeys">CTRL, SHIFT 키 상태</param>
        /// <param name="pStart">그리기 시작 점</param>
        /// <param name="pEnd">그리기 종료 점</param>
        private void AddMeasureInfo(MIL_INT color, MilGraphics milGraphics, MIL_INT combinationKeys, ImagePoint pStart, ImagePoint pEnd)
        {
            // Always clears the preview, even when committing to the persistent graphics, so a
            // finished circle leaves no stale preview behind.
            this._tempMilGraphics.Clear();
            var distance = MathUtil.CalculateDistance(pStart, pEnd);

            // The start point is the centre and the distance to the end point is the radius.
            DrawCircle(color, milGraphics,pStart, distance);

            var msgList = this.GetDistanceText(pStart, pEnd);

            // Text is offset 10 px right and down from the end point so it does not sit on the
            // circle edge.
            DisplayDrawer.AddTextList(this._displayId, this._graphicContext, this._graphicListId, color, milGraphics, this._imageSize, new ImagePoint(pEnd.X + 10, pEnd.Y + 10), msgList);
        }

        private void DrawCircle(MIL_INT color, MilGraphics milGraphics, ImagePoint origin, double radius)
        {
            MIL.MgraColor(this._graphicContext, color);
            // The same radius is used on both axes, with a 0 to 360 degree sweep, so a full circle
            // is drawn.
            MIL.MgraArc(this._graphicContext, this._graphicListId, origin.X, origin.Y, radius, radius, 0, 360);
            milGraphics.Add();
            milGraphics.SetResizable(false);
            milGraphics.SetRotatable(false);
            milGraphics.SetTranslatable(false);
            milGraphics.SetSpecificFeature(false);
            // The circle is locked against resize, rotate and move so its drawn size keeps
            // matching the printed measurement.
            milGraphics.SetFixedAspectRatio(1);
        }

        /// <summary>
        /// Circle Text List 반환하는 함수
        /// </summary>
        /// <param name="p1">기준 점</param>
        /// <param name="p2">길이를 알고 싶은 끝 점</param>
        /// <returns>Circle Text List</returns>
        private List<string> GetDistanceText(ImagePoint p1, ImagePoint p2)
        {
            var distance = MathUtil.CalculateDistance(p1, p2);
            // The millimetre value scales each axis separately, so it differs from the pixel
            // distance times one factor when pixels are not square.
            var actualDistance = GetDistance(p1, p2, this._pixelSize);

            return new List<string>()
            {
                string.Format("R : {0:0.0000} [px]", distance),
                string.Format("R : {0:0.0000} [mm]", actualDistance),
                string.Format("D : {0:0.0000} [px]", distance * 2),
                string.Format("D : {0:0.0000} [mm]", actualDistance * 2),
            };
        }

        /// <summary>
        /// 스케일을 고려한 2점간의 거리를 반환하는 함수
        /// </summary>
        /// <param name="p1">기준 점</param>
        /// <param name="p2">길이를 알고 싶은 끝 점</param>
        /// <param name="scale">스케일 [x, y]</param>
        /// <returns></returns>
        private double GetDistance(ImagePoint p1, ImagePoint p2, StaticPoint scale)
        {
            // Example: dx = 3 px, dy = 4 px with scale (0.01, 0.02) gives sqrt(0.03² + 0.08²) ≈
            // 0.0854 mm.
            return Math.Sqrt(Math.Pow((p1.X - p2.X) * scale.X, 2) + Math.Pow((p1.Y - p2.Y) * scale.Y, 2));
        }

    }
}
