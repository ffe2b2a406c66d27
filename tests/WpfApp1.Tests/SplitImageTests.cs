/*
 * Creates 16 numbered single-colour frames with Placements offsets and a config.json, then runs
 * splitImage.RunSplit into an output folder. The tests check which frame lands at each pack,
 * action, direction and frame path, and what offsets.txt holds. A frame's number can be read back
 * from its red channel, so each expected pixel value names the source frame. Variants turn on
 * gender support, the special tag, bmp input, black removal and a missing image_format. Others
 * check the failure strings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WpfApp1.Tests
{
    /// <summary>
    /// Window1 导出图片: config.json as btn_save_json writes it, then splitImage.RunSplit.
    /// </summary>
    public class SplitImageTests
    {
        // stand: start 0, 2 frames, skip 1, 2 directions; attack: start 6, 1 frame, 2 directions,
        // 使用偏移 否 (ignor_offset 1). A pack spans 8 frame numbers.
        private static readonly ActionsInfo[] Actions =
        {
            new ActionsInfo { start = "0", frame = "2", skip = "1", output = "stand", dir = "2" },
            new ActionsInfo { start = "6", frame = "1", skip = "0", output = "attack", dir = "2", ignor_offset = IgnoreOffsetEnum.是 }
        };

        /// <summary>
        /// Frames 0..15 whose red channel is ten times their number, each with a Placements
        /// offset of (n + 100, n + 200).
        /// </summary>
        private static string MakeFrames(TestFiles files, string ext, int gender, int special)
        {
            var input = files.Dir("hero");
            for (var n = 0; n < 16; n++)
            {
                // formatImageName gives six-digit names such as 000012, and the Placements files
                // share them.
                TestFiles.Picture(Path.Combine(input, Util.formatImageName(n) + ext), 4, 4, Color.FromArgb(255, n * 10, 0, 0));
                TestFiles.Placement(input, Util.formatImageName(n), n + 100, n + 200);
            }
            // Only gender_support and Special_tag vary between tests, and they come from the
            // parameters.
            var json = JsonConvert.SerializeObject(new JObject
            {
                { "gender_support", gender },
                { "Special_tag", special },
                { "image_format", 6 },
                { "start_img", 0 },
                { "type_combobox", 1 },
                { "actions", JArray.FromObject(Actions.ToList()) }
            }, Formatting.Indented);
            File.WriteAllText(Path.Combine(input, "config.json"), json);
            return input;
        }

        private static Dictionary<string, List<int>> Offsets(string outDir)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, List<int>>>(File.ReadAllText(Path.Combine(outDir, "offsets.txt")));
        }

        [Fact]
        public void RunSplit_SplitsPacksActionsAndDirections_AndKeepsOffsetsOfOffsetActionsOnly()
        {
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".png", 0, 0);
                // The fifth argument turns black removal on, and the last one gives the frame
                // extension.
                var result = new splitImage().RunSplit(input, files.Dir("out"), out var outDir, out var noTxt, false, ".png");

                Assert.Equal("执行成功", result);
                // The output folder is the chosen root plus the input folder's own name.
                Assert.Equal(Path.Combine(files.Root, "out", "hero"), outDir);
                // Pack 1 starts at 8: stand direction 1 frame 1 is 8 + 1 * 3 + 1 = 12.
                Assert.Equal(120, TestFiles.PixelOf(Path.Combine(outDir, "1", "stand", "stand_1_0001.png"), 0, 0).R);
                // For attack in pack 0, direction 1, the frame is 6 + 1 × (1 + 0) = 7, which gives
                // red 70.
                Assert.Equal(70, TestFiles.PixelOf(Path.Combine(outDir, "0", "attack", "attack_1_0000.png"), 0, 0).R);
                // Two directions of one frame each give exactly two files.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(outDir, "0", "attack")).Length);
                var offsets = Offsets(outDir);
                // Offsets are keyed pack#filename and hold the frame's Placements pair, so frame
                // 12 gives 112, 212.
                Assert.Equal(new List<int> { 112, 212 }, offsets["1#stand_1_0001.png"]);
                // attack ignores offsets, so none of its frames appears.
                Assert.DoesNotContain(offsets.Keys, k => k.Contains("attack"));
            }
        }

        [Fact]
        public void RunSplit_WithGenderSupport_AlternatesPacksBetweenMaleAndFemale()
        {
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".png", 1, 0);
                new splitImage().RunSplit(input, files.Dir("out"), out var outDir, out _, false, ".png");

                // Pack 0 goes under 男 and pack 1, which starts at frame 8, goes under 女. Both sit
                // in folder 0, and frame numbering restarts in each.
                Assert.Equal(0, TestFiles.PixelOf(Path.Combine(outDir, "0", "男", "stand", "stand_0_0000.png"), 0, 0).R);
                Assert.Equal(80, TestFiles.PixelOf(Path.Combine(outDir, "0", "女", "stand", "stand_0_0000.png"), 0, 0).R);
                var offsets = Offsets(outDir);
                // Keys gain a leading 0 or 1: frame 0 under 男 is keyed 0#0#, and frame 8 under 女
                // is keyed 1#0#.
                Assert.Equal(new List<int> { 100, 200 }, offsets["0#0#stand_0_0000.png"]);
                Assert.Equal(new List<int> { 108, 208 }, offsets["1#0#stand_0_0000.png"]);
            }
        }

        [Fact]
        public void RunSplit_WithSpecialTag_PutsEachActionUnderItsStart()
        {
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".png", 0, 1);
                new splitImage().RunSplit(input, files.Dir("out"), out var outDir, out _, false, ".png");

                // attack is stored under folder 6, its start, instead of a pack number, and its
                // frame 6 gives red 60.
                Assert.Equal(60, TestFiles.PixelOf(Path.Combine(outDir, "6", "attack", "attack_0_0000.png"), 0, 0).R);
                // Stand direction 1, frame 1 is frame 0 + 1 × 3 + 1 = 4, keyed with its start 0.
                Assert.Equal(new List<int> { 104, 204 }, Offsets(outDir)["0#stand_1_0001.png"]);
            }
        }

        [Fact]
        public void RunSplit_TurnsBmpFramesIntoPng()
        {
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".bmp", 0, 0);
                new splitImage().RunSplit(input, files.Dir("out"), out var outDir, out _, false, ".bmp");

                // BmpToPng joins folder and name with "\\", as on Windows.
                var png = Path.Combine(outDir, "1", "stand") + "\\" + "stand_1_0001.png";
                using (var image = Image.FromFile(png))
                {
                    // The file is checked by its real format, not just its extension.
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, image.RawFormat.Guid);
                }
                Assert.Equal(120, TestFiles.PixelOf(png, 0, 0).R);
            }
        }

        [Fact]
        public void RunSplit_WithBlackRemoval_MakesBlackFramesTransparent()
        {
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".png", 0, 0);
                new splitImage().RunSplit(input, files.Dir("out"), out var outDir, out _, true, ".png");

                // Frame 0 is pure black and turns transparent, while frame 1, with red 10, stays
                // opaque.
                Assert.Equal(0, TestFiles.PixelOf(Path.Combine(outDir, "0", "stand", "stand_0_0000.png"), 0, 0).A);
                Assert.Equal(255, TestFiles.PixelOf(Path.Combine(outDir, "0", "stand", "stand_0_0001.png"), 0, 0).A);
            }

            // Bmp frames come out as png, and only the file's own extension is changed.
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".bmp", 0, 0);
                new splitImage().RunSplit(input, files.Dir("out.bmp"), out var outDir, out _, true, ".bmp");

                Assert.Equal(0, TestFiles.PixelOf(Path.Combine(outDir, "0", "stand", "stand_0_0000.png"), 0, 0).A);
            }
        }

        [Fact]
        public void RunSplit_WithoutImageFormat_ReadsSixDigitFrames()
        {
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".png", 0, 0);
                var config = JObject.Parse(File.ReadAllText(Path.Combine(input, "config.json")));
                // Without image_format, the frames are still found under their six-digit names.
                config.Remove("image_format");
                File.WriteAllText(Path.Combine(input, "config.json"), config.ToString());
                new splitImage().RunSplit(input, files.Dir("out"), out var outDir, out _, false, ".png");

                Assert.Equal(120, TestFiles.PixelOf(Path.Combine(outDir, "1", "stand", "stand_1_0001.png"), 0, 0).R);
            }
        }

        [Fact]
        public void RunSplit_ReportsMissingFramesAndOffsetFiles()
        {
            using (var files = new TestFiles())
            {
                var input = MakeFrames(files, ".png", 0, 0);
                // Frame 12 and the Placements file of frame 1 go missing.
                File.Delete(Path.Combine(input, "000012.png"));
                File.Delete(Path.Combine(input, "Placements", "000001.txt"));
                var result = new splitImage().RunSplit(input, files.Dir("out"), out _, out var noTxt, false, ".png");

                Assert.Equal("执行失败，导入目录错误", result);
                // noTxt names the missing Placements file.
                Assert.Contains("000001.txt", noTxt);
            }
        }

        [Fact]
        public void RunSplit_WithoutConfigOrFrames_ReportsTheFailure()
        {
            using (var files = new TestFiles())
            {
                var input = files.Dir("empty");
                // A folder without config.json fails before anything else is read.
                Assert.Equal("执行失败，导入目录中没有config.json文件！", new splitImage().RunSplit(input, files.Dir("out"), out _, out _, false, ".png"));

                // A config with actions but no frames fails with the no-pictures message.
                File.WriteAllText(Path.Combine(input, "config.json"), JsonConvert.SerializeObject(new JObject { { "actions", JArray.FromObject(Actions.ToList()) } }));
                Assert.Equal("执行失败，文件夹中没有图片！", new splitImage().RunSplit(input, files.Dir("out"), out _, out _, false, ".png"));
            }
        }
    }
}
