using Aurora.Api;
using Aurora.Api.DataType;
using MilCommon;
using Matrox.MatroxImagingLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// 외부 라이브러리가 Display에 Graphics # 관련 로직을 편하게 수행할 수 있도록 지원하는 클래스
    /// </summary>
    public static class DisplayDrawer
    {
        private static Logger _logger = new Logger(nameof(DisplayDrawer));
        /// <summary>
        /// Reference image size; text spacing and font scale are multiplied by the ratio of the
        /// actual image size to this.
        /// </summary>
        const double DEFAULT_IMAGE_WIDTH = 2500;
        const double DEFAULT_IMAGE_HEIGHT = 2500;

        /// <summary>
        /// Numeric MIL control and inquiry codes; the values must match what the MIL functions
        /// expect for each parameter.
        /// </summary>
        const long UPDATE_GRAPHIC_LIST = 10564;
        const long LIST = MIL.M_LIST;
        const long LAST_LABEL = 1520;
        const long OFFSET_X = 1205;
        const long OFFSET_Y = 1206;
        const long EDITABLE = 1772;
        const long SELECTABLE = 50;
        const long DRAW_EDGES = 4;
        const long LINES_CONTROL_FLAG = 16;
        const long VECTORS_MODE = 444;
        const long VECTORS_CONTROL_FLAG = 8;
        const long CENTER_AND_DIMENSION = MIL.M_CENTER_AND_DIMENSION;
        const long BACKGROUND_MODE = 12;
        const long TRANSPARENT = 0x01000059;
        const long FONT_X_SCALE = 8;
        const long FONT_Y_SCALE = 9;

        /// <summary>
        /// 검출 영역에 Edge 좌표를 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="resultContextId">화상의 식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="roi">검출 영역을의 정보</param>
        public static void AddPatternEdge(MIL_ID displayId, MIL_ID resultContextId, MIL_ID graphicContext, MIL_ID graphicListId, MilGraphics milGraphics, ROI roi)
        {
            //Pattern Find Image 비고정
            double findImageLeft = roi.Left;
            // The find ROI's top-left is used to shift the drawn edges, which MmodDraw places at
            // the result's own coordinates.
            double findImageTop = roi.Top;

            MIL_ID graphicLabel = MIL.M_NULL;

            // Display refresh is suspended while several graphics are added, then restored at the
            // end so the list redraws once.
            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_DISABLE);

            MIL_INT color = (MIL_INT)0x40008000;
            MIL.MgraColor(graphicContext, color);
            
            //패턴 결과 Edge Point를 그래픽 리스트에 추가
            MIL.MmodDraw(graphicContext, resultContextId, graphicListId, DRAW_EDGES, MIL.M_DEFAULT, MIL.M_DEFAULT);

            //위에 그린 Graphics  가져와 Label 조정을 위한 변수에 추가 (지식검증을 위해 가져옴)
            MIL.MgraInquireList(graphicListId, LIST, MIL.M_DEFAULT, LAST_LABEL, ref graphicLabel);

            //패턴 결과 Edge Point Graphics Label 조정
            MIL.MgraControlList(graphicListId, MIL.M_GRAPHIC_LABEL(graphicLabel), MIL.M_DEFAULT, OFFSET_X, -findImageLeft);
            // The negative ROI origin is written as the label's offset, so the edges move by the
            // ROI's position.
            MIL.MgraControlList(graphicListId, MIL.M_GRAPHIC_LABEL(graphicLabel), MIL.M_DEFAULT, OFFSET_Y, -findImageTop);

            if (milGraphics != null)
            {
                milGraphics.Add();
            }

            // Must pair with the disable above; leaving it out keeps the display from showing
            // later graphic changes.
            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_ENABLE);
        }


        /// <summary>
        /// 화상에 Cross 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        public static void AddCross(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, Cross cross)
        {
            // A single cross is wrapped in a one-item list so both public entry points share one
            // drawing path.
            DisplayDrawer.AddCrossesInternal(displayId, graphicContext, graphicListId, color, milGraphics, new List<Cross>() { cross });
        }

        /// <summary>
        /// 화상에 Crosses 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        public static void AddCrosses(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, List<Cross> crosses)
        {
            DisplayDrawer.AddCrossesInternal(displayId, graphicContext, graphicListId, color, milGraphics, crosses);
        }

        /// <summary>
        /// 화상에 Crosses 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        private static void AddCrossesInternal(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, List<Cross> crosses)
        {
            // A null list draws nothing, and null entries inside it are skipped below.
            if (crosses == null) return;

            List<Line<ImagePoint>> lines = new List<Line<ImagePoint>>();
            for (int i = 0; i < crosses.Count; i++)
            {
                var cross = crosses[i];
                if (cross == null) continue;

                // Each cross becomes two lines, so N non-null crosses give 2N lines in one batch
                // call.
                lines.Add(cross.VerticalLine);
                lines.Add(cross.HorizontalLine);
            }

            DisplayDrawer.AddLines(displayId, graphicContext, graphicListId, color, milGraphics, lines);
        }

        /// <summary>
        /// 화상에 Line 추가하는 함수
        /// </summary>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="line">Line 리스트</param>
        /// <param name="isEditable">에디터블 모드 여부</param>
        public static void AddLine(MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, Line<ImagePoint> line, bool isEditable)
        {
            MIL_ID graphicLabel = MIL.M_NULL;

            MIL.MgraColor(graphicContext, color);
            // Drawn without the display-update toggle, so the caller decides whether refresh is
            // suspended.
            MIL.MgraLine(graphicContext, graphicListId, line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y);

            //위에 그린 Graphics  가져와 Label 조정을 위한 변수에 추가 (지식검증을 위해 가져옴)
            MIL.MgraInquireList(graphicListId, LIST, MIL.M_DEFAULT, LAST_LABEL, ref graphicLabel);

            SetEditable(graphicListId, graphicLabel, isEditable);

            if (milGraphics != null)
            {
                milGraphics.Add();
            }
        }

        /// <summary>
        /// 화상에 Line 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="lines">Line 리스트</param>
        public static void AddLines(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, List<Line<ImagePoint>> lines)
        {
            // MgraLines takes parallel arrays of absolute start and end coordinates, one entry per
            // line.
            double[] x = lines.Select(p => p.StartPoint.X).ToArray();
            double[] y = lines.Select(p => p.StartPoint.Y).ToArray();
            double[] dx = lines.Select(p => p.EndPoint.X).ToArray();
            double[] dy = lines.Select(p => p.EndPoint.Y).ToArray();

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_DISABLE);

            MIL.MgraColor(graphicContext, color);
            // lines must be non-null; an empty list still makes the call with a count of zero.
            MIL.MgraLines(graphicContext, graphicListId, lines.Count, x, y, dx, dy, LINES_CONTROL_FLAG);

            if (milGraphics != null)
            {
                milGraphics.Add();
            }

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_ENABLE);
        }

        /// <summary>
        /// 화상에 Vector 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="lines">Line 리스트</param>
        /// <param name="drawTail">Tail을 그릴 것인지 판단하는 플래그</param>
        public static void AddVectors(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, List<Line<ImagePoint>> lines, bool drawTail)
        {
            double[] x = lines.Select(line => line.StartPoint.X).ToArray();
            double[] y = lines.Select(line => line.StartPoint.Y).ToArray();
            // MgraVectors takes deltas rather than end points, so each end point is turned into an
            // offset from its start.
            double[] dx = lines.Select(line => (line.EndPoint - line.StartPoint).X).ToArray();
            double[] dy = lines.Select(line => (line.EndPoint - line.StartPoint).Y).ToArray();

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_DISABLE);

            MIL.MgraColor(graphicContext, color);
            MIL.MgraVectors(graphicContext, graphicListId, lines.Count, x, y, dx, dy, VECTORS_MODE, MIL.M_DEFAULT, VECTORS_CONTROL_FLAG);

            if (milGraphics != null)
            {
                milGraphics.Add();
            }

            if (drawTail)
            {
                // The tail is a second vector set drawn from each end back to its start, so both
                // ends carry an arrowhead.
                x = lines.Select(line => line.EndPoint.X).ToArray();
                y = lines.Select(line => line.EndPoint.Y).ToArray();
                dx = lines.Select(line => (line.StartPoint - line.EndPoint).X).ToArray();
                dy = lines.Select(line => (line.StartPoint - line.EndPoint).Y).ToArray();

                MIL.MgraColor(graphicContext, color);
                MIL.MgraVectors(graphicContext, graphicListId, lines.Count, x, y, dx, dy, VECTORS_MODE, MIL.M_DEFAULT, VECTORS_CONTROL_FLAG);

                if (milGraphics != null)
                {
                    milGraphics.Add();
                }
            }

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_ENABLE);
        }

        /// <summary>
        /// 화상에 Rectangle 추가하는 함수
        /// </summary>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="findRoi">검출 영역의 좌표 정보</param>
        /// <param name="isEditable">에디터블 모드 여부</param>
        public static void AddRoi(MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, ROI findRoi, bool isEditable)
        {
            MIL_ID graphicLabel = MIL.M_NULL;

            MIL.MgraColor(graphicContext, color);

            // The ROI is drawn from its centre, size and angle, so a rotated ROI appears rotated.
            MIL.MgraRectAngle(graphicContext, graphicListId, findRoi.CenterX, findRoi.CenterY, findRoi.Width, findRoi.Height, findRoi.Angle.Degree, CENTER_AND_DIMENSION);

            //위에 그린 Graphics  가져와 Label 조정을 위한 변수에 추가 (지식검증을 위해 가져옴)
            MIL.MgraInquireList(graphicListId, LIST, MIL.M_DEFAULT, LAST_LABEL, ref graphicLabel);
            
            //검출 영역 비고정
            SetEditable(graphicListId, graphicLabel, isEditable);

            // No null check here, unlike AddLine, so milGraphics must not be null.
            milGraphics.Add();
        }

        /// <summary>
        /// 화상에 Pattern Dots 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="dots">Dot 리스트</param>
        public static void AddPatternResultDots(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, List<ImagePoint> dots)
        {
            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_DISABLE);

            MIL.MgraColor(graphicContext, color);

            // Add is called once per dot, so each dot is registered as its own graphic;
            // milGraphics must not be null.
            foreach (var dot in dots)
            {
                MIL.MgraDot(graphicContext, graphicListId, dot.X, dot.Y);
                milGraphics.Add();
            }

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_ENABLE);
        }

        /// <summary>
        /// 화상에 Text List 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="imageSize">화상 사이즈</param>
        /// <param name="p">화상에서 Text가 추가될 X, Y 좌표</param>
        /// <param name="msgs">표시할 Text</param>
        public static void AddTextList(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, Aurora.Api.DataType.ImageSize imageSize, ImagePoint p, List<string> msgs)
        {
            // Line spacing scales with image height: 85 px at height 2500, or 170 px at 5000.
            // Heights below 30 give a spacing of 0, so the lines overlap.
            int lineInterval = (int)(85 * (imageSize.Height / DEFAULT_IMAGE_HEIGHT));
            DisplayDrawer.AddTextList(displayId, graphicContext, graphicListId, color, milGraphics, imageSize, p, msgs, lineInterval);
        }

        /// <summary>
        /// 화상에 Text List 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="imageSize">화상 사이즈</param>
        /// <param name="p">화상에서 Text가 추가될 X, Y 좌표</param>
        /// <param name="msgs">표시할 Text</param>
        /// <param name="lineInterval">Text 간격</param>
        public static void AddTextList(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, Aurora.Api.DataType.ImageSize imageSize, ImagePoint p, List<string> msgs, int lineInterval)
        {
            int interval = 0;

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_DISABLE);

            foreach (var msg in msgs)
            {
                // Each string goes one interval below the previous one, starting at p.
                AddText(graphicContext, graphicListId, color, milGraphics, imageSize, new ImagePoint(p.X, p.Y + interval), msg);
                interval += lineInterval;
            }

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_ENABLE);
        }

        /// <summary>
        /// 화상에 Color Text List 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="imageSize">화상 사이즈</param>
        /// <param name="p">화상에서 Text가 추가될 X, Y 좌표</param>
        /// <param name="colorTextList">색상이 정의된 문자열 리스트</param>
        public static void AddColorTextList(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MilGraphics milGraphics,
            Aurora.Api.DataType.ImageSize imageSize, ImagePoint p, List<ColorText> colorTextList)
        {
            // Same scaling as AddTextList but with 60 px per line at the reference height.
            int lineInterval = (int)(60 * (imageSize.Height / DEFAULT_IMAGE_HEIGHT));
            DisplayDrawer.AddColorTextList(displayId, graphicContext, graphicListId, milGraphics, imageSize, p, colorTextList, lineInterval);
        }

        /// <summary>
        /// 화상에 Color Text List 추가하는 함수
        /// </summary>
        /// <param name="displayId">화상을 표시하는 Display식별자</param>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="imageSize">화상 사이즈</param>
        /// <param name="p">화상에서 Text가 추가될 X, Y 좌표</param>
        /// <param name="colorTextList">색상이 정의된 문자열 리스트</param>
        /// <param name="lineInterval">Text 간격</param>
        public static void AddColorTextList(MIL_ID displayId, MIL_ID graphicContext, MIL_ID graphicListId, MilGraphics milGraphics, 
            Aurora.Api.DataType.ImageSize imageSize, ImagePoint p, List<ColorText> colorTextList, int lineInterval)
        {
            int interval = 0;
            
            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_DISABLE);
            
            foreach (var colorText in colorTextList)
            {
                // Each entry's colour is converted to a MIL colour, so lines in one block can
                // differ in colour.
                AddText(graphicContext, graphicListId, MilCommon.ColorConverter.ConvertColor(colorText.Color), milGraphics, imageSize, new ImagePoint(p.X, p.Y + interval), colorText.Text);
                interval += lineInterval;
            }

            MIL.MdispControl(displayId, UPDATE_GRAPHIC_LIST, MIL.M_ENABLE);
        }

        /// <summary>
        /// 화상에 Text 추가하는 함수
        /// 고정 위치 비적용
        /// </summary>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="color">Graphics 색상</param>
        /// <param name="milGraphics">Graphics를 추가 및 삭제하는 클래스</param>
        /// <param name="imageSize">화상 사이즈</param>
        /// <param name="p">화상에서 Text가 추가될 X, Y 좌표</param>
        /// <param name="msg">표시할 Text</param>
        public static void AddText(MIL_ID graphicContext, MIL_ID graphicListId, MIL_INT color, MilGraphics milGraphics, Aurora.Api.DataType.ImageSize imageSize, ImagePoint p, string msg)
        {
            // The background is set to transparent on the shared context before every text, so the
            // text never covers the image behind it.
            MIL.MgraControl(graphicContext, BACKGROUND_MODE, (MIL_INT)TRANSPARENT);
            MIL.MgraColor(graphicContext, color);
            MIL.MgraText(graphicContext, graphicListId, p.X, p.Y, msg);
            if (milGraphics != null)
            {
                milGraphics.Add();
            }
        }

        /// <summary>
        /// 화상에 Font 크기 조절하는 함수
        /// </summary>
        /// <param name="graphicContext">표시할 Graphics의 컨텍스트 식별자</param>
        /// <param name="imageSize">화상 사이즈</param>
        public static void SetFontScale(MIL_ID graphicContext, Aurora.Api.DataType.ImageSize imageSize)
        {
            double fontScaleX = imageSize.Width / DEFAULT_IMAGE_WIDTH;
            // Clamped to at least 1 so small images never shrink the font below its default size;
            // a 5000-wide image gives 2.
            fontScaleX = fontScaleX < 1 ? 1 : fontScaleX;

            double fontScaleY = imageSize.Height / DEFAULT_IMAGE_HEIGHT;
            fontScaleY = fontScaleY < 1 ? 1 : fontScaleY;

            MIL.MgraControl(graphicContext, FONT_X_SCALE, fontScaleX);
            MIL.MgraControl(graphicContext, FONT_Y_SCALE, fontScaleY);
        }


        /// <summary>
        /// 화상에 Editable 상태 조절하는 함수
        /// </summary>
        /// <param name="graphicListId">표시할 Graphics List의 식별자</param>
        /// <param name="graphicLabel">MIL_INT로 추가한 Graphics 리스트의 Label</param>
        /// <param name="isEditable">에디터블 모드 여부</param>
        private static void SetEditable(MIL_ID graphicListId, MIL_ID graphicLabel, bool isEditable)
        {
            // Editable and selectable are always set together, so a graphic is either fully
            // interactive or fully locked.
            if (isEditable)
            {
                MIL.MgraControlList(graphicListId, MIL.M_GRAPHIC_LABEL(graphicLabel), MIL.M_DEFAULT, EDITABLE, (MIL_INT)MIL.M_ENABLE);
                MIL.MgraControlList(graphicListId, MIL.M_GRAPHIC_LABEL(graphicLabel), MIL.M_DEFAULT, SELECTABLE, (MIL_INT)MIL.M_ENABLE);
            }
            else
            {
                MIL.MgraControlList(graphicListId, MIL.M_GRAPHIC_LABEL(graphicLabel), MIL.M_DEFAULT, EDITABLE, (MIL_INT)MIL.M_DISABLE);
                MIL.MgraControlList(graphicListId, MIL.M_GRAPHIC_LABEL(graphicLabel), MIL.M_DEFAULT, SELECTABLE, (MIL_INT)MIL.M_DISABLE);
            }
        }

        /// <summary>
        /// 화상에 Graphic 색상을 반환하는 함수
        /// </summary>
        /// <param name="alignStatus">AlignStatus</param>
        /// <returns>eColor</returns>
        public static VisionCommon.eColor GetGraphicColor(VisionCommon.AlignStatus alignStatus)
        {
            // Orange is the fallback for any status not listed, including values added to the enum
            // later.
            VisionCommon.eColor retColor = VisionCommon.eColor.Orange;
            switch (alignStatus)
            {
                case VisionCommon.AlignStatus.Normal:
                    retColor = VisionCommon.eColor.Green;
                    break;
                case VisionCommon.AlignStatus.NgUnknown:
                    retColor = VisionCommon.eColor.Red;
                    break;
                case VisionCommon.AlignStatus.NgOk:
                    retColor = VisionCommon.eColor.Blue;
                    break;
                case VisionCommon.AlignStatus.NgSpec:
                    retColor = VisionCommon.eColor.Yellow;
                    break;
            }
            return retColor;
        }

        /// <summary>
        /// 화상에 Graphic 색상을 반환하는 함수
        /// </summary>
        /// <param name="inspStatus">InspStatus</param>
        /// <returns>eColor</returns>
        public static VisionCommon.eColor GetGraphicColor(VisionInspector.InspStatus inspStatus)
        {
            // Only Pass maps to green; every other inspection status shows as orange.
            VisionCommon.eColor retColor = VisionCommon.eColor.Orange;
            switch (inspStatus)
            {
                case VisionInspector.InspStatus.Pass:
                    retColor = VisionCommon.eColor.Green;
                    break;
            }
            return retColor;
        }
    }
}
