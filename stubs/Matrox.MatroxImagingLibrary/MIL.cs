// Plain stand-in of the Matrox Imaging Library (MIL): systems, buffers, graphics, graphic lists, displays and hooks kept in memory.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace Matrox.MatroxImagingLibrary
{
    /// <summary>
    /// MIL functions and constants. Every object lives in one table under an id from a counter, and
    /// inquiries answer from that state. The numbers callers write as literals keep the meaning they
    /// use them for (the private codes below); the named constants take values that clash with none.
    /// </summary>
    public static class MIL
    {
        #region Constants
        public static readonly MIL_ID M_NULL = MIL_ID.M_NULL;
        public const long M_DEFAULT = 0x10000000;
        public const long M_ENABLE = -1001;
        public const long M_DISABLE = -1002;
        /// <summary>Index naming a whole graphic list.</summary>
        public const long M_LIST = 0x08000000;
        /// <summary>Added to a hook type to remove that hook.</summary>
        public const long M_UNHOOK = 0x04000000;
        /// <summary>MgraRectAngle mode: the position given is the centre (DisplayDrawer's CENTER_AND_DIMENSION).</summary>
        public const long M_CENTER_AND_DIMENSION = 2;
        /// <summary>Graphic attribute: the centre of a rectangle or arc, the first point of other graphics.</summary>
        public const long M_POSITION_X = 4101;
        public const long M_POSITION_Y = 4102;
        /// <summary>Size of a buffer, of a display (its image as shown) or of a rectangle or arc graphic.</summary>
        public const long M_SIZE_X = 4103;
        public const long M_SIZE_Y = 4104;
        public const long M_SIZE_BAND = 4105;
        public const long M_SIZE_BIT = 4106;
        public const long M_OWNER_SYSTEM = 4107;
        /// <summary>Display inquiry: the buffer the display shows.</summary>
        public const long M_SELECTED = 4108;
        public const long M_ASSOCIATED_GRAPHIC_LIST_ID = 4109;
        public const long M_MOUSE_LEFT_BUTTON_DOWN = 4201;
        public const long M_MOUSE_RIGHT_BUTTON_DOWN = 4202;
        public const long M_MOUSE_MOVE = 4203;
        public const long M_MOUSE_WHEEL = 4204;
        public const long M_COLOR_RED = 0x400000FF;

        // Codes the callers write as numbers. Graphic list attributes:
        const long DeleteGraphic = 3, Selectable = 50, Resizable = 51, Rotatable = 52, Translatable = 53;
        const long GraphicSelected = 75, FixedAspectRatio = 1220, Editable = 1772, SpecificFeatures = 1778;
        const long RadiusX = 1210, RadiusY = 1211, AngleOfGraphic = 2048;
        // A rectangle's upper-left (13312/17408) and lower-right (1212/1213) corner before rotation, as
        // CameraDisplay reads its ROIs; for an arc 13312/17408 is its centre.
        const long UpperLeftX = 13312, UpperLeftY = 17408, LowerRightX = 1212, LowerRightY = 1213;
        const long LastLabel = 1520, NoLabel = 0x20000000, LabelFlag = 0x02000000;
        // Graphic list hook: selection modified, and its event's list and label.
        const long SelectionModifiedHook = 1526, HookListId = 1755, HookLabel = 1758;
        // Display hook event: mouse position in image pixels and the combination keys.
        const long MousePositionX = 4, MousePositionY = 5, CombinationKeys = 7;
        const long ZoomX = 6605, ZoomY = 6606;

        const string Rect = "rect-angle", Arc = "arc", Line = "line", Lines = "lines", Vectors = "vectors", Dot = "dot", Text = "text";

        static readonly Dictionary<long, double> GraphicDefaults = new Dictionary<long, double>
        {
            { Selectable, M_ENABLE }, { Resizable, M_ENABLE }, { Rotatable, M_DISABLE }, { Translatable, M_ENABLE },
            { GraphicSelected, 0 }, { FixedAspectRatio, M_DISABLE }, { Editable, M_ENABLE }, { SpecificFeatures, M_ENABLE },
        };

        public static MIL_INT M_GRAPHIC_LABEL(MIL_INT label) => LabelFlag | (long)label;

        /// <summary>An RGB colour as the graphics take it: 0x40 then blue, green, red bytes.</summary>
        public static int M_RGB888(int red, int green, int blue) => 0x40000000 | blue << 16 | green << 8 | red;
        #endregion

        #region State
        class ImageBuffer
        {
            public readonly long SystemId;
            public readonly int SizeX, SizeY, Bands, Bits;
            /// <summary>Band after band, row after row; 2 bytes (low first) per pixel above 8 bits.</summary>
            public readonly byte[] Data;

            public ImageBuffer(long systemId, int bands, int sizeX, int sizeY, int bits)
            {
                SystemId = systemId;
                Bands = bands;
                SizeX = sizeX;
                SizeY = sizeY;
                Bits = bits;
                Data = new byte[Pixels * (Bits > 8 ? 2 : 1)];
            }

            public int Pixels => Bands * SizeX * SizeY;

            public int Index(int band, int x, int y) => (band * SizeY + y) * SizeX + x;

            public int Get(int i) => Bits > 8 ? Data[2 * i] | Data[2 * i + 1] << 8 : Data[i];

            public void Set(int i, int value)
            {
                value = Math.Max(0, Math.Min((1 << Bits) - 1, value));
                if (Bits > 8)
                {
                    Data[2 * i] = (byte)value;
                    Data[2 * i + 1] = (byte)(value >> 8);
                }
                else
                {
                    Data[i] = (byte)value;
                }
            }

            /// <summary>The pixel as a buffer of the given bands and depth holds it; one band takes the mean of the bands.</summary>
            public int Sample(int band, int x, int y, int bands, int bits)
            {
                int value = 0;
                if (bands == 1 && Bands > 1)
                {
                    for (int k = 0; k < Bands; k++) value += Get(Index(k, x, y));
                    value /= Bands;
                }
                else
                {
                    value = Get(Index(Math.Min(band, Bands - 1), x, y));
                }
                return bits >= Bits ? value << (bits - Bits) : value >> (Bits - bits);
            }

            public ImageBuffer Clone()
            {
                var clone = new ImageBuffer(SystemId, Bands, SizeX, SizeY, Bits);
                Array.Copy(Data, clone.Data, Data.Length);
                return clone;
            }
        }

        class GraphicContext
        {
            public double Color = M_RGB888(255, 255, 255);
            public Dictionary<long, double> Controls = new Dictionary<long, double>();
        }

        class Graphic
        {
            public long Label;
            public string Kind;
            public double Color, Angle, Start, End;
            /// <summary>Width and height of a rectangle, radii of an arc.</summary>
            public double SizeX, SizeY;
            /// <summary>Rectangle, arc: the centre; dot, text: the point; line kinds: start and end of each segment.</summary>
            public double[] X, Y;
            public string Text;
            public Dictionary<long, double> Controls = new Dictionary<long, double>();
        }

        class GraphicList
        {
            public long NextLabel = 1;
            public List<Graphic> Items = new List<Graphic>();
            public List<Hook> Hooks = new List<Hook>();
        }

        class Display
        {
            public long Buffer;
            public IntPtr Window;
            public double ZoomX = 1, ZoomY = 1;
            public Dictionary<long, long> Controls = new Dictionary<long, long>();
            public List<Hook> Hooks = new List<Hook>();
        }

        class Hook
        {
            public long Type;
            public Delegate Handler;
            public IntPtr UserData;
        }

        static readonly Dictionary<long, object> _objects = new Dictionary<long, object>();
        static long _lastId;

        static MIL_ID Register(object o)
        {
            lock (_objects)
            {
                _objects[++_lastId] = o;
                return _lastId;
            }
        }

        static T Find<T>(MIL_ID id) where T : class
        {
            lock (_objects)
            {
                return _objects.TryGetValue(id.Value, out var o) ? o as T : null;
            }
        }

        static void Release(MIL_ID id)
        {
            lock (_objects)
            {
                _objects.Remove(id.Value);
            }
        }
        #endregion

        #region Application, system, buffers
        public static void MappAlloc(ref MIL_ID applicationId) => applicationId = Register("application");

        public static void MsysAlloc(string descriptor, long deviceNumber, ref MIL_ID systemId) => systemId = Register(Tuple.Create(descriptor, deviceNumber));

        /// <summary>Allocates a buffer of bands x sizeX x sizeY pixels of bits (8 or 16) each, cleared to 0.</summary>
        public static void MbufAllocColor(MIL_ID systemId, long bands, long sizeX, long sizeY, long bits, ref MIL_ID bufferId)
            => bufferId = Register(new ImageBuffer(systemId.Value, (int)bands, (int)sizeX, (int)sizeY, (int)bits));

        public static void MbufFree(MIL_ID bufferId) => Release(bufferId);

        public static void MbufInquire(MIL_ID bufferId, long inquireType, ref MIL_INT value)
        {
            var b = Find<ImageBuffer>(bufferId);
            if (b == null) return;
            switch (inquireType)
            {
                case M_SIZE_X: value = b.SizeX; break;
                case M_SIZE_Y: value = b.SizeY; break;
                case M_SIZE_BAND: value = b.Bands; break;
                case M_SIZE_BIT: value = b.Bits; break;
                case M_OWNER_SYSTEM: value = b.SystemId; break;
            }
        }

        public static void MbufClear(MIL_ID bufferId, double value)
        {
            var b = Find<ImageBuffer>(bufferId);
            if (b == null) return;
            // Every band gets the same value, clamped to the depth, so a colour made with M_RGB888
            // sets each band to its maximum in this stub, unlike MIL, which clears each band of a
            // colour buffer to that colour's own component.
            for (int i = 0; i < b.Pixels; i++) b.Set(i, (int)value);
        }

        /// <summary>Reads the raw pixels: band after band, row after row; 2 bytes (low first) per pixel above 8 bits.</summary>
        public static void MbufGet(MIL_ID bufferId, byte[] userArray)
        {
            var b = Find<ImageBuffer>(bufferId);
            if (b != null) Array.Copy(b.Data, userArray, Math.Min(b.Data.Length, userArray.Length));
        }

        public static void MbufPut(MIL_ID bufferId, byte[] userArray)
        {
            var b = Find<ImageBuffer>(bufferId);
            if (b != null) Array.Copy(userArray, b.Data, Math.Min(b.Data.Length, userArray.Length));
        }

        public static void MbufCopy(MIL_ID srcBufferId, MIL_ID destBufferId) => MbufCopyClip(srcBufferId, destBufferId, 0, 0);

        /// <summary>Copies the source into the destination at the offset, clipped, converting bands and depth.</summary>
        public static void MbufCopyClip(MIL_ID srcBufferId, MIL_ID destBufferId, long offsetX, long offsetY)
        {
            var s = Find<ImageBuffer>(srcBufferId);
            var d = Find<ImageBuffer>(destBufferId);
            if (s == null || d == null || s == d) return;
            if (offsetX == 0 && offsetY == 0 && s.Data.Length == d.Data.Length && s.Bands == d.Bands && s.Bits == d.Bits && s.SizeX == d.SizeX)
            {
                Array.Copy(s.Data, d.Data, d.Data.Length);
                return;
            }
            int ox = (int)offsetX, oy = (int)offsetY;
            for (int band = 0; band < d.Bands; band++)
                for (int y = Math.Max(0, -oy); y < s.SizeY && y + oy < d.SizeY; y++)
                    for (int x = Math.Max(0, -ox); x < s.SizeX && x + ox < d.SizeX; x++)
                        d.Set(d.Index(band, x + ox, y + oy), s.Sample(band, x, y, d.Bands, d.Bits));
        }

        /// <summary>
        /// Rotates the source by angle degrees (counter-clockwise as shown) about (srcCenX, srcCenY) and puts
        /// that point on (dstCenX, dstCenY) of the destination; nearest pixel, 0 outside the source.
        /// </summary>
        public static void MimRotate(MIL_ID srcImageId, MIL_ID dstImageId, double angle, double srcCenX, double srcCenY, double dstCenX, double dstCenY, long interpolationMode)
        {
            var source = Find<ImageBuffer>(srcImageId)?.Clone();
            var d = Find<ImageBuffer>(dstImageId);
            if (source == null || d == null) return;
            // interpolationMode is never read, so a bilinear or bicubic request still gives
            // nearest-pixel output in this stub, unlike MIL, which honours the requested
            // interpolation.
            double c = Math.Cos(angle * Math.PI / 180), s = Math.Sin(angle * Math.PI / 180);
            for (int y = 0; y < d.SizeY; y++)
                for (int x = 0; x < d.SizeX; x++)
                {
                    double dx = x - dstCenX, dy = y - dstCenY;
                    int sx = (int)Math.Round(srcCenX + c * dx - s * dy), sy = (int)Math.Round(srcCenY + s * dx + c * dy);
                    bool inside = sx >= 0 && sy >= 0 && sx < source.SizeX && sy < source.SizeY;
                    for (int band = 0; band < d.Bands; band++)
                        d.Set(d.Index(band, x, y), inside ? source.Sample(band, sx, sy, d.Bands, d.Bits) : 0);
                }
        }

        /// <summary>Writes the buffer to an image file (24-bit); the format follows the extension (png, jpg, tif, else bmp).</summary>
        public static void MbufSave(string fileName, MIL_ID bufferId)
        {
            var b = Find<ImageBuffer>(bufferId);
            if (b == null) return;
            var row = new byte[b.SizeX * 3];
            using (var bitmap = new Bitmap(b.SizeX, b.SizeY, PixelFormat.Format24bppRgb))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, b.SizeX, b.SizeY), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                for (int y = 0; y < b.SizeY; y++)
                {
                    for (int x = 0; x < b.SizeX; x++)
                        for (int band = 0; band < 3; band++)
                            row[x * 3 + 2 - band] = (byte)b.Sample(band, x, y, 3, 8);
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
                bitmap.UnlockBits(data);
                bitmap.Save(fileName, FormatOf(fileName));
            }
        }

        /// <summary>Allocates a buffer filled from an image file: 8-bit palette files give one band, others red, green, blue.</summary>
        public static void MbufRestore(string fileName, MIL_ID systemId, ref MIL_ID bufferId)
        {
            using (var file = new Bitmap(fileName))
            using (var bitmap = file.Clone(new Rectangle(0, 0, file.Width, file.Height), PixelFormat.Format24bppRgb))
            {
                var b = new ImageBuffer(systemId.Value, file.PixelFormat == PixelFormat.Format8bppIndexed ? 1 : 3, file.Width, file.Height, 8);
                var data = bitmap.LockBits(new Rectangle(0, 0, b.SizeX, b.SizeY), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var row = new byte[b.SizeX * 3];
                for (int y = 0; y < b.SizeY; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < b.SizeX; x++)
                        for (int band = 0; band < b.Bands; band++)
                            b.Set(b.Index(band, x, y), row[x * 3 + 2 - band]);
                }
                bitmap.UnlockBits(data);
                bufferId = Register(b);
            }
        }

        static ImageFormat FormatOf(string fileName)
        {
            switch (System.IO.Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png": return ImageFormat.Png;
                case ".jpg": case ".jpeg": return ImageFormat.Jpeg;
                case ".tif": case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Bmp;
            }
        }
        #endregion

        #region Graphics
        public static void MgraAlloc(MIL_ID systemId, ref MIL_ID contextId) => contextId = Register(new GraphicContext());

        public static void MgraAllocList(MIL_ID systemId, long attribute, ref MIL_ID listId) => listId = Register(new GraphicList());

        public static void MgraFree(MIL_ID id) => Release(id);

        public static void MgraColor(MIL_ID contextId, double color)
        {
            var context = Find<GraphicContext>(contextId);
            if (context != null) context.Color = color;
        }

        public static void MgraControl(MIL_ID contextId, long controlType, double value)
        {
            var context = Find<GraphicContext>(contextId);
            if (context != null) context.Controls[controlType] = value;
        }

        /// <summary>Adds a rectangle of the given size and angle; (x, y) is its centre (mode M_CENTER_AND_DIMENSION).</summary>
        public static void MgraRectAngle(MIL_ID contextId, MIL_ID listId, double x, double y, double sizeX, double sizeY, double angle, long mode)
            => AddGraphic(contextId, listId, new Graphic { Kind = Rect, X = new[] { x }, Y = new[] { y }, SizeX = sizeX, SizeY = sizeY, Angle = angle });

        public static void MgraArc(MIL_ID contextId, MIL_ID listId, double x, double y, double radiusX, double radiusY, double startAngle, double endAngle)
            => AddGraphic(contextId, listId, new Graphic { Kind = Arc, X = new[] { x }, Y = new[] { y }, SizeX = radiusX, SizeY = radiusY, Start = startAngle, End = endAngle });

        public static void MgraLine(MIL_ID contextId, MIL_ID listId, double x1, double y1, double x2, double y2)
            => AddGraphic(contextId, listId, new Graphic { Kind = Line, X = new[] { x1, x2 }, Y = new[] { y1, y2 } });

        /// <summary>Adds count segments from (x[i], y[i]) to (x2[i], y2[i]) as one graphic.</summary>
        public static void MgraLines(MIL_ID contextId, MIL_ID listId, long count, double[] x, double[] y, double[] x2, double[] y2, long mode)
            => AddGraphic(contextId, listId, Segments(Lines, count, i => x[i], i => y[i], i => x2[i], i => y2[i]));

        /// <summary>Adds count vectors from (x[i], y[i]) by (dx[i], dy[i]) as one graphic.</summary>
        public static void MgraVectors(MIL_ID contextId, MIL_ID listId, long count, double[] x, double[] y, double[] dx, double[] dy, long mode, long angle, long control)
            => AddGraphic(contextId, listId, Segments(Vectors, count, i => x[i], i => y[i], i => x[i] + dx[i], i => y[i] + dy[i]));

        public static void MgraDot(MIL_ID contextId, MIL_ID listId, double x, double y)
            => AddGraphic(contextId, listId, new Graphic { Kind = Dot, X = new[] { x }, Y = new[] { y } });

        public static void MgraText(MIL_ID contextId, MIL_ID listId, double x, double y, string text)
            => AddGraphic(contextId, listId, new Graphic { Kind = Text, X = new[] { x }, Y = new[] { y }, Text = text });

        public static void MgraClear(MIL_ID contextId, MIL_ID listId) => Find<GraphicList>(listId)?.Items.Clear();

        /// <summary>Draws a model finder result into a list. This stand-in holds no model results (the pattern
        /// agents do the finding), so there is nothing to draw.</summary>
        public static void MmodDraw(MIL_ID contextId, MIL_ID resultId, MIL_ID listId, long operation, long index, long control)
        {
        }

        public static void MgraInquireList(MIL_ID listId, MIL_INT index, long subIndex, long inquireType, ref double value)
        {
            var v = InquireList(listId, index, inquireType);
            if (v.HasValue) value = v.Value;
        }

        public static void MgraInquireList(MIL_ID listId, MIL_INT index, long subIndex, long inquireType, ref MIL_INT value)
        {
            var v = InquireList(listId, index, inquireType);
            if (v.HasValue) value = (long)v.Value;
        }

        public static void MgraInquireList(MIL_ID listId, MIL_INT index, long subIndex, long inquireType, ref MIL_ID value)
        {
            var v = InquireList(listId, index, inquireType);
            if (v.HasValue) value = (long)v.Value;
        }

        /// <summary>Deletes (3), moves, resizes, turns or sets a control of the graphic that index names.</summary>
        public static void MgraControlList(MIL_ID listId, MIL_INT index, long subIndex, long controlType, double value)
        {
            var list = Find<GraphicList>(listId);
            var g = list == null ? null : FindGraphic(list, index);
            if (g == null) return;
            bool rect = g.Kind == Rect, arc = g.Kind == Arc;
            if (controlType == DeleteGraphic)
                list.Items.Remove(g);
            else if (controlType == M_POSITION_X || controlType == UpperLeftX)
                Move(g, value - Attribute(g, controlType).Value, 0);
            else if (controlType == M_POSITION_Y || controlType == UpperLeftY)
                Move(g, 0, value - Attribute(g, controlType).Value);
            else if (rect && controlType == LowerRightX)
                Resize(g, value - (g.X[0] - g.SizeX / 2), g.SizeY, value - g.X[0] - g.SizeX / 2, 0);
            else if (rect && controlType == LowerRightY)
                Resize(g, g.SizeX, value - (g.Y[0] - g.SizeY / 2), 0, value - g.Y[0] - g.SizeY / 2);
            else if ((rect || arc) && controlType == M_SIZE_X)
                g.SizeX = rect ? value : value / 2;
            else if ((rect || arc) && controlType == M_SIZE_Y)
                g.SizeY = rect ? value : value / 2;
            else if (arc && controlType == RadiusX)
                g.SizeX = value;
            else if (arc && controlType == RadiusY)
                g.SizeY = value;
            else if (controlType == AngleOfGraphic)
                g.Angle = value;
            else if (Attribute(g, controlType).HasValue || !IsGeometry(controlType))
                g.Controls[controlType] = value;
        }

        /// <summary>Renders the list's graphics into an image buffer in their colours (outlines; texts are not rendered).</summary>
        public static void MgraDraw(MIL_ID listId, MIL_ID destImageId)
        {
            var list = Find<GraphicList>(listId);
            var b = Find<ImageBuffer>(destImageId);
            if (list == null || b == null) return;
            foreach (var g in list.Items.ToArray())
                foreach (var s in Outline(g))
                    DrawSegment(b, (long)g.Color, s[0], s[1], s[2], s[3]);
        }

        static void AddGraphic(MIL_ID contextId, MIL_ID listId, Graphic g)
        {
            var list = Find<GraphicList>(listId);
            if (list == null) return;
            g.Color = Find<GraphicContext>(contextId)?.Color ?? 0;
            g.Label = list.NextLabel++;
            list.Items.Add(g);
        }

        /// <summary>
        /// Serves MgraLines and MgraVectors. Their mode arguments, and the vectors' angle and
        /// control arguments, are never read, so every call gives separate segments. MIL instead
        /// uses the MgraLines mode to choose line lists, polylines or polygons. MgraRectAngle's
        /// mode is ignored the same way, and (x, y) is always taken as the centre, whereas MIL also
        /// accepts corner-based modes.
        /// </summary>
        static Graphic Segments(string kind, long count, Func<int, double> x1, Func<int, double> y1, Func<int, double> x2, Func<int, double> y2)
        {
            var g = new Graphic { Kind = kind, X = new double[2 * count], Y = new double[2 * count] };
            for (int i = 0; i < count; i++)
            {
                g.X[2 * i] = x1(i);
                g.Y[2 * i] = y1(i);
                g.X[2 * i + 1] = x2(i);
                g.Y[2 * i + 1] = y2(i);
            }
            return g;
        }

        static Graphic FindGraphic(GraphicList list, long index)
        {
            return (index & LabelFlag) != 0 ? list.Items.FirstOrDefault(g => g.Label == (index & ~LabelFlag)) : null;
        }

        static double? InquireList(MIL_ID listId, long index, long inquireType)
        {
            var list = Find<GraphicList>(listId);
            if (list == null) return null;
            if (index == M_LIST)
            {
                if (inquireType != LastLabel) return null;
                return list.Items.Count > 0 ? list.Items[list.Items.Count - 1].Label : NoLabel;
            }
            var g = FindGraphic(list, index);
            return g == null ? null : Attribute(g, inquireType);
        }

        static bool IsGeometry(long type) => type == LowerRightX || type == LowerRightY || type == M_SIZE_X || type == M_SIZE_Y || type == RadiusX || type == RadiusY;

        static double? Attribute(Graphic g, long type)
        {
            bool rect = g.Kind == Rect, arc = g.Kind == Arc;
            switch (type)
            {
                case M_POSITION_X: return g.X[0];
                case M_POSITION_Y: return g.Y[0];
                case UpperLeftX: return rect ? g.X[0] - g.SizeX / 2 : g.X[0];
                case UpperLeftY: return rect ? g.Y[0] - g.SizeY / 2 : g.Y[0];
                case LowerRightX: return rect ? g.X[0] + g.SizeX / 2 : (double?)null;
                case LowerRightY: return rect ? g.Y[0] + g.SizeY / 2 : (double?)null;
                case M_SIZE_X: return rect ? g.SizeX : arc ? 2 * g.SizeX : (double?)null;
                case M_SIZE_Y: return rect ? g.SizeY : arc ? 2 * g.SizeY : (double?)null;
                case RadiusX: return arc ? g.SizeX : (double?)null;
                case RadiusY: return arc ? g.SizeY : (double?)null;
                case AngleOfGraphic: return g.Angle;
                default:
                    if (g.Controls.TryGetValue(type, out var value) || GraphicDefaults.TryGetValue(type, out value)) return value;
                    return null;
            }
        }

        static void Move(Graphic g, double dx, double dy)
        {
            for (int i = 0; i < g.X.Length; i++)
            {
                g.X[i] += dx;
                g.Y[i] += dy;
            }
        }

        /// <summary>Sets a rectangle's size and moves its centre, keeping the upper-left corner in place.</summary>
        static void Resize(Graphic g, double sizeX, double sizeY, double dx, double dy)
        {
            g.SizeX = sizeX;
            g.SizeY = sizeY;
            Move(g, dx / 2, dy / 2);
        }

        /// <summary>The graphic's outline as segments {x1, y1, x2, y2}; angles turn counter-clockwise as shown.</summary>
        static IEnumerable<double[]> Outline(Graphic g)
        {
            double c = Math.Cos(g.Angle * Math.PI / 180), s = Math.Sin(g.Angle * Math.PI / 180);
            if (g.Kind == Rect)
            {
                double[] lx = { -1, 1, 1, -1 }, ly = { -1, -1, 1, 1 };
                for (int k = 0; k < 4; k++)
                {
                    double ax = lx[k] * g.SizeX / 2, ay = ly[k] * g.SizeY / 2, bx = lx[(k + 1) % 4] * g.SizeX / 2, by = ly[(k + 1) % 4] * g.SizeY / 2;
                    yield return new[] { g.X[0] + ax * c + ay * s, g.Y[0] - ax * s + ay * c, g.X[0] + bx * c + by * s, g.Y[0] - bx * s + by * c };
                }
            }
            else if (g.Kind == Arc)
            {
                for (double t = g.Start; t < g.End; t += 2)
                {
                    double t1 = t * Math.PI / 180, t2 = Math.Min(t + 2, g.End) * Math.PI / 180;
                    yield return new[] { g.X[0] + g.SizeX * Math.Cos(t1), g.Y[0] - g.SizeY * Math.Sin(t1), g.X[0] + g.SizeX * Math.Cos(t2), g.Y[0] - g.SizeY * Math.Sin(t2) };
                }
            }
            else if (g.Kind == Dot)
            {
                yield return new[] { g.X[0], g.Y[0], g.X[0], g.Y[0] };
            }
            else if (g.Kind != Text)
            {
                for (int i = 0; i + 1 < g.X.Length; i += 2)
                    yield return new[] { g.X[i], g.Y[i], g.X[i + 1], g.Y[i + 1] };
            }
        }

        static void DrawSegment(ImageBuffer b, long color, double x1, double y1, double x2, double y2)
        {
            int[] rgb = { (int)(color & 0xFF), (int)(color >> 8 & 0xFF), (int)(color >> 16 & 0xFF) };
            int steps = (int)Math.Ceiling(Math.Max(Math.Abs(x2 - x1), Math.Abs(y2 - y1)));
            for (int i = 0; i <= steps; i++)
            {
                double t = steps == 0 ? 0 : (double)i / steps;
                int x = (int)Math.Round(x1 + (x2 - x1) * t), y = (int)Math.Round(y1 + (y2 - y1) * t);
                if (x < 0 || y < 0 || x >= b.SizeX || y >= b.SizeY) continue;
                for (int band = 0; band < b.Bands; band++)
                    b.Set(b.Index(band, x, y), (b.Bands == 1 ? (rgb[0] + rgb[1] + rgb[2]) / 3 : rgb[Math.Min(band, 2)]) << (b.Bits - 8));
            }
        }

        static bool Hits(Graphic g, double x, double y, double tolerance)
        {
            double dx = x - g.X[0], dy = y - g.Y[0];
            if (g.Kind == Rect)
            {
                double c = Math.Cos(g.Angle * Math.PI / 180), s = Math.Sin(g.Angle * Math.PI / 180);
                return Math.Abs(c * dx - s * dy) <= g.SizeX / 2 + tolerance && Math.Abs(s * dx + c * dy) <= g.SizeY / 2 + tolerance;
            }
            if (g.Kind == Arc)
                return Math.Pow(dx / (g.SizeX + tolerance), 2) + Math.Pow(dy / (g.SizeY + tolerance), 2) <= 1;
            return Outline(g).Any(seg => DistanceToSegment(x, y, seg) <= tolerance);
        }

        static double DistanceToSegment(double x, double y, double[] seg)
        {
            double vx = seg[2] - seg[0], vy = seg[3] - seg[1], length2 = vx * vx + vy * vy;
            double t = length2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - seg[0]) * vx + (y - seg[1]) * vy) / length2));
            return Math.Sqrt(Math.Pow(x - seg[0] - t * vx, 2) + Math.Pow(y - seg[1] - t * vy, 2));
        }
        #endregion

        #region Displays and hooks
        public static void MdispAlloc(MIL_ID systemId, ref MIL_ID displayId) => displayId = Register(new Display());

        /// <summary>Shows the buffer in the window.</summary>
        public static void MdispSelectWindow(MIL_ID displayId, MIL_ID bufferId, IntPtr window)
        {
            // Only the buffer id and window handle are recorded; nothing is ever drawn into the
            // window in this stub, unlike MIL, which shows the selected buffer there.
            var d = Find<Display>(displayId);
            if (d == null) return;
            d.Buffer = bufferId.Value;
            d.Window = window;
        }

        public static void MdispFree(MIL_ID displayId) => Release(displayId);

        public static void MdispControl(MIL_ID displayId, long controlType, MIL_INT value)
        {
            var d = Find<Display>(displayId);
            if (d != null) d.Controls[controlType] = value;
        }

        public static void MdispZoom(MIL_ID displayId, double zoomX, double zoomY)
        {
            var d = Find<Display>(displayId);
            if (d == null) return;
            d.ZoomX = zoomX;
            d.ZoomY = zoomY;
        }

        public static void MdispInquire(MIL_ID displayId, long inquireType, ref double value)
        {
            var v = InquireDisplay(displayId, inquireType);
            if (v.HasValue) value = v.Value;
        }

        public static void MdispInquire(MIL_ID displayId, long inquireType, ref MIL_INT value)
        {
            var v = InquireDisplay(displayId, inquireType);
            if (v.HasValue) value = (long)v.Value;
        }

        static double? InquireDisplay(MIL_ID displayId, long inquireType)
        {
            var d = Find<Display>(displayId);
            if (d == null) return null;
            switch (inquireType)
            {
                case ZoomX: return d.ZoomX;
                case ZoomY: return d.ZoomY;
                case M_SELECTED: return d.Buffer;
                case M_SIZE_X: return Math.Round((Find<ImageBuffer>(d.Buffer)?.SizeX ?? 0) * d.ZoomX);
                case M_SIZE_Y: return Math.Round((Find<ImageBuffer>(d.Buffer)?.SizeY ?? 0) * d.ZoomY);
                default: return d.Controls.TryGetValue(inquireType, out var value) ? value : (double?)null;
            }
        }

        public static void MdispHookFunction(MIL_ID displayId, MIL_INT hookType, MIL_DISP_HOOK_FUNCTION_PTR hookHandler, IntPtr userData)
            => SetHook(Find<Display>(displayId)?.Hooks, hookType, hookHandler, userData);

        public static void MgraHookFunction(MIL_ID listId, MIL_INT hookType, MIL_GRA_HOOK_FUNCTION_PTR hookHandler, IntPtr userData)
            => SetHook(Find<GraphicList>(listId)?.Hooks, hookType, hookHandler, userData);

        public static void MdispGetHookInfo(MIL_ID eventId, long infoType, ref double value)
        {
            var v = HookInfo(eventId, infoType);
            if (v.HasValue) value = v.Value;
        }

        public static void MdispGetHookInfo(MIL_ID eventId, long infoType, ref MIL_INT value)
        {
            var v = HookInfo(eventId, infoType);
            if (v.HasValue) value = (long)v.Value;
        }

        public static void MgraGetHookInfo(MIL_ID eventId, long infoType, ref MIL_INT value)
        {
            var v = HookInfo(eventId, infoType);
            if (v.HasValue) value = (long)v.Value;
        }

        public static void MgraGetHookInfo(MIL_ID eventId, long infoType, ref MIL_ID value)
        {
            var v = HookInfo(eventId, infoType);
            if (v.HasValue) value = (long)v.Value;
        }

        /// <summary>
        /// Stands in for the mouse over a display: raises a display hook event of hookType
        /// (M_MOUSE_LEFT_BUTTON_DOWN, M_MOUSE_RIGHT_BUTTON_DOWN, M_MOUSE_MOVE or M_MOUSE_WHEEL) at window
        /// position (x, y) with the combination keys held (e.g. 65536 for Shift). The hooks read the position
        /// in image pixels (hook info 4/5: window position divided by the zoom) and the keys (hook info 7).
        /// A left button press first selects the topmost selectable graphic under the cursor in the display's
        /// associated graphic list and, when the selection changes, raises that list's selection hook (1526).
        /// Returns the number of display hooks called.
        /// </summary>
        public static int RaiseDisplayHookEvent(MIL_ID displayId, long hookType, double x, double y, long keys)
        {
            var d = Find<Display>(displayId);
            if (d == null) return 0;
            double imageX = x / d.ZoomX, imageY = y / d.ZoomY;
            // Only a left press changes graphics, by selecting one; moves and wheel events never
            // drag, resize or rotate a graphic in this stub, unlike an interactive MIL display,
            // where the mouse edits the selected graphic.
            if (hookType == M_MOUSE_LEFT_BUTTON_DOWN)
            {
                SelectGraphicAt(d, imageX, imageY, 3 / d.ZoomX);
            }
            return Raise(d.Hooks, hookType, new Dictionary<long, double> { { MousePositionX, imageX }, { MousePositionY, imageY }, { CombinationKeys, keys } });
        }

        static void SetHook(List<Hook> hooks, long hookType, Delegate handler, IntPtr userData)
        {
            if (hooks == null) return;
            lock (hooks)
            {
                if ((hookType & M_UNHOOK) != 0)
                    hooks.RemoveAll(h => h.Type == (hookType & ~M_UNHOOK) && Equals(h.Handler, handler) && h.UserData == userData);
                else
                    hooks.Add(new Hook { Type = hookType, Handler = handler, UserData = userData });
            }
        }

        /// <summary>Calls the hooks of the type with a new event whose info answers MdispGetHookInfo/MgraGetHookInfo.</summary>
        static int Raise(List<Hook> hooks, long hookType, Dictionary<long, double> info)
        {
            Hook[] targets;
            lock (hooks)
            {
                targets = hooks.Where(h => h.Type == hookType).ToArray();
            }
            var eventId = Register(info);
            try
            {
                foreach (var hook in targets)
                {
                    if (hook.Handler is MIL_DISP_HOOK_FUNCTION_PTR displayHook)
                        displayHook(hookType, eventId, hook.UserData);
                    else
                        ((MIL_GRA_HOOK_FUNCTION_PTR)hook.Handler)(hookType, eventId, hook.UserData);
                }
            }
            finally
            {
                Release(eventId);
            }
            return targets.Length;
        }

        static double? HookInfo(MIL_ID eventId, long infoType)
        {
            var info = Find<Dictionary<long, double>>(eventId);
            return info != null && info.TryGetValue(infoType, out var value) ? value : (double?)null;
        }

        static void SelectGraphicAt(Display d, double x, double y, double tolerance)
        {
            if (!d.Controls.TryGetValue(M_ASSOCIATED_GRAPHIC_LIST_ID, out var listId)) return;
            var list = Find<GraphicList>(listId);
            if (list == null) return;
            var hit = list.Items.LastOrDefault(g => Attribute(g, Selectable) != M_DISABLE && Hits(g, x, y, tolerance));
            bool changed = false;
            foreach (var g in list.Items)
            {
                double selected = g == hit ? 1 : 0;
                if (Attribute(g, GraphicSelected) != selected)
                {
                    g.Controls[GraphicSelected] = selected;
                    changed = true;
                }
            }
            if (changed)
            {
                Raise(list.Hooks, SelectionModifiedHook, new Dictionary<long, double> { { HookListId, listId }, { HookLabel, hit?.Label ?? NoLabel } });
            }
        }
        #endregion
    }
}
