/*
 * Checks GridGuideLine, which draws guide graphics for a field of view into the bench's graphic
 * list. These are a grey grid and an orange centre cross and, once the FOV's recipes hold a
 * reference offset and a coordinate system, a yellow reference cross and orange labelled stage
 * axes. The wide and narrow grids differ only in line count, and each call replaces the graphics
 * drawn before it. The optional rotation flag turns everything about the image centre, Update
 * redraws without the turn, and after Clear, Update draws nothing.
 */
using System.Linq;
using Matrox.MatroxImagingLibrary;
using VisionCalibrator;
using VisionCommon;
using Xunit;

namespace MilUI.Tests
{
    public class GridGuideLineTests
    {
        /// <summary>
        /// Grid lines are Grey; the centre cross and stage axes are Orange; the reference cross is
        /// Yellow.
        /// </summary>
        const long Grey = 0x40A4A0A0, Orange = 0x4000A5FF, Yellow = 0x4000FFFF;
        readonly Bench _bench = new Bench();

        /// <summary>
        /// Every grid draws into the bench's display and list, so the bench's Items shows what it
        /// drew.
        /// </summary>
        GridGuideLine Grid(FovInfo fov) => new GridGuideLine(_bench.Display, _bench.Context, _bench.List, fov);

        [Fact]
        public void WideAndNarrow_DrawEvenlySpacedLinesWithAnOrangeCentreCross()
        {
            var grid = Grid(Bench.Fov(0.01, 0.01));
            grid.WideOn(Bench.Size(1200, 900));
            var items = _bench.Items;
            // Graphic 0 holds the grid and graphic 1 the centre cross.
            Assert.Equal(new[] { Grey, Orange }, items.Select(g => g.Color));
            // 5 lines each way: the image split into 6 gaps.
            Assert.Equal(10, items[0].Segments);
            // Vertical lines come first at 1200 / 6 = 200 px apart. Segments 5 to 9 are the
            // horizontal lines at 900 / 6 = 150 px apart.
            Assert.Equal(new[] { 200.0, 400, 600, 800, 1000 }, Enumerable.Range(0, 5).Select(i => items[0].Seg(i).Item1));
            Assert.Equal((200.0, 0.0, 200.0, 900.0), items[0].Seg(0));
            Assert.Equal((0.0, 150.0, 1200.0, 150.0), items[0].Seg(5));
            // The centre cross spans the whole image through (600, 450).
            Assert.Equal((600.0, 0.0, 600.0, 900.0), items[1].Seg(0));
            Assert.Equal((0.0, 450.0, 1200.0, 450.0), items[1].Seg(1));

            // Narrow replaces wide: 11 lines each way, 100 px and 75 px apart.
            grid.NarrowOn(Bench.Size(1200, 900));
            items = _bench.Items;
            // 22 grid segments; 1200 / 12 = 100 and 900 / 12 = 75, so the last horizontal line
            // lies at 11 × 75 = 825.
            Assert.Equal(new[] { 22, 2 }, items.Select(g => g.Segments));
            Assert.Equal((100.0, 0.0, 100.0, 900.0), items[0].Seg(0));
            Assert.Equal((0.0, 825.0, 1200.0, 825.0), items[0].Seg(21));
        }

        [Fact]
        public void ErrorRotation_TurnsTheGridAboutTheCentre_UpdateRedrawsItUnturned_ClearRemovesIt()
        {
            // The third Fov argument gives a 90° error rotation, which applies only when WideOn is
            // passed true.
            var grid = Grid(Bench.Fov(0.01, 0.01, 90));
            grid.WideOn(Bench.Size(1200, 900), true);
            var centre = _bench.Items[1];
            // The centre vertical (600, 0)-(600, 900) turned 90° about (600, 450) becomes (1050,
            // 450)-(150, 450). The horizontal becomes (600, -150)-(600, 1050), reaching past the
            // image edges.
            Assert.Equal((1050.0, 450.0, 150.0, 450.0), centre.Seg(0));
            Assert.Equal((600.0, -150.0, 600.0, 1050.0), centre.Seg(1));

            // Update, called without the flag, redraws the grid unturned.
            grid.Update(Bench.Size(1200, 900));
            Assert.Equal((600.0, 0.0, 600.0, 900.0), _bench.Items[1].Seg(0));

            grid.Clear();
            Assert.Empty(_bench.Items);
            // After Clear, Update has nothing to redraw.
            grid.Update(Bench.Size(1200, 900));
            Assert.Empty(_bench.Items);
        }

        [Fact]
        public void ReferencePointAndStageAxes_AreDrawnWhenCalibrated()
        {
            var fov = Bench.Fov(0.01, 0.01);
            // These recipe and environment settings are static state looked up through the FOV;
            // with them set, six graphics are drawn instead of two.
            VisionRecipeManager.GetRefPointRecipe(fov).Offset = new StaticPoint(1, 0.5);
            VisionRecipeManager.GetCamRecipe(fov).CamId = eCamId.CAM4;
            VisionEnv.AuroraEnv.DeviceManager.AddCamera(new CamConfig { Name = "CAM4" });
            VisionRecipeManager.GetCalRecipe(fov.ToSubSysInfo()).CoordSystem = new CoordSystem(Angle.CreateWithDegree(90), eFlipY.Flip);

            Grid(fov).WideOn(Bench.Size(1200, 900));
            var items = _bench.Items;
            // Order: grid, centre cross, reference cross, axis vectors, then the SX and SY labels.
            Assert.Equal(new[] { "lines", "lines", "lines", "vectors", "text", "text" }, items.Select(g => g.Kind));
            // (1, 0.5) mm from the centre at 0.01 mm per pixel.
            Assert.Equal(Yellow, items[2].Color);
            // 1 / 0.01 = 100 px right of x 600 gives 700, and 0.5 / 0.01 = 50 px below y 450 gives
            // 500.
            Assert.Equal((700.0, 0.0, 700.0, 900.0), items[2].Seg(0));
            Assert.Equal((0.0, 500.0, 1200.0, 500.0), items[2].Seg(1));
            // Stage X turned 90° from the image X, stage Y flipped, from 150 px inside the top-right corner.
            Assert.Equal((1050.0, 150.0, 1050.0, 250.0), items[3].Seg(0));
            Assert.Equal((1050.0, 150.0, 1150.0, 150.0), items[3].Seg(1));
            // Each label sits 20 px left of and above its arrow tip ((1050, 250) and (1150, 150)).
            // The values are rounded because the axis directions come out of a rotation.
            Assert.Equal(new[] { ("SX", 1030.0, 230.0), ("SY", 1130.0, 130.0) },
                items.Skip(4).Select(g => (g.Text, System.Math.Round(g.X[0], 6), System.Math.Round(g.Y[0], 6))));
            Assert.All(items.Skip(3), g => Assert.Equal(Orange, g.Color));
        }
    }
}
