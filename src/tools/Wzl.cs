using System;
using System.IO;
using System.IO.Compression;

namespace WpfApp1.tools
{
    /// <summary>
    /// Reads &lt;name&gt;.wzl and its index &lt;name&gt;.wzx. The .wzx is laid out as a .wix; the
    /// .wzl starts with a 64-byte header. A picture is a colour code byte (3: 8-bit, 5: 16-bit),
    /// three unused bytes, width, height, x and y as int16, the data length as int32, then that
    /// many bytes of zlib data holding rows laid out as in .wil (length 0: the rows follow
    /// uncompressed).
    /// </summary>
    class Wzl : ImageLibrary
    {
        /// <summary>
        /// The 256-colour palette of 8-bit pictures (B G R x a colour). The game's own table
        /// could not be had here: this one stands in for it, a 6×6×6 colour cube followed by a
        /// grey ramp, with index 0 black. Put the game's table here when it is at hand.
        /// </summary>
        private static readonly byte[] Palette = BuildPalette();

        public Wzl(string path)
        {
            try
            {
                var index = readIndex(Path.ChangeExtension(path, "wzx"));
                data = File.ReadAllBytes(Path.ChangeExtension(path, "wzl"));
                if (index == null || data.Length < 64) return;
                readPictures(index, 16, offset =>
                {
                    byte colorBit = (byte)(data[offset] == 5 ? 16 : 8);
                    var info = readInfo(data, offset + 4, colorBit);
                    info.setLength(BitConverter.ToInt32(data, offset + 12));
                    info.wzlCompressed = info.getLength() != 0;
                    long size = info.wzlCompressed ? info.getLength() : (long)rowBytes(info.getWidth(), colorBit) * info.getHeight();
                    return size < 0 || data.Length - offset - 16 < size ? null : info;
                });
            }
            catch (Exception)
            {
            }
        }

        public override Texture getTex(int index)
        {
            var info = getImageInfo(index);
            if (info == null) return null;
            if (!info.wzlCompressed) return decode(data, offsets[index], info, Palette);
            try
            {
                // DeflateStream reads raw deflate data, so the 2-byte zlib header is skipped.
                using (var input = new MemoryStream(data, offsets[index] + 2, info.getLength() - 2))
                using (var inflater = new DeflateStream(input, CompressionMode.Decompress))
                using (var rows = new MemoryStream())
                {
                    inflater.CopyTo(rows);
                    return decode(rows.ToArray(), 0, info, Palette);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte[] BuildPalette()
        {
            var palette = new byte[256 * 4];
            for (int i = 0; i < 256; i++)
            {
                int r, g, b;
                if (i < 216)
                {
                    r = i / 36 * 51;
                    g = i / 6 % 6 * 51;
                    b = i % 6 * 51;
                }
                else
                {
                    r = g = b = (i - 215) * 255 / 41;
                }
                palette[i * 4] = (byte)b;
                palette[i * 4 + 1] = (byte)g;
                palette[i * 4 + 2] = (byte)r;
            }
            return palette;
        }
    }
}
