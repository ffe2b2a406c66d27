/*
 * Splits a folder of numbered frame images into per-action output folders, as described by a
 * config.json in that folder. RunSplit resets the per-run state, reads the config into static
 * fields through the ReadJson methods, sizes the input with checkInputPathRes and then hands off
 * to splitByNormal or splitBySpecial, which both end in splitActions. splitActions works out each
 * frame's source number and copies or converts the file via safe_copyfile. When a Placements
 * folder exists, it also has handle_offset collect each frame's offset into newOffsetTxtDic, which
 * SaveOffsets writes as JSON at the end. Failures are reported through the result field and
 * missing offset files through NoTxtList, not by exceptions.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace WpfApp1
{
    class splitImage
    {
        /// <summary>
        /// Shape of config.json; the flag and number fields arrive as strings and are turned into
        /// bool or int by the ReadJson methods.
        /// </summary>
        public class Data
        {
            public string gender_support { get; set; }
            public string Special_tag { get; set; }
            public string image_format { get; set; }
            public int start_img { get; set; }
            public List<Action> actions { get; set; }
        }

        /// <summary>
        /// One action entry. All fields are strings that splitActions turns into numbers with
        /// int.Parse, so a non-numeric start, frame, skip, no_act_name or ignore_offset makes it
        /// throw; ReadJsonAction fills the optional ones first.
        /// </summary>
        public class Action
        {
            public string start { get; set; }
            public string frame { get; set; }
            public string skip { get; set; }
            public string output { get; set; }
            public string dir { get; set; }
            public string no_act_name { get; set; }
            /// <summary>
            /// The JSON key is spelled ignor_offset; this attribute binds that key to the property.
            /// </summary>
            [JsonProperty("ignor_offset")]
            public string ignore_offset { get; set; }
        }

        /// <summary>
        /// These static settings are overwritten from config.json by each RunSplit call and are
        /// shared by all instances of the class.
        /// </summary>
        public static List<Action> actions = new List<Action>();

        public static bool gender_support = false;

        public static bool Special_tag = false;

        /// <summary>
        /// Composite format that turns a frame number into an input file name, e.g. 123 with {0:D6}
        /// becomes 000123.
        /// </summary>
        public static string img_name_format = "{0:D6}";

        /// <summary>
        /// Number of the first image; splitByNormal subtracts it from the pack step and from the
        /// image count.
        /// </summary>
        public static int start_img_id = 0;

        public static string[] action_keys = { "start", "frame", "skip", "output" };

        /// <summary>
        /// Subfolder of the input holding one offset .txt per frame; its presence turns offset
        /// collection on.
        /// </summary>
        public static  string offset_dir_name = "Placements";

        /// <summary>
        /// Stays null through a successful run; safe_copyfile sets it to the failure text, and
        /// RunSplit replaces a null with the success text at the end.
        /// </summary>
        public string result;

        public static IConfiguration Configuration { get; set; }

        public static object JsonMapper { get; private set; }

        /// <summary>
        /// Offset file paths that handle_offset could not find, reset at the start of each
        /// RunSplit.
        /// </summary>
        public static List<string> NoTxtList = new List<string>();

        /// <summary>
        /// Only true routes frames through WipeBlackImage; null and false both take the copy or
        /// BMP-conversion path.
        /// </summary>
        private bool? isWipeBlack = null;

        /// <summary>
        /// Extension, dot included, appended to both the input and the output frame names.
        /// </summary>
        private string endName = ".png";

        /// <summary>
        /// Keyed by pack prefix, '#' and output file name; each value is an x,y pair read from an
        /// offset file.
        /// </summary>
        private Dictionary<string, List<int>> newOffsetTxtDic = new Dictionary<string, List<int>>();

        public void Main(string[] args)
        {
        }




        /// <summary>
        /// Returns a status text. Output goes under output_root in a folder named after the input
        /// folder; a dotted name such as "hero.v2" becomes "hero", because the last dot is treated
        /// as an extension.
        /// </summary>
        public string RunSplit(string input_path, string output_root, out string output_dir, out string noTxtStr, bool? _isWipeBlack, string _endName)
        {

            //获取路径最后文件夹的文件名
            string input_path_name = Path.GetFileNameWithoutExtension(input_path);

            // The output folder is created before config.json is checked, so a failed run can
            // still leave an empty folder behind.
            string output_path = Path.Combine(output_root, input_path_name);
            output_dir = output_path;
            isWipeBlack = _isWipeBlack;

            noTxtStr = string.Empty;
            // Per-run state is cleared here because the instance and the static lists can be
            // reused from one run to the next.
            NoTxtList = new List<string>();
            result = null;
            endName = _endName;
            newOffsetTxtDic = new Dictionary<string, List<int>>();
            Util.CreateDir(output_path);

            string config_path = System.IO.Path.Combine(input_path, "config.json");

            if (!File.Exists(config_path))
            {
                result = "执行失败，导入目录中没有config.json文件！";
                return result;
            }


            // Each reader opens and deserializes config.json on its own; they must run before
            // checkInputPathRes and the split, which read the static fields they set.
            actions = ReadJsonAction(config_path);
            gender_support = ReadJsonSupport(config_path);
            img_name_format = ReadJsonFormat(config_path);
            start_img_id = ReadJsonStart_img(config_path);
            Special_tag = ReadJsonSpecial(config_path);

            // This is the highest image number plus one, so files 000000 to 000207 give 208 even
            // if some numbers in between are absent.
            int png_count = checkInputPathRes(input_path);
            if (png_count <= 0)
            {
                result = "执行失败，文件夹中没有图片！";
                return result;
            }

            bool offset_support = false;
            if (Directory.Exists(Path.Combine(input_path, offset_dir_name)))
            {
                offset_support = true;
            }

            Console.WriteLine("is_split_by_normal ==== " + Special_tag.ToString());

            //区分带小崽子和不带小崽子的PNG图片
            if (Special_tag == false)
            {
                //不带小崽子
                splitByNormal(actions, input_path, output_path, offset_support, png_count);
            }
            else
            {
                //带小崽子
                splitBySpecial(actions, input_path, output_path, offset_support);
            }

            // Offsets are saved only after every action has run, since handle_offset fills
            // newOffsetTxtDic frame by frame.
            if (offset_support)
            {
                SaveOffsets(Path.Combine(output_path, "offsets.txt"));
            }

            if (NoTxtList.Count > 0)
            {
                // Joins the missing paths one per line, each followed by a newline.
                noTxtStr = NoTxtList.Aggregate("", (current, txtStr) => current + txtStr + "\n");
            }
            // A frame that safe_copyfile could not find has already set the failure.
            if (result == null) result = "执行成功";
            return result;
        }

        private void SaveOffsets(string file_path)
        {
            // With no collected offsets nothing is written, so an offsets.txt left from an earlier
            // run stays in place.
            if (newOffsetTxtDic.Count == 0)
            {
                return;
            }
            using (FileStream fs = new FileStream(file_path, FileMode.Create, FileAccess.ReadWrite))
            {
                StreamWriter sw = new StreamWriter(fs);
                // Serializes to an indented JSON object such as {"0#attack_2_0003.png": [12,
                // -30]}; FileMode.Create replaces any earlier file.
                string jsonString = JsonConvert.SerializeObject(newOffsetTxtDic, Formatting.Indented);
                sw.WriteLine(jsonString);

                sw.Close();
                fs.Dispose();
                fs.Close();
            }
        }

        public void safe_copyfile(string file_input_path, string file_output_path)
        {

            // A missing source marks the whole run failed but returns quietly, so the loop in
            // splitActions goes on with the next frame.
            if (!File.Exists(file_input_path))
            {
                result = "执行失败，导入目录错误";
                return;
            }
            if (isWipeBlack == true)
            {
                ImageLibraries.WipeBlackImage(file_input_path, file_output_path);
            }
            else
            {
                // Only the source extension is checked: a BMP is converted and written into the
                // output folder under the output name without its extension, while any other file
                // is copied over an existing one.
                if (file_input_path.ToLower().EndsWith("bmp"))
                {
                    string name = Path.GetFileNameWithoutExtension(file_output_path);

                    string folder = Path.GetDirectoryName(file_output_path);

                    ImageLibraries.BmpToPng(file_input_path, folder, name);
                }
                else
                {
                    File.Copy(file_input_path, file_output_path, true);
                }
            }

        }

        /// <summary>
        /// Finds the bounding box of all pixels with non-zero alpha and merges it into a running
        /// box: width and height keep the larger value, the offsets the smaller. Example: visible
        /// pixels at x 30 to 150, with incoming offset 480 and width 0, give offsetX 30 and width
        /// 120. An image with no visible pixel leaves left and top at 480 and a negative span,
        /// which the min and max with the incoming values absorb.
        /// </summary>
        public static void GetPngSize(System.Drawing.Image img, int minoffsetX, int minoffsetY, int maxwidth, int maxheight,
            out int width, out int height, out int offsetX, out int offsetY)
        {
            Bitmap bm = new Bitmap(img);

            int top = 480;
            int left = 480;
            int bottom = 0;
            int right = 0;

            for (int i = 0; i < img.Height; i++)
            {
                for (int j = 0; j < img.Width; j++)
                {
                    if (bm.GetPixel(j, i).A != 0)
                    {
                        left = j <= left ? j : left;
                        top = i <= top ? i : top;
                        right = j >= right ? j : right;
                        bottom = i >= bottom ? i : bottom;
                    }


                }
            }
            //释放资源

            bm.Dispose();
            // The caller's image is disposed here, so it must not be used after this call.
            img.Dispose();

            //将找到的 left,top,right,bottom 输出  
            width = maxwidth > right - left ? maxwidth : right - left;
            height = maxheight > bottom - top ? maxheight : bottom - top;
            offsetX = minoffsetX < left ? minoffsetX : left;
            offsetY = minoffsetY < top ? minoffsetY : top;


        }

        /// <summary>
        /// Crops the file in place to the rectangle at offsetX,offsetY of the given size and saves
        /// the result as PNG over the original.
        /// </summary>
        public void CaptureImage(string fromImagePath, int offsetX, int offsetY, int width, int height)
        {
            System.Drawing.Image fromImage = System.Drawing.Image.FromFile(fromImagePath);

            Bitmap bmp = new Bitmap(width, height);

            Graphics gp = System.Drawing.Graphics.FromImage(bmp);

            gp.Clear(Color.Transparent);

            // Draws the source region at the top-left of the new bitmap; parts of the rectangle
            // beyond the source stay transparent from the Clear.
            gp.DrawImage(fromImage, 0, 0, new Rectangle(offsetX, offsetY, width, height), GraphicsUnit.Pixel);

            bmp.MakeTransparent(Color.Transparent);

            // The source is disposed before the delete because Image.FromFile keeps the file
            // locked until then.
            fromImage.Dispose();
            File.Delete(fromImagePath);
            bmp.Save(fromImagePath, System.Drawing.Imaging.ImageFormat.Png);

            gp.Dispose();
            bmp.Dispose();

        }

        /// <summary>
        /// Makes two passes over every PNG in the folder: the first grows one shared bounding box
        /// across all frames through GetPngSize, and the second crops each file to that box, so all
        /// frames end up the same size and keep their relative alignment.
        /// </summary>
        private void create_png(string path)
        {
            int width = 0;
            int height = 0;
            // Offsets start at 480 and sizes at 0 so that the first image's box replaces them
            // through GetPngSize's min and max.
            int offsetX = 480;
            int offsetY = 480;

            DirectoryInfo path_info = new DirectoryInfo(path);
            //创建文件对象数组，使用文件对象GetFiles方法返回 一个文件对象数组  
            FileInfo[] file_list = path_info.GetFiles("*.png");
            System.Console.WriteLine("path ----------------- " + path);

            foreach (FileInfo fileInfo in file_list)
            {
                using (FileStream imgStream = new FileStream(fileInfo.FullName, FileMode.Open))
                {
                    GetPngSize(System.Drawing.Image.FromStream(imgStream), offsetX, offsetY, width, height, out width, out height, out offsetX, out offsetY);
                    imgStream.Close();
                }
            }
            System.Console.WriteLine("offsetX, offsetY,width, height = " + offsetX.ToString() + " " + offsetY.ToString() + " " + width.ToString() + " " + height.ToString());


            foreach (FileInfo fileInfo in file_list)
            {
                CaptureImage(fileInfo.FullName, offsetX, offsetY, width, height);
            }
        }

        /// <summary>
        /// begin_frame is the number of the first image of the current pack, and u_pack_idx is the
        /// prefix for offset keys; an empty prefix makes each action use its own start value
        /// instead.
        /// </summary>
        public void splitActions(List<Action> actions, string input_path, string pack_output_path, bool offset_support, int begin_frame, 
            string u_pack_idx)
        {
            foreach (Action act in actions)
            {

                int start = int.Parse(act.start);
                int frame = int.Parse(act.frame);
                int skip = int.Parse(act.skip);

                // Quotes around the output name are stripped before it is used as a folder and
                // file name.
                string action_name = act.output.Trim(new Char[] { '\"' });

                string output_path = Path.Combine(pack_output_path, action_name);

                // In special mode the folders are grouped by the action's start number, e.g.
                // out/120/attack.
                if (Special_tag)
                {
                    output_path = System.IO.Path.Combine(Path.Combine(pack_output_path, start.ToString()), action_name);
                }

                safe_mkdir(output_path);

                // Eight directions unless the config gives dir.
                int dir = 8;
                if (act.dir.Length > 0)
                {
                    dir = int.Parse(act.dir);
                }

                // Default names read action_direction_frame, e.g. attack_2_0003.png; with
                // no_act_name set to 1 the direction and the four-digit frame run together, giving
                // 20003.png.
                string action_format = "{0}_{1:G}_{2:D4}" + endName;
                bool is_no_act_name = false;
                if (int.Parse(act.no_act_name) == 1)
                {
                    action_format = "{0:G}{1:D4}" + endName;
                    is_no_act_name = true;
                }

                bool is_ignore_offset = false;
                if (int.Parse(act.ignore_offset) == 1)
                {
                    is_ignore_offset = true;
                }

                for (int d = 0; d < dir; d++)
                {
                    for (int f = 0; f < frame; f++)
                    {
                        // Each direction holds frame used images followed by skip unused ones.
                        // Example: begin_frame 104, start 0, frame 6, skip 2, d 2, f 3 gives 104 +
                        // 16 + 3 = 123, read as 000123.png under {0:D6}.
                        int real_frame = begin_frame + start + d * (frame + skip) + f;
                        string png_format_name = string.Format(img_name_format + endName, real_frame);
                        string action_file_name;
                        if (is_no_act_name)
                        {
                            action_file_name = string.Format(action_format, d, f);
                        }
                        else
                        {
                            action_file_name = string.Format(action_format, action_name, d, f);
                        }
                        string output_full_path = Path.Combine(output_path, action_file_name);
                        string png_full_path = Path.Combine(input_path, png_format_name);
                        string offset_file_path = "";
                        //完成文件夹拷贝
                        safe_copyfile(png_full_path, output_full_path);

                        // Frames of an action with ignore_offset set to 1 are copied but get no
                        // offset entry.
                        if (offset_support && !is_ignore_offset)
                        {
                            string offset_file = string.Format(img_name_format + ".txt", real_frame);
                            offset_file_path = Path.Combine(input_path, offset_dir_name, offset_file);
                            string u_pack_real_idx = u_pack_idx;
                            if (string.IsNullOrEmpty(u_pack_idx))
                            {
                                u_pack_real_idx = start.ToString();
                            }
                            handle_offset(output_full_path, offset_file_path, u_pack_real_idx);
                        }

                    }

                }


            }

        }

        private void handle_offset(string png_path, string offset_file_path, string u_pack_idx)
        {
            if (!File.Exists(offset_file_path))
            {
                // The missing path is kept for the report instead of failing the run.
                NoTxtList.Add(offset_file_path);
                return;
            }
            string[] offset_list = File.ReadAllText(offset_file_path, Encoding.Default)
                .Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (offset_list.Length >= 2)
            {
                /*
                    no #skip# offsets排序 # fileName # 0,0
                    with #skip# offsets排序
                 */
                string png_name = Path.GetFileNameWithoutExtension(png_path);
                string key = u_pack_idx + "#" + png_name + ".png";
                List<int> s;
                if (!newOffsetTxtDic.TryGetValue(key, out s))
                {
                    int off_x;
                    int off_y;
                    if (int.TryParse(offset_list[0], out off_x) && int.TryParse(offset_list[1], out off_y))
                    {
                        newOffsetTxtDic.Add(key, new List<int> { off_x, off_y });
                    }
                }
            }
        }

        /// <summary>
        /// Treats the images as repeating packs that each hold every action once, and runs
        /// splitActions once per pack with that pack's first image number.
        /// </summary>
        public void splitByNormal(List<Action> actions, string input_path, string output_path, bool offset_support, int png_count)
        {
            /*
                anim countAnimation name="stand"
                anim1 countAnimation name="attack"
             */
            int act_count = actions.Count;
            Console.WriteLine("png_count ==== " + png_count.ToString());
            // The pack length comes from the last action alone, so the last action must be the one
            // ending latest in the pack.
            Action act = actions[act_count - 1];

            int dir = 8;
            if (act.dir.Length > 0)
            {
                dir = int.Parse(act.dir);
            }
            // Example: a last action with start 40, frame 6, skip 2 and 8 directions gives 40 + 8
            // * 8 = 104 images per pack.
            int anim_step = int.Parse(act.start) + (int.Parse(act.frame) + int.Parse(act.skip)) * dir;
            // A step equal to start_img_id would make the division below divide by zero; returning
            // here leaves the run with no output and result still null.
            if (anim_step - start_img_id == 0) return;
            Console.WriteLine("anim_step === " + anim_step.ToString());

            if (png_count > start_img_id)
            {
                png_count -= start_img_id;
            }
            // With start_img_id 0, 208 images make 2 packs and 210 make 3; frames of a partial
            // last pack that have no file take the missing-file branch of safe_copyfile.
            int pack_count = (int)Math.Ceiling(png_count * 1.0 / (anim_step - start_img_id));
            Console.WriteLine("pack_count ==== " + pack_count.ToString());
            for (int i = 0; i < pack_count; i++)
            {
                //每一帧多少
                int begin_frame = i * (anim_step - start_img_id);
                Console.WriteLine("begin_frame ==== " + begin_frame.ToString());

                if (gender_support)
                {
                    /*
                        将生成出来的Png分成真身PNG和女身PNG
                     */
                    string pack_path = Path.Combine(output_path, (i / 2).ToString());
                    safe_mkdir(pack_path);
                    string man_full_path = Path.Combine(pack_path, "男");
                    safe_mkdir(man_full_path);
                    string women_full_path = Path.Combine(pack_path, "女");
                    safe_mkdir(women_full_path);

                    if (i % 2 == 0)
                    {
                        splitActions(actions, input_path, man_full_path, offset_support, begin_frame, string.Format("{0}#{1}", i % 2, i / 2));
                    }
                    else
                    {
                        splitActions(actions, input_path, women_full_path, offset_support, begin_frame, string.Format("{0}#{1}", i % 2, i / 2));
                    }
                }
                else
                {
                    string pack_path = Path.Combine(output_path, i.ToString());
                    safe_mkdir(pack_path);

                    splitActions(actions, input_path, pack_path, offset_support, begin_frame, i.ToString());
                }
            }
        }


        /// <summary>
        /// Runs the actions once from image 0 with no pack prefix, so each offset key uses the
        /// action's start number instead.
        /// </summary>
        public void splitBySpecial(List<Action> actions, string input_path, string output_path, bool offset_support)
        {
            int begin_frame = 0;
            Console.WriteLine("actions.Count === " + actions.Count.ToString());
            splitActions(actions, input_path, output_path, offset_support, begin_frame, "");
        }

        public void safe_mkdir(string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }


        /// <summary>
        /// Defaults the optional fields so splitActions can call Length and int.Parse on them: an
        /// empty dir means eight directions, and no_act_name and ignore_offset default to 0, which
        /// is off. A config with no actions array throws when Count is read.
        /// </summary>
        public static List<Action> ReadJsonAction(string path)
        {
            StreamReader sr = System.IO.File.OpenText(path);
            string jsonData = sr.ReadToEnd();
            sr.Close();
            var animData = JsonConvert.DeserializeObject<Data>(jsonData);

            for (int i = 0; i < animData.actions.Count; i++)
            {
                if (animData.actions[i].dir == null)
                {
                    animData.actions[i].dir = "";
                }
                if (animData.actions[i].no_act_name == null)
                {
                    animData.actions[i].no_act_name = "0";
                }
                if (animData.actions[i].ignore_offset == null)
                {
                    animData.actions[i].ignore_offset = "0";
                }
            }

            return animData.actions;
        }


        /// <summary>
        /// Keeps only the digits of image_format as the zero-padded width, so "%04d" and "D4" both
        /// give {0:D4}; a non-empty value without digits gives {0:G}, plain numbers with no
        /// padding.
        /// </summary>
        public static string ReadJsonFormat(string path)
        {
            StreamReader sr = System.IO.File.OpenText(path);
            string jsonData = sr.ReadToEnd();
            sr.Close();
            var animData = JsonConvert.DeserializeObject<Data>(jsonData);
            if (animData.image_format != null)
            {
                if (animData.image_format.Length > 0)
                {
                    string digits = Regex.Replace(animData.image_format, "[^0-9]+", "");
                    if (digits.Length == 0)
                    {
                        return "{0:G}";
                    }
                    int width = int.Parse(digits);
                    return "{0:D" + width.ToString() + "}";
                }
                else
                {
                    return "{0:D6}";
                }

            }
            else
            {
                // A missing or empty image_format keeps the six-digit names that btn_save_json
                // writes.
                return "{0:D6}";
            }
        }


        /// <summary>
        /// A missing start_img deserializes to 0 and is returned unchanged; any other value is
        /// rebuilt from the digits of its decimal text.
        /// </summary>
        public static int ReadJsonStart_img(string path)
        {
            StreamReader sr = System.IO.File.OpenText(path);
            string jsonData = sr.ReadToEnd();
            sr.Close();
            var animData = JsonConvert.DeserializeObject<Data>(jsonData);
            if (animData.start_img != 0)
            {
                if (animData.start_img.ToString().Length > 0)
                {
                    string digits = Regex.Replace(animData.start_img.ToString(), "[^0-9]+", "");
                    if (digits.Length == 0)
                    {
                        return 0;
                    }
                    else
                    {
                        return int.Parse(digits);
                    }
                }
                else
                {
                    return animData.start_img;
                }
            }
            else
            {
                return animData.start_img;
            }
        }


        /// <summary>
        /// gender_support is on only when its text parses to 1; a missing value is off, and
        /// non-numeric text makes int.Parse throw.
        /// </summary>
        public static bool ReadJsonSupport(string path)
        {
            StreamReader sr = System.IO.File.OpenText(path);
            string jsonData = sr.ReadToEnd();
            sr.Close();
            var animData = JsonConvert.DeserializeObject<Data>(jsonData);

            if (animData.gender_support != null)
            {
                if (int.Parse(animData.gender_support) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The same rule applies to Special_tag, which makes RunSplit choose splitBySpecial over
        /// splitByNormal.
        /// </summary>
        public static bool ReadJsonSpecial(string path)
        {
            StreamReader sr = System.IO.File.OpenText(path);
            string jsonData = sr.ReadToEnd();
            sr.Close();
            var animData = JsonConvert.DeserializeObject<Data>(jsonData);

            if (animData.Special_tag != null)
            {
                if (int.Parse(animData.Special_tag) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Searches subfolders too, counting both .png and .bmp files. With no numbered image the
        /// result is 0.
        /// </summary>
        public int checkInputPathRes(string input_path)
        {
            // Starting at -1 makes the result 0 when no file name parses as an integer; a name
            // such as 000123 parses to 123.
            var rv = -1;
            foreach (var imgFile in Directory.GetFiles(input_path, "*.*", SearchOption.AllDirectories)
                .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".bmp")))
            {
                if (int.TryParse(Path.GetFileNameWithoutExtension(imgFile), out var imgIndex))
                {
                    if (imgIndex > rv)
                    {
                        rv = imgIndex;
                    }
                }
            }
            return rv + 1;
        }
    }
}
