using System;
using System.IO;

namespace WpfApp1.tools
{
    /// <summary>
    /// Reads &lt;name&gt;.wil and its index &lt;name&gt;.wix. The .wix holds a 44-byte title, the
    /// image count and one offset a picture (0: empty slot). The .wil holds a 44-byte title, the
    /// image count, the colour count (256: 8-bit, 65536: 16-bit), the palette size in bytes and
    /// the palette (B G R x a colour); a picture is width, height, x and y as int16, then its
    /// rows.
    /// </summary>
    class Wil : ImageLibrary
    {
        private readonly byte[] palette = new byte[256 * 4];

        public Wil(string path)
        {
            try
            {
                var index = readIndex(Path.ChangeExtension(path, "wix"));
                data = File.ReadAllBytes(Path.ChangeExtension(path, "wil"));
                if (index == null || data.Length < 56) return;
                int paletteSize = BitConverter.ToInt32(data, 52);
                if (paletteSize < 0 || data.Length < 56L + paletteSize) return;
                Array.Copy(data, 56, palette, 0, Math.Min(paletteSize, palette.Length));
                byte colorBit = (byte)(BitConverter.ToInt32(data, 48) == 65536 ? 16 : 8);
                readPictures(index, 8, offset =>
                {
                    var info = readInfo(data, offset, colorBit);
                    info.setLength(rowBytes(info.getWidth(), colorBit) * info.getHeight());
                    return data.Length - offset - 8 < info.getLength() ? null : info;
                });
            }
            catch (Exception)
            {
            }
        }

        public override Texture getTex(int index)
        {
            var info = getImageInfo(index);
            return info == null ? null : decode(data, offsets[index], info, palette);
        }
    }
}
