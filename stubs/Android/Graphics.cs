// Stand-in for Android.Graphics: bitmaps, canvas, paints and typefaces handing their work to
// SkiaSharp, so images are really decoded, scaled, rotated and encoded, and drawings are pixels.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Gray => new Color(0x88, 0x88, 0x88, 0xFF);

        internal SKColor ToSkia() => new SKColor(R, G, B, A);
    }

    public class Rect
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }

    public class RectF
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }

        internal SKRect ToSkia() => new SKRect(Left, Top, Right, Bottom);
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

        public bool PostRotate(float degrees)
        {
            Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }

    public class Typeface : Java.Lang.Object
    {
        internal Typeface(SKTypeface aTypeface)
        {
            Value = aTypeface;
        }

        internal SKTypeface Value { get; }

        /// <summary>A font file that can't be read gives the default typeface.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            using (var stream = mgr.Open(path))
            {
                return new Typeface(SKTypeface.FromStream(stream) ?? SKTypeface.Default);
            }
        }
    }

    public class Paint : Java.Lang.Object
    {
        public sealed class Style
        {
            public static readonly Style Fill = new Style(SKPaintStyle.Fill);
            public static readonly Style Stroke = new Style(SKPaintStyle.Stroke);
            public static readonly Style FillAndStroke = new Style(SKPaintStyle.StrokeAndFill);

            private Style(SKPaintStyle aValue)
            {
                Value = aValue;
            }

            internal SKPaintStyle Value { get; }
        }

        internal SKPaint Value { get; } = new SKPaint();

        internal SKFont Font { get; } = new SKFont();

        public bool AntiAlias
        {
            get => Value.IsAntialias;
            set => Value.IsAntialias = value;
        }

        public Color Color
        {
            get => new Color(Value.Color.Red, Value.Color.Green, Value.Color.Blue, Value.Color.Alpha);
            set => Value.Color = value.ToSkia();
        }

        public float StrokeWidth
        {
            get => Value.StrokeWidth;
            set => Value.StrokeWidth = value;
        }

        public float TextSize
        {
            get => Font.Size;
            set => Font.Size = value;
        }

        public void SetStyle(Style style) => Value.Style = style.Value;

        public Typeface SetTypeface(Typeface typeface)
        {
            Font.Typeface = typeface?.Value;
            return typeface;
        }

        /// <summary>
        /// A null text is measured here as an empty string. Android's Paint.measureText throws an
        /// IllegalArgumentException when the text is null.
        /// </summary>
        public float MeasureText(string text) => Font.MeasureText(text ?? string.Empty, Value);

        protected override void Dispose(bool disposing)
        {
            Value.Dispose();
            Font.Dispose();
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        public sealed class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);

            private CompressFormat(SKEncodedImageFormat aValue)
            {
                Value = aValue;
            }

            internal SKEncodedImageFormat Value { get; }
        }

        internal Bitmap(SKBitmap aBitmap)
        {
            Value = aBitmap;
        }

        internal SKBitmap Value { get; }

        public int Width => Value.Width;

        public int Height => Value.Height;

        /// <summary>The ARGB colour of a pixel.</summary>
        public int GetPixel(int x, int y) => (int)(uint)Value.GetPixel(x, y);

        /// <summary>A blank (transparent) bitmap to draw on.</summary>
        public static Bitmap CreateBitmap(int width, int height) => new Bitmap(new SKBitmap(width, height));

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.Value.Resize(new SKImageInfo(dstWidth, dstHeight), sampling));
        }

        /// <summary>The given part of the source, transformed by the matrix (e.g. rotated).</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.Value.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(m.Value);
                // The filter argument is ignored in this stub, and the source is drawn with the
                // canvas's default sampling. Android applies bilinear filtering when filter is
                // true and the matrix does more than translate.
                canvas.DrawBitmap(source.Value, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
            }

            return new Bitmap(result);
        }

        /// <summary>
        /// In this stub the method returns true whenever it returns at all. Android's compress
        /// reports a bitmap that could not be compressed by returning false.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Value.Encode(format.Value, quality))
            {
                data.SaveTo(stream);
            }

            return true;
        }

        protected override void Dispose(bool disposing) => Value.Dispose();
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the data is not an image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bitmap = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return bitmap == null ? null : new Bitmap(bitmap);
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            var bitmap = SKBitmap.Decode(stream);
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }

    public class Path : Java.Lang.Object
    {
        internal SKPath Value { get; } = new SKPath();

        public void MoveTo(float x, float y) => Value.MoveTo(x, y);

        public void LineTo(float x, float y) => Value.LineTo(x, y);

        public void Close() => Value.Close();
    }

    public class Canvas : Java.Lang.Object
    {
        private readonly SKCanvas _canvas;

        public Canvas(Bitmap bitmap)
        {
            // This stub makes no mutability check and draws on any bitmap. Android's Canvas
            // constructor throws an IllegalStateException for an immutable bitmap, such as one
            // decoded by BitmapFactory.
            _canvas = new SKCanvas(bitmap.Value);
        }

        public void DrawRect(RectF rect, Paint paint) => _canvas.DrawRect(rect.ToSkia(), paint.Value);

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => _canvas.DrawCircle(cx, cy, radius, paint.Value);

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => _canvas.DrawLine(startX, startY, stopX, stopY, paint.Value);

        public void DrawText(string text, float x, float y, Paint paint) => _canvas.DrawText(text ?? string.Empty, x, y, paint.Font, paint.Value);

        public void DrawPath(Path path, Paint paint) => _canvas.DrawPath(path.Value, paint.Value);

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
            _canvas.DrawBitmap(bitmap.Value, new SKRect(src.Left, src.Top, src.Right, src.Bottom), dst.ToSkia(), paint?.Value);
        }

        protected override void Dispose(bool disposing)
        {
            _canvas.Flush();
            _canvas.Dispose();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        /// <summary>
        /// The colour is dropped in this stub, so the drawable holds no colour. Android's
        /// ColorDrawable stores the colour and draws it.
        /// </summary>
        public ColorDrawable(Color color)
        {
        }
    }
}
