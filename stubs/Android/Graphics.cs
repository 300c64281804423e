// Stands in for Android.Graphics (Color, Bitmap, BitmapFactory) and Android.Graphics.Drawables:
// bitmaps are real pictures, decoded, scaled and encoded with SkiaSharp.
using System;
using System.Globalization;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        internal Color(int argb)
        {
            _argb = argb;
        }

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        /// <summary>"#RRGGBB" or "#AARRGGBB"; anything else throws, as on Android.</summary>
        public static Color ParseColor(string colorString)
        {
            // Android's parseColor also accepts a set of colour names such as "red" or "gray";
            // this stub throws for any of them and takes only the two hex forms.
            if (colorString == null || colorString.Length < 1 || colorString[0] != '#'
                || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                throw new ArgumentException("Unknown color");
            }
            return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
        }

        public int ToArgb() => _argb;

        public static explicit operator int(Color color) => color._argb;

        public override string ToString() => "#" + (_argb & 0xFFFFFF).ToString("X6");
    }

    public class Bitmap
    {
        internal Bitmap(SKBitmap picture)
        {
            Picture = picture;
        }

        internal SKBitmap Picture { get; }

        public int Width => Picture.Width;
        public int Height => Picture.Height;

        public enum CompressFormat
        {
            Jpeg
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.Picture.Resize(new SKImageInfo(dstWidth, dstHeight), sampling));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The format argument is ignored and true is returned regardless; Android's compress
            // encodes in the format asked for and returns whether the encoding worked.
            using (var data = Picture.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                data.SaveTo(stream);
            }
            return true;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null for bytes that are not a picture.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var picture = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return picture == null ? null : new Bitmap(picture);
        }

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            string path = res.PathOf(id);
            return path == null ? null : DecodeByteArray(File.ReadAllBytes(path), 0, (int)new FileInfo(path).Length);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public void SetColor(int argb) => Color = argb;
    }
}
