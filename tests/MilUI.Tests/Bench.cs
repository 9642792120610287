/*
 * Builds a display, a graphics context and a graphic list on one host system so that tests can
 * drive a DisplayMode with mouse events and then read back what it drew. Attach registers hook
 * delegates on the display that forward each event id to the mode's handlers, and Right and Move
 * raise those events at given coordinates. Items reads the list's primitives back by reflection
 * into plain Gra records, and Control asks MgraInquireList for a single graphic's control. Fov
 * registers a separate FOV recipe for each calling test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilUI.Tests
{
    /// <summary>
    /// A display, a graphics context and a graphic list on the MIL stand-in, with the mouse wired to
    /// a display mode through the display hooks, as CameraDisplay wires it.
    /// </summary>
    public sealed class Bench
    {
        public MIL_ID Display, Context, List;
        /// <summary>
        /// Holds a reference to every hook delegate for as long as the Bench lives, including the
        /// ones handed to MdispHookFunction.
        /// </summary>
        readonly List<MIL_DISP_HOOK_FUNCTION_PTR> _hooks = new List<MIL_DISP_HOOK_FUNCTION_PTR>();

        public Bench()
        {
            // Display, context and list are all allocated on this system, so it comes first; its
            // id is kept only in this local.
            MIL_ID system = MIL.M_NULL;
            MIL.MsysAlloc("M_SYSTEM_HOST", MIL.M_DEFAULT, ref system);
            MIL.MdispAlloc(system, ref Display);
            MIL.MgraAlloc(system, ref Context);
            MIL.MgraAllocList(system, MIL.M_DEFAULT, ref List);
        }

        public static ImageSize Size(int width, int height) => new ImageSize { Width = width, Height = height, Channel = 1, BitDepth = 8 };

        /// <summary>A FOV of its own (named after the calling test) with the given calibration.</summary>
        public static FovInfo Fov(double pixelX, double pixelY, double errRotation = 0, [CallerMemberName] string name = "")
        {
            // The name comes from CallerMemberName, so a test method named T1 gets a subsystem and
            // FOV both called T1, while FovId is always 1.
            var recipe = new FovRecipe { SubSysName = name, FovId = 1, FovName = name };
            recipe.CalFovRecipe.PixelSize = new StaticPoint(pixelX, pixelY);
            // errRotation is taken in degrees; the default 0 gives no rotation error.
            recipe.CalFovRecipe.ErrRotationX = Angle.CreateWithDegree(errRotation);
            return VisionRecipeManager.AddFovRecipe(recipe);
        }

        public void Attach(DisplayMode mode)
        {
            // Only right-button-down and mouse-move are wired to the mode; other hook types raised
            // on this display reach no handler from this Bench.
            Hook(MIL.M_MOUSE_RIGHT_BUTTON_DOWN, mode.MouseRightDown);
            Hook(MIL.M_MOUSE_MOVE, mode.MouseMove);
        }

        void Hook(long hookType, Action<MIL_ID> handler)
        {
            // The hook type and user pointer are ignored; only the event id reaches the handler,
            // and the hook always returns 0.
            MIL_DISP_HOOK_FUNCTION_PTR hook = (type, eventId, user) => { handler(eventId); return 0; };
            _hooks.Add(hook);
            MIL.MdispHookFunction(Display, hookType, hook, IntPtr.Zero);
        }

        /// <summary>
        /// keys is passed through unchanged as the event's key state; Move always sends 0.
        /// </summary>
        public void Right(double x, double y, long keys = 0) => MIL.RaiseDisplayHookEvent(Display, MIL.M_MOUSE_RIGHT_BUTTON_DOWN, x, y, keys);

        public void Move(double x, double y) => MIL.RaiseDisplayHookEvent(Display, MIL.M_MOUSE_MOVE, x, y, 0);

        /// <summary>The list's primitives in drawing order, read from the stand-in's state.</summary>
        public List<Gra> Items
        {
            get
            {
                // Reads MIL's private static _objects dictionary, keyed by id as long, and the
                // list object's Items field. If either field is renamed, GetField returns null and
                // the getter throws NullReferenceException.
                var objects = (IDictionary)typeof(MIL).GetField("_objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var items = (IEnumerable)Field(objects[(long)List], "Items");
                // Color is stored as a boxed double, so it is unboxed as double and then cast to
                // long; unboxing it straight to long would throw InvalidCastException.
                return items.Cast<object>().Select(g => new Gra
                {
                    Label = (long)Field(g, "Label"),
                    Kind = (string)Field(g, "Kind"),
                    Color = (long)(double)Field(g, "Color"),
                    Angle = (double)Field(g, "Angle"),
                    Start = (double)Field(g, "Start"),
                    End = (double)Field(g, "End"),
                    SizeX = (double)Field(g, "SizeX"),
                    SizeY = (double)Field(g, "SizeY"),
                    X = (double[])Field(g, "X"),
                    Y = (double[])Field(g, "Y"),
                    Text = (string)Field(g, "Text"),
                }).ToList();
            }
        }

        public List<string> Texts => Items.Where(g => g.Kind == "text").Select(g => g.Text).ToList();

        /// <summary>A control of a graphic, through MgraInquireList.</summary>
        public double Control(long label, long control)
        {
            // Starts at NaN, so if MgraInquireList does not write the value, the result stays NaN.
            double value = double.NaN;
            MIL.MgraInquireList(List, MIL.M_GRAPHIC_LABEL(label), MIL.M_DEFAULT, control, ref value);
            return value;
        }

        /// <summary>
        /// Only public instance fields are found; a missing name makes GetField return null and the
        /// call throw.
        /// </summary>
        static object Field(object o, string name) => o.GetType().GetField(name).GetValue(o);
    }

    public sealed class Gra
    {
        public long Label, Color;
        public string Kind, Text;
        public double Angle, Start, End, SizeX, SizeY;
        /// <summary>
        /// X and Y hold line endpoints in pairs, and Seg(i) takes indices 2i and 2i+1 rounded to 6
        /// decimals. For X = {0,10,10,10} and Y = {0,0,0,5}, Seg(1) is (10,0,10,5).
        /// </summary>
        public double[] X, Y;

        /// <summary>Segment i of a line graphic as (x1, y1, x2, y2).</summary>
        public (double, double, double, double) Seg(int i) => (Math.Round(X[2 * i], 6), Math.Round(Y[2 * i], 6), Math.Round(X[2 * i + 1], 6), Math.Round(Y[2 * i + 1], 6));

        /// <summary>
        /// Integer division drops an unpaired last point; 5 points give 2 segments.
        /// </summary>
        public int Segments => X.Length / 2;
    }
}
