/*
 * Checks the ImageLibraries pixel filters and its readers for 8-bit wil, 16-bit wil and wzl
 * libraries. The filter tests build two-pixel bitmaps and compare alpha after conversion. The
 * library tests write a data file and a matching index file byte by byte, load them through
 * ImageLibraries.get, and export them through exportOneImage or exportWil. They then read back the
 * pictures and their Placements text files. Library pictures are stored bottom row first, so the
 * expected top-left pixel comes from the last stored row.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace WpfApp1.Tests
{
    public class ImageLibrariesTests
    {
        private static Bitmap TwoPixels(Color left, Color right)
        {
            var bitmap = new Bitmap(2, 1);
            bitmap.SetPixel(0, 0, left);
            bitmap.SetPixel(1, 0, right);
            return bitmap;
        }

        [Fact]
        public void BlackRemoval_ClearsBlackOrPixelsUpToTheExtent()
        {
            using (var files = new TestFiles())
            {
                var source = Path.Combine(files.Root, "in.png");
                var target = Path.Combine(files.Root, "out.png");
                using (var bitmap = TwoPixels(Color.FromArgb(20, 20, 20), Color.FromArgb(30, 0, 0))) bitmap.Save(source);
                // With an extent of 20, the (20,20,20) pixel has no channel above 20 and is
                // cleared. The (30,0,0) pixel has red above the extent and stays opaque.
                ImageLibraries.WipeBlackImage2(source, target, 20);
                Assert.Equal(0, TestFiles.PixelOf(target, 0, 0).A);
                Assert.Equal(255, TestFiles.PixelOf(target, 1, 0).A);
            }

            // GeneralConvert clears only the exact key colour: black goes transparent, but
            // (1,0,0), one step off, is kept.
            using (var result = ImageLibraries.GeneralConvert(TwoPixels(Color.Black, Color.FromArgb(1, 0, 0)), Color.Black))
            {
                Assert.Equal(0, result.GetPixel(0, 0).A);
                Assert.Equal(255, result.GetPixel(1, 0).A);
            }
        }

        [Fact]
        public void MagicConvert_SetsAlphaFromLightnessTimesThreshold()
        {
            using (var source = TwoPixels(Color.FromArgb(64, 64, 64), Color.White))
            using (var result = ImageLibraries.MagicConvert(source, 2))
            {
                // Gray 64 has HSL lightness 64/255, about 0.251. Times the threshold 2 that is
                // about 0.502, which scales to alpha 128.
                Assert.Equal(128, result.GetPixel(0, 0).A);
                // White has lightness 1, and 1 × 2 overshoots, so the expected alpha stops at the
                // maximum of 255.
                Assert.Equal(255, result.GetPixel(1, 0).A);
            }
        }

        [Fact]
        public void GetRectInfo_BoundsTheVisiblePixels()
        {
            using (var bitmap = new Bitmap(10, 10))
            {
                bitmap.SetPixel(2, 3, Color.Red);
                bitmap.SetPixel(7, 5, Color.Red);
                // Visible pixels at (2,3) and (7,5) give x 2, y 3, width 7 − 2 = 5 and height 5 −
                // 3 = 2. The size is the distance between the extreme pixels, not the pixel count.
                Assert.Equal(new System.Windows.Rect(2, 3, 5, 2), ImageLibraries.GetRectInfo(bitmap));
            }
            using (var transparent = new Bitmap(10, 10))
            {
                // With nothing visible, the rectangle collapses to all zeros at the origin.
                Assert.Equal(new System.Windows.Rect(0, 0, 0, 0), ImageLibraries.GetRectInfo(transparent));
            }
        }

        // Library files written as the readers expect them (little-endian).

        private static byte[] Title(int count, params int[] more)
        {
            // Index and header blocks begin with 44 zero bytes, followed by the picture count and
            // any further 32-bit integers in order.
            var stream = new MemoryStream();
            stream.Write(new byte[44], 0, 44);
            foreach (var v in new[] { count }.Concat(more)) stream.Write(BitConverter.GetBytes(v), 0, 4);
            return stream.ToArray();
        }

        private static byte[] Header(params short[] values)
        {
            var bytes = new byte[values.Length * 2];
            // Each value takes two bytes at its own offset, in order.
            for (var i = 0; i < values.Length; i++) BitConverter.GetBytes(values[i]).CopyTo(bytes, i * 2);
            return bytes;
        }

        private static byte[] Join(params byte[][] parts)
        {
            var stream = new MemoryStream();
            foreach (var p in parts) stream.Write(p, 0, p.Length);
            return stream.ToArray();
        }

        private static void WriteLibrary(string path, string indexExt, byte[] head, params byte[][] pictures)
        {
            var data = new MemoryStream();
            data.Write(head, 0, head.Length);
            var offsets = new int[pictures.Length];
            for (var i = 0; i < pictures.Length; i++)
            {
                // A null picture writes no bytes and keeps offset 0 in the index, which is how the
                // tests make an empty slot.
                if (pictures[i] == null) continue;
                offsets[i] = (int)data.Position;
                data.Write(pictures[i], 0, pictures[i].Length);
            }
            File.WriteAllBytes(path, data.ToArray());
            // The index file shares the library's name with the given extension and lists the
            // count, then one offset per picture.
            File.WriteAllBytes(Path.ChangeExtension(path, indexExt), Title(pictures.Length, offsets));
        }

        // 3×2 pictures in RGB565, rows bottom first and padded to 8 bytes:
        // top row red, black, blue; bottom row green, green, green.
        private static readonly byte[] Rows16 = Join(Header(0x07E0, 0x07E0, 0x07E0, 0), Header(unchecked((short)0xF800), 0, 0x001F, 0));

        [Fact]
        public void Wil8Bit_ExportOneImage_GivesPaletteColoursAndPlacements()
        {
            using (var files = new TestFiles())
            {
                // The palette holds 256 four-byte entries in blue, green, red, spare order, so +2
                // is red and +1 is green. Entry 0 stays all zero.
                var palette = new byte[1024];
                palette[1 * 4 + 2] = 255; // 1: red
                palette[2 * 4 + 1] = 255; // 2: green
                // Width 3 is padded to four bytes a row. The bottom row, stored first, is red red
                // red; the top row is green, index 0, green.
                var rows = new byte[] { 1, 1, 1, 0, 2, 0, 2, 0 };
                var wil = Path.Combine(files.Root, "lib8.wil");
                // The header is count 2, the integers 256 and 1024, then the palette itself.
                // Picture 0 is 3×2 at placement (-5, 7), and picture 1 is empty.
                WriteLibrary(wil, ".wix", Join(Title(2, 256, 1024), palette), Join(Header(3, 2, -5, 7), rows), null);

                var library = ImageLibraries.get("lib8-" + Guid.NewGuid(), wil);
                var dir = Path.Combine(files.Root, "out");
                ImageLibraries.exportOneImage(dir, "lib8", library, 0, false, false);
                // Index 1 has no data, and with the last flag true the test expects no 000001.png
                // to be written.
                ImageLibraries.exportOneImage(dir, "lib8", library, 1, false, true);

                var dirPath = dir + "\\" + "lib8";
                var png = dirPath + "\\" + "000000.png";
                Assert.Equal(Color.FromArgb(255, 0, 255, 0).ToArgb(), TestFiles.PixelOf(png, 0, 0).ToArgb());
                // Palette index 0 comes out fully transparent.
                Assert.Equal(0, TestFiles.PixelOf(png, 1, 0).A);
                Assert.Equal(Color.FromArgb(255, 255, 0, 0).ToArgb(), TestFiles.PixelOf(png, 2, 1).ToArgb());
                // Placements holds x, then y, on separate lines.
                Assert.Equal(new[] { "-5", "7" }, File.ReadAllLines(dirPath + "\\Placements" + "\\" + "000000.txt"));
                Assert.False(File.Exists(dirPath + "\\" + "000001.png"));
            }
        }

        [Fact]
        public void Wil16Bit_ExportWil_WritesEveryIndexWithPlacements()
        {
            using (var files = new TestFiles())
            {
                var wil = Path.Combine(files.Root, "lib16.wil");
                // The 16-bit header carries no palette after its integers. Picture 0 is 3×2 at
                // placement (4, -6).
                WriteLibrary(wil, ".wix", Title(2, 65536, 0), Join(Header(3, 2, 4, -6), Rows16), null);

                var dir = Path.Combine(files.Root, "out");
                // exportWil writes every index as .bmp, including the empty one.
                ImageLibraries.exportWil(dir, "lib16", ImageLibraries.get("lib16-" + Guid.NewGuid(), wil));

                var iDir = dir + "\\" + "lib16";
                var bmp = iDir + "\\" + "000000.bmp";
                Assert.Equal(Color.Red.ToArgb(), TestFiles.PixelOf(bmp, 0, 0).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), TestFiles.PixelOf(bmp, 2, 0).ToArgb());
                // RGB565 0x07E0 is full green and expands to 255, which matches Lime rather than
                // the darker Color.Green.
                Assert.Equal(Color.Lime.ToArgb(), TestFiles.PixelOf(bmp, 1, 1).ToArgb());
                Assert.Equal(new[] { "4", "-6" }, File.ReadAllLines(iDir + "\\Placements" + "\\" + "000000.txt"));
                // The empty slot still gets a 1×1 bitmap and a zero placement.
                using (var empty = Image.FromFile(iDir + "\\" + "000001.bmp")) Assert.Equal(new Size(1, 1), empty.Size);
                Assert.Equal(new[] { "0", "0" }, File.ReadAllLines(iDir + "\\Placements" + "\\" + "000001.txt"));
            }
        }

        [Fact]
        public void Wzl_ReadsCompressedAndPlainPictures_AndRefusesShortFiles()
        {
            using (var files = new TestFiles())
            {
                var packed = new MemoryStream();
                using (var deflate = new DeflateStream(packed, CompressionMode.Compress, true)) deflate.Write(Rows16, 0, Rows16.Length);
                // The raw deflate data follows the two-byte 0x78 0x9C zlib header.
                var zlib = Join(new byte[] { 0x78, 0x9C }, packed.ToArray());
                var wzl = Path.Combine(files.Root, "lib.wzl");
                // The wzl data file opens with 64 zero bytes. Each picture is a four-byte field,
                // then width, height, x and y, then a 32-bit data length, then the pixels. Picture
                // 0 gives its zlib length, while picture 1 gives length 0 and stores Rows16
                // uncompressed.
                WriteLibrary(wzl, ".wzx", new byte[64],
                    Join(new byte[] { 5, 0, 0, 0 }, Header(3, 2, 1, 2), BitConverter.GetBytes(zlib.Length), zlib),
                    Join(new byte[] { 5, 0, 0, 0 }, Header(3, 2, 3, 4), BitConverter.GetBytes(0), Rows16));

                var dir = Path.Combine(files.Root, "out");
                var library = ImageLibraries.get("wzl-" + Guid.NewGuid(), wzl);
                ImageLibraries.exportOneImage(dir, "lib", library, 0, false, false);
                ImageLibraries.exportOneImage(dir, "lib", library, 1, false, false);

                var dirPath = dir + "\\" + "lib";
                foreach (var name in new[] { "000000", "000001" })
                {
                    // Both storage forms must decode to the same pixels.
                    Assert.Equal(Color.Red.ToArgb(), TestFiles.PixelOf(dirPath + "\\" + name + ".png", 0, 0).ToArgb());
                    Assert.Equal(Color.Lime.ToArgb(), TestFiles.PixelOf(dirPath + "\\" + name + ".png", 2, 1).ToArgb());
                }
                Assert.Equal(new[] { "3", "4" }, File.ReadAllLines(dirPath + "\\Placements" + "\\" + "000001.txt"));

                // The index now claims five pictures but holds no offsets, and get is expected to
                // return null.
                File.WriteAllBytes(Path.ChangeExtension(wzl, ".wzx"), Title(5));
                Assert.Null(ImageLibraries.get("short-" + Guid.NewGuid(), wzl));
            }
        }
    }
}
