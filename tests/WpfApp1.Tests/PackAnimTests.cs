/*
 * Writes a 100×80 sheet png with a plist of frames, runs PackAnim.DisposPng on the plist, and
 * checks how the png is cropped afterwards.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace WpfApp1.Tests
{
    /// <summary>
    /// The crop after packing that both windows run on every plist.
    /// </summary>
    public class PackAnimTests
    {
        /// <summary>
        /// The plist's metadata size matches the png, and the frames string is spliced in as raw
        /// dict entries.
        /// </summary>
        private static string Sheet(TestFiles files, string frames)
        {
            var png = Path.Combine(files.Root, "sheet.png");
            TestFiles.Picture(png, 100, 80, Color.Blue);
            File.WriteAllText(Path.ChangeExtension(png, ".plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>frames</key><dict>" + frames +
                "</dict><key>metadata</key><dict><key>size</key><string>{100,80}</string></dict></dict></plist>");
            return png;
        }

        private static string Frame(string name, string rect, bool rotated)
        {
            return "<key>" + name + "</key><dict><key>frame</key><string>" + rect + "</string><key>offset</key><string>{0,0}</string>" +
                   "<key>rotated</key><" + (rotated ? "true" : "false") + "/></dict>";
        }

        [Fact]
        public void DisposPng_CropsToTheFurthestFrameEdge_CountingRotatedFramesTurned()
        {
            using (var files = new TestFiles())
            {
                // Frame a reaches x 30 and y 60. Rotated frame b at (40,10), sized 10×50, lies 50
                // wide and 10 tall and reaches x 90 and y 20. The crop is therefore 90×60, the
                // furthest right and bottom edges.
                var png = Sheet(files, Frame("a.png", "{{0,0},{30,60}}", false) + Frame("b.png", "{{40,10},{10,50}}", true));
                new PackAnim().DisposPng(Path.ChangeExtension(png, ".plist"));

                using (var image = Image.FromFile(png))
                {
                    Assert.Equal(new Size(90, 60), image.Size);
                }
            }
        }

        [Fact]
        public void DisposPng_LeavesThePngAloneWhenFramesGiveNoSize()
        {
            using (var files = new TestFiles())
            {
                var png = Sheet(files, "");
                // With no frames the png keeps its 100×80 size.
                new PackAnim().DisposPng(Path.ChangeExtension(png, ".plist"));

                using (var image = Image.FromFile(png))
                {
                    Assert.Equal(new Size(100, 80), image.Size);
                }
            }
        }
    }
}
