using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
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
        public void MovePosition_SendsTheOffsetThatCentresTheClickedPoint_IgnoresPointsOutsideTheImage_AndMovesAgainAfterAFailedMove()
        {
            var fov = Bench.Fov(0.01, 0.02);
            var director = TeachingDirectorManager.Instance.GetDirector(fov.ToSubSysInfo());
            var mode = new MovePositionMode(fov, Bench.Size(1000, 800));
            _bench.Attach(mode);
            // A click is taken once the last move has ended, as a user sees it stop.
            var moving = typeof(MovePositionMode).GetField("_isMoving", BindingFlags.NonPublic | BindingFlags.Instance);
            void Click(double x, double y)
            {
                Assert.True(SpinWait.SpinUntil(() => !(bool)moving.GetValue(mode), 5000));
                _bench.Right(x, y);
            }

            // (600, 300) is (1, -2) mm from the centre, so the axes move by (-1, 2).
            Click(600, 300);
            Assert.True(SpinWait.SpinUntil(() => director.Target.X == -1, 5000));
            Assert.Equal(2, director.Target.Y, 9);

            // Width and height themselves lie outside, as do negative points: no move, and the
            // next click inside moves again.
            Click(1000, 10);
            Click(10, 800);
            Click(-1, 10);
            Click(500, 500);
            Assert.True(SpinWait.SpinUntil(() => director.Target.Y != 2, 5000));
            Assert.Equal((-1.0, 0.0), (Math.Round(director.Target.X, 9), Math.Round(director.Target.Y, 9)));

            // A flipped Y in the sub-system's coordinate system turns the Y move round.
            VisionRecipeManager.GetCalRecipe(fov.ToSubSysInfo()).CoordSystem = new CoordSystem(Angle.CreateWithDegree(0), eFlipY.Flip);
            Click(600, 300);
            Assert.True(SpinWait.SpinUntil(() => director.Target.X == -2, 5000));
            Assert.Equal(-2, director.Target.Y, 9);

            // A move that throws (here the motion manager is missing) is shown as an error toast,
            // and the next click moves again.
            var motion = typeof(EquipAdapter).GetField("<TeachingMotionManager>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
            var manager = motion.GetValue(EquipAdapter.Instance);
            var toasts = new StringWriter();
            Trace.Listeners.Add(new TextWriterTraceListener(toasts, "toasts"));
            try
            {
                motion.SetValue(EquipAdapter.Instance, null);
                Click(600, 300);
                Assert.True(SpinWait.SpinUntil(() => toasts.ToString().Contains("[Toast][Error]"), 5000));
            }
            finally
            {
                motion.SetValue(EquipAdapter.Instance, manager);
                Trace.Listeners.Remove("toasts");
            }
            Click(600, 300);
            Assert.True(SpinWait.SpinUntil(() => director.Target.X == -3, 5000));
            Assert.Equal(-4, director.Target.Y, 9);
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
