// Stand-in identity server: the pass icons of a sign-in, plain one-colour PNG pictures.
using System.IO.Compression;
using System.Security.Cryptography;

namespace IdentityServerStandIn;

static class Png
{
    static readonly (string name, byte r, byte g, byte b)[] colours =
    {
        ("red", 220, 40, 40), ("green", 40, 160, 60), ("blue", 40, 80, 220), ("yellow", 240, 200, 30),
        ("purple", 140, 50, 170), ("orange", 245, 130, 20), ("black", 20, 20, 20), ("grey", 150, 150, 150)
    };

    /// <summary>
    /// Four icons of different colours; the first is the pass, whose colour is given out.
    /// </summary>
    public static byte[][] PassIcons(out string passColour)
    {
        var picked = colours.OrderBy(_ => RandomNumberGenerator.GetInt32(int.MaxValue)).Take(4).ToArray();
        passColour = picked[0].name;
        return picked.Select(c => Picture(64, c.r, c.g, c.b)).ToArray();
    }

    static byte[] Picture(int size, byte r, byte g, byte b)
    {
        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            for (int y = 0; y < size; y++)
            {
                zlib.WriteByte(0);
                for (int x = 0; x < size; x++)
                    zlib.Write(new[] { r, g, b });
            }
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        byte[] header = new byte[13];
        BigEndian(header, 0, size);
        BigEndian(header, 4, size);
        header[8] = 8;
        header[9] = 2;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] typeAndData = new byte[4 + data.Length];
        System.Text.Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
        data.CopyTo(typeAndData, 4);
        byte[] word = new byte[4];
        BigEndian(word, 0, data.Length);
        png.Write(word);
        png.Write(typeAndData);
        BigEndian(word, 0, (int)Crc32(typeAndData));
        png.Write(word);
    }

    static void BigEndian(byte[] buffer, int offset, int value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte d in data)
        {
            crc ^= d;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }
}
