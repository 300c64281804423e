// Stands in for the app's backend: the pictures it serves (articles, banner, live stream, menu logo), drawn as tiny PNG files.
using System.IO.Compression;

namespace Server;

public static class Png
{
    /// <summary>A w×h picture in the colour "rrggbb", shaded from top to bottom.</summary>
    public static byte[] Make(int w, int h, string hex)
    {
        int rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
        var raw = new MemoryStream();
        for (int y = 0; y < h; y++)
        {
            raw.WriteByte(0);
            double shade = 1 - 0.35 * y / h;
            for (int x = 0; x < w; x++)
                foreach (int sh in new[] { 16, 8, 0 }) raw.WriteByte((byte)(((rgb >> sh) & 0xff) * shade));
        }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.SmallestSize, true)) raw.WriteTo(zs);

        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", [.. Be(w), .. Be(h), 8, 2, 0, 0, 0]);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    /// <summary>A colour for a picture's name, so each picture looks its own.</summary>
    public static string ColourOf(string name)
    {
        string[] palette = { "fc6c6c", "5991dd", "9ebf62", "f0a04b", "8e6cc9", "3bb3a8", "d9657f", "6d8a9c" };
        int sum = name.Aggregate(0, (acc, ch) => acc * 31 + ch) & 0x7fffffff;
        return palette[sum % palette.Length];
    }

    static byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] td = [.. type.Select(c => (byte)c), .. data];
        s.Write(Be(data.Length)); s.Write(td); s.Write(Be((int)Crc(td)));
    }

    static uint Crc(byte[] b)
    {
        uint c = 0xffffffff;
        foreach (var x in b) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1; }
        return ~c;
    }
}
