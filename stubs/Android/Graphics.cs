// Stand-in for Android.Graphics: colours, rectangles and bitmaps (a PNG's size is read from its header).
namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color { A = (byte)alpha, R = (byte)red, G = (byte)green, B = (byte)blue };
        }

        public static Color Rgb(int red, int green, int blue)
        {
            return Argb(255, red, green, blue);
        }

        public static Color Red { get { return Rgb(255, 0, 0); } }

        public static implicit operator int(Color c)
        {
            return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
        }
    }

    public class Rect
    {
        public int Left, Top, Right, Bottom;

        public bool Contains(int x, int y)
        {
            return Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    public static class BitmapFactory
    {
        /// <summary>Null for data that is not a PNG image, as Android gives for data it cannot decode.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || length < 24) return null;
            for (int i = 0; i < 8; i++)
                if (data[offset + i] != sig[i]) return null;
            // Width and height are read straight from the big-endian header bytes 16 to 23, and no
            // pixels are decoded. JPEG, GIF and WebP data, which Android decodes, give null here.
            return new Bitmap { Width = ReadInt(data, offset + 16), Height = ReadInt(data, offset + 20) };
        }

        static int ReadInt(byte[] d, int at)
        {
            return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}
