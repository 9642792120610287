/*
 * Drives CircleMode, RulerMode and PositionMode through the bench's simulated right presses, moves
 * and the Shift flag, and checks the graphics each mode leaves on the shared list: previews,
 * finished shapes, and labels in px and in mm scaled per axis by the pixel size. It also checks
 * that successive measurements alternate between two colours, that a move redraws the preview only
 * when the point changes, and that Clear removes the mode's own graphics and nothing else. Each
 * mode must be attached to the bench before any events reach it.
 */
using System.Collections.Generic;
using System.Linq;
using Matrox.MatroxImagingLibrary;
using VisionCommon;
using Xunit;

namespace MilUI.Tests
{
    public class MeasureModeTests
    {
        /// <summary>
        /// The two colours measurements alternate between, and the modifier flag that Bench.Right
        /// passes as Shift.
        /// </summary>
        const long ColorA = 0x4000FFFF, ColorB = 0x40FF00FF, Shift = 65536;
        readonly Bench _bench = new Bench();

        /// <summary>
        /// Returns the mode so that Make can attach and hand it back in one step.
        /// </summary>
        DisplayMode Attach(DisplayMode mode)
        {
            _bench.Attach(mode);
            return mode;
        }

        [Fact]
        public void Circle_RightPressMoveRightPress_DrawsArcWithRadiusAndDiameterInPxAndMm()
        {
            // The pixel size is 0.01 mm in X and 0.02 mm in Y, so mm results depend on direction.
            Attach(new CircleMode(_bench.Display, _bench.Context, _bench.List, Bench.Size(1000, 1000), new StaticPoint(0.01, 0.02)));
            _bench.Right(100, 100);
            _bench.Move(130, 140);
            // After the first press and a move, a preview arc and four labels are drawn; (30, 40)
            // from the start gives a radius of 50.
            Assert.Equal(new[] { "arc", "text", "text", "text", "text" }, _bench.Items.Select(g => g.Kind));
            Assert.Equal("R : 50.0000 [px]", _bench.Texts[0]);

            // The second press finishes the circle; (3, 4) from the start gives a radius of 5, and
            // double that gives the 10 px diameter.
            _bench.Right(103, 104);
            var items = _bench.Items;
            // The preview is gone: one circle about the start through the end point remains.
            Assert.Equal(new[] { "arc", "text", "text", "text", "text" }, items.Select(g => g.Kind));
            var arc = items[0];
            // Centre (100, 100), radius 5 on both axes, a full sweep from 0 to 360.
            Assert.Equal((100.0, 100.0, 5.0, 5.0, 0.0, 360.0), (arc.X[0], arc.Y[0], arc.SizeX, arc.SizeY, arc.Start, arc.End));
            // mm scale each axis: sqrt((3 * 0.01)^2 + (4 * 0.02)^2) = 0.0854
            Assert.Equal(new[] { "R : 5.0000 [px]", "R : 0.0854 [mm]", "D : 10.0000 [px]", "D : 0.1709 [mm]" }, _bench.Texts);
            // 10 px right of and below the end, one line per 85 px at 2500 px of height (34 at 1000).
            Assert.Equal(new[] { 113.0, 113, 113, 113 }, items.Skip(1).Select(g => g.X[0]));
            // 104 + 10 = 114, then steps of 34.
            Assert.Equal(new[] { 114.0, 148, 182, 216 }, items.Skip(1).Select(g => g.Y[0]));
            // The first measurement takes ColorA, both for the arc and for its labels.
            Assert.All(items, g => Assert.Equal(ColorA, g.Color));
            // Locked against resize, rotate, move and feature edits, with a fixed aspect ratio of 1.
            Assert.Equal(new double[] { MIL.M_DISABLE, MIL.M_DISABLE, MIL.M_DISABLE, MIL.M_DISABLE, 1 },
                new long[] { 51, 52, 53, 1778, 1220 }.Select(c => _bench.Control(arc.Label, c)));
        }

        [Fact]
        public void Ruler_MeasuresDistanceAndAngle_AndShiftSnapsToTheNearerAxis()
        {
            Attach(new RulerMode(_bench.Display, _bench.Context, _bench.List, Bench.Size(1000, 1000), new StaticPoint(0.01, 0.02)));
            // The first press draws only a start cross with arms 30 px each way.
            _bench.Right(100, 100);
            var start = Assert.Single(_bench.Items);
            Assert.Equal((100.0, 70.0, 100.0, 130.0), start.Seg(0));
            Assert.Equal((70.0, 100.0, 130.0, 100.0), start.Seg(1));

            // The second press adds an end cross, the line and three labels. (30, 40) gives 50 px,
            // sqrt(0.3² + 0.8²) = 0.8544 mm, and atan2(40, 30) = 53.1301°.
            _bench.Right(130, 140);
            Assert.Equal(new[] { "lines", "lines", "line", "text", "text", "text" }, _bench.Items.Select(g => g.Kind));
            Assert.Equal((100.0, 100.0, 130.0, 140.0), _bench.Items[2].Seg(0));
            Assert.Equal(new[] { "50.0000 [px]", "0.8544 [mm]", "53.1301 [deg]" }, _bench.Texts);

            _bench.Right(200, 200);
            // With Shift, (60, -10) snaps to the horizontal because |60| > |10|, giving 60 px, 60
            // × 0.01 = 0.6 mm and 0°.
            _bench.Right(260, 190, Shift);
            // Earlier measurements stay drawn, so the last line belongs to the newest one.
            Assert.Equal((200.0, 200.0, 260.0, 200.0), _bench.Items.Last(g => g.Kind == "line").Seg(0));
            Assert.Equal(new[] { "60.0000 [px]", "0.6000 [mm]", "0.0000 [deg]" }, _bench.Texts.Skip(3));

            _bench.Right(200, 200);
            // (5, -50) snaps to the vertical, giving 50 × 0.02 = 1.0 mm at -90° (upward is
            // negative). Skip(6) passes over the labels of the two earlier measurements.
            _bench.Right(205, 150, Shift);
            Assert.Equal((200.0, 200.0, 200.0, 150.0), _bench.Items.Last(g => g.Kind == "line").Seg(0));
            Assert.Equal(new[] { "50.0000 [px]", "1.0000 [mm]", "-90.0000 [deg]" }, _bench.Texts.Skip(6));
        }

        [Fact]
        public void Position_RightPress_MarksCrossWithImageAndStageCoordinates()
        {
            // Stage space is turned back by the 90° error rotation of the image X axis.
            var fov = Bench.Fov(0.01, 0.02, 90);
            Attach(new PositionMode(fov, _bench.Display, _bench.Context, _bench.List, Bench.Size(1000, 800), new StaticPoint(0.01, 0.02)));
            _bench.Right(600, 300);
            var items = _bench.Items;
            Assert.Equal(new[] { "lines", "text", "text", "text", "text" }, items.Select(g => g.Kind));
            // The cross arms reach 30 px each way of the click.
            Assert.Equal((600.0, 270.0, 600.0, 330.0), items[0].Seg(0));
            // The centre (500, 400) puts the click 100 px right and 100 px up. That is (1, -2) mm
            // at this pixel size, and turning it back by 90° gives (-2, -1); both stage values
            // equal that here.
            Assert.Equal(new[] { "I.P(600.00, 300.00)", "I.O(100.00, -100.00)", "S.P(-2.00, -1.00)", "S.O(-2.00, -1.00)" }, _bench.Texts);
            Assert.Equal((600.0, 300.0), (items[1].X[0], items[1].Y[0]));
            Assert.All(items, g => Assert.Equal(ColorA, g.Color));
        }

        /// <summary>
        /// Builds each mode with 1 mm pixels, for the tests that check colours and redraws rather
        /// than values.
        /// </summary>
        DisplayMode Make(string name)
        {
            var size = Bench.Size(1000, 1000);
            var pixel = new StaticPoint(1, 1);
            switch (name)
            {
                case "circle": return Attach(new CircleMode(_bench.Display, _bench.Context, _bench.List, size, pixel));
                case "ruler": return Attach(new RulerMode(_bench.Display, _bench.Context, _bench.List, size, pixel));
                default: return Attach(new PositionMode(Bench.Fov(1, 1), _bench.Display, _bench.Context, _bench.List, size, pixel));
            }
        }

        [Theory]
        [InlineData("circle", 2)]
        [InlineData("ruler", 2)]
        [InlineData("position", 1)]
        public void EachMeasurement_TakesTheNextColour_AndWrapsAfterTheLast(string name, int pressesPerMeasure)
        {
            Make(name);
            // Three measurements: two presses each for circle and ruler, one for position, at x
            // positions 10 px apart.
            for (int i = 0; i < 3 * pressesPerMeasure; i++)
            {
                _bench.Right(100 + 10 * i, 200);
            }
            var runs = new List<long>();
            // Collapses consecutive graphics of the same colour into runs, so A, B, A shows the
            // two colours alternating and wrapping back to the first on the third measurement.
            foreach (var g in _bench.Items)
            {
                if (runs.Count == 0 || runs.Last() != g.Color) runs.Add(g.Color);
            }
            Assert.Equal(new[] { ColorA, ColorB, ColorA }, runs);
        }

        [Theory]
        [InlineData("circle", 2)]
        [InlineData("ruler", 2)]
        [InlineData("position", 1)]
        public void Moves_RedrawThePreviewOnlyWhenThePointChanges(string name, int pressesPerMeasure)
        {
            Make(name);
            // A move before any press has nothing to preview.
            _bench.Move(50, 50);
            Assert.Empty(_bench.Items);
            // Position has no preview, so there is nothing more to check for it.
            if (pressesPerMeasure == 1) return;

            _bench.Right(100, 100);
            _bench.Move(130, 140);
            var first = _bench.Items.Select(g => g.Label).ToList();
            // Moving to the same point keeps the same labels, meaning nothing was redrawn.
            _bench.Move(130, 140);
            Assert.Equal(first, _bench.Items.Select(g => g.Label));
            _bench.Move(131, 140);
            var redrawn = _bench.Items.Select(g => g.Label).ToList();
            Assert.Equal(first.Count, redrawn.Count);
            // A 1 px change replaces every preview graphic with new labels. For the ruler, the
            // start cross drawn by the press is kept, so its label is skipped.
            Assert.Empty(redrawn.Intersect(first.Skip(name == "ruler" ? 1 : 0)));
        }

        [Theory]
        [InlineData("circle")]
        [InlineData("ruler")]
        [InlineData("position")]
        public void Clear_RemovesOwnGraphicsAndPreview_ButNotOthers(string name)
        {
            var mode = Make(name);
            // A dot drawn straight onto the list, not by the mode, must survive the mode's Clear.
            MIL.MgraDot(_bench.Context, _bench.List, 1, 1);
            _bench.Right(100, 100);
            _bench.Right(130, 140);
            _bench.Right(300, 300);
            // For circle and ruler this leaves one finished measurement plus a started one with a
            // live preview; for position, three crosses.
            _bench.Move(320, 300);
            mode.Clear();
            Assert.Equal("dot", Assert.Single(_bench.Items).Kind);
        }
    }
}
