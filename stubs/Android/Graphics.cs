// Stand-in for Mono.Android's Android.Graphics: bitmaps, canvas and paint hand on to SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color Rgb(int r, int g, int b) => new Color { A = 255, R = (byte)r, G = (byte)g, B = (byte)b };
        internal SKColor Sk => new SKColor(R, G, B, A);
    }

    public class Rect
    {
        public int Left, Top, Right, Bottom;
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
    }

    public class PointF
    {
        public float X, Y;
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
    }

    public sealed class Bitmap : IDisposable
    {
        public enum CompressFormat { Jpeg, Png }
        public enum Config { Argb8888 }

        internal SKBitmap Sk;
        internal Bitmap(SKBitmap sk) { Sk = sk; }

        public int Width => Sk.Width;
        public int Height => Sk.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SKBitmap(width, height));

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
            => new Bitmap(src.Sk.Resize(new SKImageInfo(dstWidth, dstHeight), new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));

        /// <summary>
        /// Always returns true and never checks what Encode gives back, whereas Android's compress
        /// returns false when the bitmap cannot be compressed.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Sk.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality))
                data.SaveTo(stream);
            return true;
        }

        public void Dispose() => Sk.Dispose();
    }

    public static class BitmapFactory
    {
        /// <summary>Null for bytes that are no image, as on Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var sk = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return sk == null ? null : new Bitmap(sk);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length)
            => Task.Run(() => DecodeByteArray(data, offset, length));
    }

    public class Paint
    {
        public enum Align { Left, Center, Right }

        internal readonly SKPaint Sk = new SKPaint();
        internal readonly SKFont Font = new SKFont();

        Color color;
        public Color Color { get => color; set { color = value; Sk.Color = value.Sk; } }
        public bool AntiAlias { get => Sk.IsAntialias; set => Sk.IsAntialias = value; }
        public Align TextAlign { get; set; }
        public float TextSize { get => Font.Size; set => Font.Size = value; }

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            Font.MeasureText(text.Substring(start, end - start), out var r, Sk);
            bounds.Left = (int)Math.Floor(r.Left); bounds.Top = (int)Math.Floor(r.Top);
            bounds.Right = (int)Math.Ceiling(r.Right); bounds.Bottom = (int)Math.Ceiling(r.Bottom);
        }
    }

    public class Canvas
    {
        internal readonly SKCanvas Sk;
        public Canvas(Bitmap bitmap) { Sk = new SKCanvas(bitmap.Sk); }

        public int Save() => Sk.Save();
        public void Restore() => Sk.Restore();
        public void Translate(float dx, float dy) => Sk.Translate(dx, dy);
        public void Scale(float sx, float sy) => Sk.Scale(sx, sy);
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Sk.DrawRect(new SKRect(left, top, right, bottom), paint.Sk);
        public void DrawText(string text, float x, float y, Paint paint) => Sk.DrawText(text, x, y, (SKTextAlign)paint.TextAlign, paint.Font, paint.Sk);
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : IDisposable
    {
        public Rect Bounds { get; } = new Rect();
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public void SetBounds(int left, int top, int right, int bottom) { Bounds.Left = left; Bounds.Top = top; Bounds.Right = right; Bounds.Bottom = bottom; }
        public abstract void Draw(Canvas canvas);
        public virtual void Dispose() { }
    }

    public class BitmapDrawable : Drawable
    {
        public Bitmap Bitmap { get; }
        /// <summary>
        /// The resources are ignored, so IntrinsicWidth and IntrinsicHeight are the bitmap's pixel
        /// size. Android's BitmapDrawable scales them by the target density it takes from the
        /// resources.
        /// </summary>
        public BitmapDrawable(Resources resources, Bitmap bitmap) { Bitmap = bitmap; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
                canvas.Sk.DrawBitmap(Bitmap.Sk, new SKRect(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom));
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// The app's drawable for a Resource.Drawable id: the id's name is looked up in the app's
        /// Resource class, and Resources/drawable/NAME.png is read beside the app.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id)
        {
            var name = context.Resources.GetResourceEntryName(id);
            var bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", name + ".png"));
            return new BitmapDrawable(context.Resources, BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length));
        }
    }
}
