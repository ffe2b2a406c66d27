/*
 * Builds a hero folder with a config.ini of category, action, id and sex entries, then passes each
 * frame file to one copyFile through InitFileHolder. The tests check the fields the holder reads
 * and the folder and file names it generates for each category. Hold finishes writing the ini
 * before the first InitFileHolder call.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace WpfApp1.Tests
{
    /// <summary>
    /// Window1 开始打包: config.ini as btn_sure writes it, read by copyFile for each exported frame.
    /// </summary>
    public class CopyFileTests
    {
        private static copyFile Hold(TestFiles files, string sex, params string[] frames)
        {
            var root = files.Dir("hero");
            // The tests expect the id key 0, the sex and the action to come from this folder path,
            // hero/0/<sex>/attack, and to be looked up in the ini sections below.
            var folder = files.Dir("hero", "0", sex, "attack");
            var config = Path.Combine(root, "config.ini");
            var ini = new Ini.IniFile(config);
            ini.WriteValue("category", "type", "monster");
            ini.WriteValue("action", "stand", "0");
            ini.WriteValue("action", "attack", "2");
            ini.WriteValue("id", "0", "12");
            ini.WriteValue("sex", "男", "0");
            ini.WriteValue("sex", "女", "1");
            ini.WriteValue("div", "count", "1");
            var holder = new copyFile();
            for (var k = 0; k < frames.Length; k++)
            {
                var file = Path.Combine(folder, frames[k]);
                TestFiles.Picture(file, 2, 2, Color.Red);
                // Each call adds one file to the same holder and passes its index k in the frame
                // list.
                holder.InitFileHolder(root, folder, config, file, files.Dir("work"), k);
            }
            return holder;
        }

        [Fact]
        public void InitFileHolder_ReadsCategoryIdActionAndSex_AndMapsDirectionsAndFrames()
        {
            using (var files = new TestFiles())
            {
                var holder = Hold(files, "女", "attack_3_0007.png", "extra.png");

                Assert.Equal("monster", holder.category);
                Assert.Equal(12, holder.self_id);
                Assert.Equal("0", holder.self_key);
                Assert.Equal("2", holder.self_action);
                Assert.Equal(1, holder.default_sex);
                Assert.EndsWith("attack_3_0007.png", holder.file_list[3][7]);
                // A name that is not action_direction_frame goes to direction 0 at its position.
                Assert.EndsWith("extra.png", holder.file_list[0][1]);
                // The folder name is the category, the id padded to four digits, sex 1 from 女,
                // then action 2. The file name adds direction 3 and a four-digit frame number.
                Assert.Equal("monster_0012_1_2", holder.generate_folder_name(3));
                Assert.Equal("monster_0012_1_2_3_0000.png", holder.generate_filename(3, 0));
            }
        }

        [Fact]
        public void GenerateNames_FollowTheCategory()
        {
            using (var files = new TestFiles())
            {
                var holder = Hold(files, "男", "attack_3_0007.png");
                Assert.Equal(0, holder.default_sex);

                // sfx drops sex and action. Its folder name ends with the direction instead, and
                // its file name is that folder name plus the frame.
                holder.SetType("sfx");
                Assert.Equal("sfx_0012_3", holder.generate_folder_name(3));
                Assert.Equal("sfx_0012_3_0005.png", holder.generate_filename(3, 5));

                // mount_body keeps action 2 but no sex, so the direction leaves the folder name
                // and appears only in the file name.
                holder.SetType("mount_body");
                Assert.Equal("mount_body_0012_2", holder.generate_folder_name(3));
                Assert.Equal("mount_body_0012_2_3_0005.png", holder.generate_filename(3, 5));

                // A negative id yields no folder name at all.
                holder.self_id = -1;
                Assert.Null(holder.generate_folder_name(3));
            }
        }
    }
}
