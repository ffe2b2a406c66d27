using System;
using System.IO;

namespace WpfApp1.tools
{
    /// <summary>
    /// A loaded image library: an index file of picture offsets and a data file of pictures.
    /// </summary>
    abstract class ImageLibrary
    {
        protected bool loaded;

        protected ImageInfo[] infos = new ImageInfo[0];

        /// <summary>
        /// The data file, and where the rows of each picture start in it.
        /// </summary>
        protected byte[] data;

        protected int[] offsets;

        public bool isLoaded()
        {
            return loaded;
        }

        public int getImageCount()
        {
            return infos.Length;
        }

        /// <summary>
        /// Null for an empty slot or an index outside the library.
        /// </summary>
        public ImageInfo getImageInfo(int index)
        {
            return index >= 0 && index < infos.Length ? infos[index] : null;
        }

        public abstract Texture getTex(int index);

        /// <summary>
        /// Turns rows laid out bottom row first, each padded to 4 bytes, of palette indexes
        /// (8-bit) or RGB565 words (16-bit) into a Texture.
        /// </summary>
        protected static Texture decode(byte[] data, int offset, ImageInfo info, byte[] palette)
        {
            int w = info.getWidth(), h = info.getHeight();
            int srcStride = rowBytes(w, info.getColorBit());
            int dstStride = (w * 3 + 3) & ~3;
            if (offset < 0 || data.Length - offset < srcStride * h) return null;
            var rgbs = new byte[dstStride * h];
            for (int y = 0; y < h; y++)
            {
                int src = offset + (h - 1 - y) * srcStride;
                int dst = y * dstStride;
                for (int x = 0; x < w; x++, dst += 3)
                {
                    if (info.getbo16bit())
                    {
                        int v = data[src + x * 2] | (data[src + x * 2 + 1] << 8);
                        int r = (v >> 11) & 0x1F, g = (v >> 5) & 0x3F, b = v & 0x1F;
                        rgbs[dst] = (byte)((b << 3) | (b >> 2));
                        rgbs[dst + 1] = (byte)((g << 2) | (g >> 4));
                        rgbs[dst + 2] = (byte)((r << 3) | (r >> 2));
                    }
                    else if (data[src + x] != 0)
                    {
                        int p = data[src + x] * 4;
                        rgbs[dst] = palette[p];
                        rgbs[dst + 1] = palette[p + 1];
                        rgbs[dst + 2] = palette[p + 2];
                    }
                }
            }
            return new Texture(rgbs);
        }

        /// <summary>
        /// Bytes of one stored row: a byte (8-bit) or two (16-bit) a pixel, padded to 4.
        /// </summary>
        protected static int rowBytes(int width, byte colorBit)
        {
            return ((colorBit == 16 ? width * 2 : width) + 3) & ~3;
        }

        /// <summary>
        /// The picture offsets of a .wix or .wzx index: a 44-byte title, the image count, then
        /// one int32 offset a picture (0: empty slot). Null when the file is too short for them.
        /// </summary>
        protected static int[] readIndex(string path)
        {
            var index = File.ReadAllBytes(path);
            if (index.Length < 48) return null;
            int count = BitConverter.ToInt32(index, 44);
            if (count < 0 || index.Length < 48 + 4L * count) return null;
            var offsets = new int[count];
            for (int i = 0; i < count; i++) offsets[i] = BitConverter.ToInt32(index, 48 + i * 4);
            return offsets;
        }

        /// <summary>
        /// Reads the header of each picture that the index names, skipping empty slots; its rows
        /// follow headerSize bytes on. readHeader gives null when the rows do not fit in the data
        /// file. The library is loaded only when every header and its rows lie in the file.
        /// </summary>
        protected void readPictures(int[] index, int headerSize, Func<int, ImageInfo> readHeader)
        {
            var list = new ImageInfo[index.Length];
            var starts = new int[index.Length];
            for (int i = 0; i < index.Length; i++)
            {
                int offset = index[i];
                if (offset == 0) continue;
                if (offset < 0 || offset > data.Length - headerSize) return;
                list[i] = readHeader(offset);
                if (list[i] == null) return;
                starts[i] = offset + headerSize;
            }
            infos = list;
            offsets = starts;
            loaded = true;
        }

        protected static ImageInfo readInfo(byte[] data, int at, byte colorBit)
        {
            var info = new ImageInfo();
            info.setColorBit(colorBit);
            info.setWidth(BitConverter.ToInt16(data, at));
            info.setHeight(BitConverter.ToInt16(data, at + 2));
            info.setOffsetX(BitConverter.ToInt16(data, at + 4));
            info.setOffsetY(BitConverter.ToInt16(data, at + 6));
            return info;
        }
    }
}
