/*
 * Checks the static DisplayDrawer helpers against a Bench that records the MIL graphics calls,
 * verifying the kind, geometry, colour and control settings of each primitive they add to the
 * shared graphic list, and how inspection and alignment statuses map to colours. xUnit builds a
 * new instance for each test, so every test gets a fresh Bench, and Items holds only what that
 * test drew.
 */
using System.Collections.Generic;
using System.Linq;
using Matrox.MatroxImagingLibrary;
using VisionCommon;
using VisionInspector;
using Xunit;

namespace MilUI.Tests
{
    public class DisplayDrawerTests
    {
        /// <summary>
        /// Control ids read back through Bench.Control on a graphic's label; the tests expect both
        /// to follow the ROI's final bool argument.
        /// </summary>
        const long Editable = 1772, Selectable = 50;
        readonly Bench _bench = new Bench();
        /// <summary>
        /// Set in the constructor because it wraps the same display and graphic list as this
        /// instance's bench.
        /// </summary>
        readonly MilGraphics _graphics;

        public DisplayDrawerTests()
        {
            _graphics = new MilGraphics(_bench.Display, _bench.List);
        }

        [Fact]
        public void AddRoi_DrawsTheTurnedRectangleAboutItsCentre_EditableOrLocked()
        {
            // The corners (10, 20) and (110, 70) become a rect-angle centred at ((10 + 110) / 2,
            // (20 + 70) / 2) = (60, 45), sized 100 by 50 and turned 30°.
            DisplayDrawer.AddRoi(_bench.Context, _bench.List, MIL.M_COLOR_RED, _graphics, new ROI(10, 20, 110, 70, Angle.CreateWithDegree(30)), true);
            DisplayDrawer.AddRoi(_bench.Context, _bench.List, 0x4000FF00, _graphics, new ROI(0, 0, 4, 4), false);
            var items = _bench.Items;
            Assert.Equal(("rect-angle", 60.0, 45.0, 100.0, 50.0, 30.0, MIL.M_COLOR_RED), (items[0].Kind, items[0].X[0], items[0].Y[0], items[0].SizeX, items[0].SizeY, items[0].Angle, items[0].Color));
            // The ROI drawn with true is enabled for both controls; the one drawn with false is
            // disabled for both.
            Assert.Equal(new double[] { MIL.M_ENABLE, MIL.M_ENABLE, MIL.M_DISABLE, MIL.M_DISABLE },
                new[] { _bench.Control(items[0].Label, Editable), _bench.Control(items[0].Label, Selectable), _bench.Control(items[1].Label, Editable), _bench.Control(items[1].Label, Selectable) });
            // Clearing through the wrapper removes both rectangles from the bench's list.
            _graphics.Clear();
            Assert.Empty(_bench.Items);
        }

        [Fact]
        public void AddCrosses_DrawsTwoArmsPerCrossInOneGraphic_SkippingNulls()
        {
            // The first cross at (10, 10) with size 5 gives arms from 5 to 15 on each axis. The
            // 90°-turned cross at (50, 60) with size 4 has its arms rotated, so the first arm runs
            // (54, 60)-(46, 60). The null entry is skipped.
            var crosses = new List<Cross> { new Cross(new ImagePoint(10, 10), 5), null, new Cross(new ImagePoint(50, 60), Angle.CreateWithDegree(90), 4) };
            DisplayDrawer.AddCrosses(_bench.Display, _bench.Context, _bench.List, 0x4000FF00, _graphics, crosses);
            // A null list adds no graphic, so Single still finds only the first call's graphic.
            DisplayDrawer.AddCrosses(_bench.Display, _bench.Context, _bench.List, 0x4000FF00, _graphics, null);
            var lines = Assert.Single(_bench.Items);
            Assert.Equal(0x4000FF00, lines.Color);
            // Each non-null cross contributes two segments, in list order, to one lines graphic.
            Assert.Equal(new[] { (10.0, 5.0, 10.0, 15.0), (5.0, 10.0, 15.0, 10.0), (54.0, 60.0, 46.0, 60.0), (50.0, 56.0, 50.0, 64.0) },
                Enumerable.Range(0, lines.Segments).Select(lines.Seg));
        }

        [Fact]
        public void TextLists_StepDownWithTheImageHeight_EachColourTextInItsOwnColour()
        {
            // At 5000 px of height, plain text lines step 170 px (5 to 175) and colour text lines
            // step 120 px (5 to 125), each line in its own colour.
            DisplayDrawer.AddTextList(_bench.Display, _bench.Context, _bench.List, 0x40FFFFFF, _graphics, Bench.Size(5000, 5000), new ImagePoint(5, 5), new List<string> { "a", "b" });
            DisplayDrawer.AddColorTextList(_bench.Display, _bench.Context, _bench.List, _graphics, Bench.Size(5000, 5000), new ImagePoint(300, 5),
                new List<ColorText> { new ColorText { Color = eColor.Red, Text = "NG" }, new ColorText { Color = eColor.Green, Text = "OK" } });
            Assert.Equal(new[] { ("a", 5.0, 0x40FFFFFFL), ("b", 175.0, 0x40FFFFFFL), ("NG", 5.0, MIL.M_COLOR_RED), ("OK", 125.0, 0x4000FF00L) },
                _bench.Items.Select(g => (g.Text, g.Y[0], g.Color)));
        }

        /// <summary>
        /// Each known status maps to its own colour; an undefined value such as 99 falls back to
        /// orange.
        /// </summary>
        [Theory]
        [InlineData(AlignStatus.Normal, eColor.Green)]
        [InlineData(AlignStatus.NgUnknown, eColor.Red)]
        [InlineData(AlignStatus.NgOk, eColor.Blue)]
        [InlineData(AlignStatus.NgSpec, eColor.Yellow)]
        [InlineData((AlignStatus)99, eColor.Orange)]
        public void AlignResultColours(AlignStatus status, eColor expected)
        {
            Assert.Equal(expected, DisplayDrawer.GetGraphicColor(status));
        }

        [Fact]
        public void InspectionResultColours_PassIsGreen_AnythingElseOrange()
        {
            Assert.Equal(eColor.Green, DisplayDrawer.GetGraphicColor(InspStatus.Pass));
            // Any status other than Pass, here the value 1, gives orange.
            Assert.Equal(eColor.Orange, DisplayDrawer.GetGraphicColor((InspStatus)1));
        }
    }
}
