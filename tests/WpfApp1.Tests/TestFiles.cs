using System;
using System.Drawing;
using System.IO;

namespace WpfApp1.Tests
{
    /// <summary>
    /// A temporary folder for one test, deleted afterwards, with helpers that make its input.
    /// </summary>
    public sealed class TestFiles : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "WpfApp1.Tests", Guid.NewGuid().ToString("N"));

        public TestFiles()
        {
            Directory.CreateDirectory(Root);
        }

        public string Dir(params string[] parts)
        {
            var path = Path.Combine(Root, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A picture filled with one colour, saved as png or bmp by the file's extension.
        /// </summary>
        public static void Picture(string path, int width, int height, Color color)
        {
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(color);
                bitmap.Save(path, path.EndsWith(".bmp") ? System.Drawing.Imaging.ImageFormat.Bmp : System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        /// <summary>
        /// A Placements file with CRLF lines, as the Windows tools write it.
        /// </summary>
        public static void Placement(string folder, string frame, int x, int y)
        {
            Directory.CreateDirectory(Path.Combine(folder, "Placements"));
            File.WriteAllText(Path.Combine(folder, "Placements", frame + ".txt"), x + "\r\n" + y + "\r\n");
        }

        public static Color PixelOf(string path, int x, int y)
        {
            using (var bitmap = new Bitmap(path)) return bitmap.GetPixel(x, y);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
