using System;
using System.Threading;
using Matrox.MatroxImagingLibrary;
using VisionCalibrator;
using VisionCommon;
using VisionDirector;
using Xunit;

namespace MilUI.Tests
{
    public class PickModeTests
    {
        readonly Bench _bench = new Bench();

        [Fact]
        public void MovePosition_SendsTheOffsetThatCentresTheClickedPoint_AndIgnoresPointsOutsideTheImage()
        {
            var fov = Bench.Fov(0.01, 0.02);
            var director = TeachingDirectorManager.Instance.GetDirector(fov.ToSubSysInfo());
            _bench.Attach(new MovePositionMode(fov, Bench.Size(1000, 800)));

            // (600, 300) is (1, -2) mm from the centre, so the axes move by (-1, 2).
            _bench.Right(600, 300);
            Assert.True(SpinWait.SpinUntil(() => director.Target.X == -1, 5000));
            Assert.Equal(2, director.Target.Y, 9);

            // Width and height themselves lie outside, as do negative points: no move, and the
            // next click inside moves again.
            _bench.Right(1000, 10);
            _bench.Right(10, 800);
            _bench.Right(-1, 10);
            _bench.Right(500, 500);
            Assert.True(SpinWait.SpinUntil(() => director.Target.Y != 2, 5000));
            Assert.Equal((-1.0, 0.0), (Math.Round(director.Target.X, 9), Math.Round(director.Target.Y, 9)));

            // A flipped Y in the sub-system's coordinate system turns the Y move round.
            VisionRecipeManager.GetCalRecipe(fov.ToSubSysInfo()).CoordSystem = new CoordSystem(Angle.CreateWithDegree(0), eFlipY.Flip);
            _bench.Right(600, 300);
            Assert.True(SpinWait.SpinUntil(() => director.Target.X == -2, 5000));
            Assert.Equal(-2, director.Target.Y, 9);
        }

        [Fact]
        public void ForceOk_RightPress_ReportsTheImagePointUnderTheZoomedCursor_AndDrawsNothing()
        {
            var type = typeof(DisplayMode).Assembly.GetType("MilUI.ForceOkMode");
            var mode = (DisplayMode)Activator.CreateInstance(type);
            ImagePoint picked = null;
            Angle angle = Angle.CreateWithDegree(1);
            type.GetField("SetForceOkPoint").SetValue(mode, (Action<ImagePoint, Angle>)((p, a) => { picked = p; angle = a; }));
            _bench.Attach(mode);
            MIL.MdispZoom(_bench.Display, 2, 2);

            _bench.Right(25, 81);
            Assert.Equal((12.5, 40.5), (picked.X, picked.Y));
            Assert.Null(angle);
            Assert.Empty(_bench.Items);
        }
    }
}
