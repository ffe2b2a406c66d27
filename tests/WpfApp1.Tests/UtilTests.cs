/*
 * Checks Util's renaming of frame folders, its reading of Placements offsets and its sorting by
 * number. It also covers the remembered-path store shared by Util and FolderPathHelper, and the
 * IniFile reader and writer. Each test works in its own TestFiles folder and compares file names
 * after sorting them.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace WpfApp1.Tests
{
    public class UtilTests
    {
        private static string[] Names(string folder)
        {
            // Sorted names keep the comparisons independent of the order in which the file system
            // returns files.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ResetPng_RenumbersInNaturalOrder_CarryingPlacements()
        {
            using (var files = new TestFiles())
            {
                var folder = files.Dir("frames");
                TestFiles.Picture(Path.Combine(folder, "a10.png"), 1, 1, Color.Red);
                TestFiles.Picture(Path.Combine(folder, "a2.png"), 1, 1, Color.Blue);
                TestFiles.Picture(Path.Combine(folder, "000001.bmp"), 1, 1, Color.Lime);
                TestFiles.Placement(folder, "a2", 7, 8);
                TestFiles.Placement(folder, "a10", 9, 10);

                // Files are ordered by the number in the name: 000001 (1), a2 (2), a10 (10). They
                // are renumbered from 0, so a2 becomes 000001 and a10 becomes 000002, each keeping
                // its extension.
                Util.ResetPng(folder, 0);

                Assert.Equal(new[] { "000000.bmp", "000001.png", "000002.png" }, Names(folder));
                Assert.Equal(Color.Blue.ToArgb(), TestFiles.PixelOf(Path.Combine(folder, "000001.png"), 0, 0).ToArgb());
                // a10's offsets move with it to 000002.txt unchanged.
                Assert.Equal("9\r\n10\r\n", File.ReadAllText(Path.Combine(folder, "Placements", "000002.txt")));
                // 000000.bmp had no Placements file, so none is created for it.
                Assert.Equal(new[] { "000001.txt", "000002.txt" }, Names(Path.Combine(folder, "Placements")));
            }
        }

        [Fact]
        public void SetDirNameBits_GivesNumberedFramesSixDigits_CarryingPlacements()
        {
            using (var files = new TestFiles())
            {
                var folder = files.Dir("frames");
                foreach (var name in new[] { "12.png", "7.bmp", "000003.png", "abc.png" })
                {
                    TestFiles.Picture(Path.Combine(folder, name), 1, 1, Color.Red);
                }
                TestFiles.Placement(folder, "12", 1, 2);

                // Numeric names are padded to six digits and keep their extension. 000003 is
                // already six digits and abc has no number, so both stay as they are.
                Util.SetDirNameBits(folder);

                Assert.Equal(new[] { "000003.png", "000007.bmp", "000012.png", "abc.png" }, Names(folder));
                // Only 12 had offsets, and its file is renamed to match.
                Assert.Equal(new[] { "000012.txt" }, Names(Path.Combine(folder, "Placements")));
            }
        }

        [Fact]
        public void GetOffsetTxtPoint_ReadsPlacementsBesideTheFrame()
        {
            using (var files = new TestFiles())
            {
                var folder = files.Dir("frames");
                TestFiles.Placement(folder, "000004", -40, 85);
                // This file uses LF-only line endings, unlike the CRLF file written by Placement.
                File.WriteAllText(Path.Combine(folder, "Placements", "000005.txt"), "3\n-2\n");

                Assert.Equal(new System.Windows.Point(-40, 85), Util.GetOffsetTxtPoint(Path.Combine(folder, "000004.png")));
                // The frame's extension doesn't matter; only its name picks the Placements file.
                Assert.Equal(new System.Windows.Point(3, -2), Util.GetOffsetTxtPoint(Path.Combine(folder, "000005.bmp")));
                // A frame without a Placements file gives (0, 0).
                Assert.Equal(new System.Windows.Point(0, 0), Util.GetOffsetTxtPoint(Path.Combine(folder, "000006.png")));
            }
        }

        [Fact]
        public void GetSortList_OrdersByTheNumberInTheName()
        {
            var sorted = Util.GetSortList(new[] { Path.Combine("in", "10"), Path.Combine("in", "2"), Path.Combine("in", "abc") });
            // abc has no number and sorts first, and 2 comes before 10 by value, not by text.
            Assert.Equal(new[] { "abc", "2", "10" }, sorted.Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void RememberedPaths_AreOneStoreUnderTwoNames_WithFallback()
        {
            using (var files = new TestFiles())
            {
                var saved = FolderPathHelper.StoreFile;
                // StoreFile is static and shared, so it is pointed into the test folder and
                // restored in finally.
                FolderPathHelper.StoreFile = Path.Combine(files.Root, "app", "paths.ini");
                try
                {
                    Util.SaveFolderPath("ResTools", "input1", @"D:\帧\hero");
                    FolderPathHelper.SavePath("ResTools", "generalOut", "out");

                    Assert.Equal(@"D:\帧\hero", FolderPathHelper.GetLastPath("ResTools", "input1"));
                    // A different first name finds nothing and returns an empty string.
                    Assert.Equal("", Util.GetFolderPath("ResPack", "input1"));
                    // When output1 is missing, the lookup falls back to the generalOut key, and if
                    // that is missing too, to the last argument.
                    Assert.Equal("out", Util.GetFolderPath("ResTools", "output1", "generalOut", ""));
                    Assert.Equal("none", Util.GetFolderPath("ResTools", "output1", "missing", "none"));
                }
                finally
                {
                    FolderPathHelper.StoreFile = saved;
                }
            }
        }

        [Fact]
        public void IniFile_RoundTripsChineseKeys_AndReplacesOneValue()
        {
            using (var files = new TestFiles())
            {
                var path = Path.Combine(files.Root, "config.ini");
                var ini = new Ini.IniFile(path);
                ini.WriteValue("sex", "男", "0");
                ini.WriteValue("id", "文件夹", "12");
                ini.WriteValue("sex", "女", "1");
                ini.WriteValue("sex", "男", "5");

                var read = new Ini.IniFile(path);
                Assert.Equal("5", read.IniReadValue("sex", "男", ""));
                Assert.Equal("1", read.IniReadValue("sex", "女", ""));
                Assert.Equal("12", read.IniReadValue("id", "文件夹", ""));
                Assert.Equal("x", read.IniReadValue("id", "男", "x"));
                // The repeated 男 write replaced its value, leaving two section lines and three
                // keys.
                Assert.Equal(5, File.ReadAllLines(path).Length);
            }
        }
    }
}
