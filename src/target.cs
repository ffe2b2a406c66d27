/*
 * Copies every PNG folder below an input root into a fresh work folder, renaming the images from
 * ini settings and the folder path, and can spread each folder over several numbered part folders.
 * Transformers.run recreates the work folder, collects the PNG folders with traversal_nodes, and
 * gives each folder one copyFile. InitFileHolder is called once per PNG to read the ini and the
 * path and to file the image by direction and frame; transfer then copies what was collected.
 * transfer adds to a run-wide map from new image name to source key and to a list of split lines,
 * which SaveConfigs writes after runPack lists the work folders that received images.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace WpfApp1
{
    class Transformers 
    {
        public static string __workspace__ = "__tmp_for_texture__";
        public static string __workspace_res__ = "__res__";
        /// <summary>
        /// Set by make_workspace to output_path/__tmp_for_texture__ and its __res__ subfolder,
        /// which is where transfer writes.
        /// </summary>
        public static string workspace;
        public static string workspace_res;
        public static string root;
        public static string input_config;

        /// <summary>
        /// Holds one entry for each PNG found by traversal_nodes, so a folder appears once per
        /// image until Distinct is applied.
        /// </summary>
        public List<string> Path_List = new List<string>();

        public List<string> Work_List = new List<string>();

        public int file_index = 0;

        Dictionary<string, string> newToOldDic;
        private static readonly CancellationTokenSource cts = new CancellationTokenSource();

        public Dictionary<string, string> run(string input_path, string output_path, string config_path, int dif_count, out List<string> path_list)
        {
            if(!Directory.Exists(output_path))
            {
                Directory.CreateDirectory(output_path);
            }


            input_config = config_path;
            root = input_path;
            make_workspace(output_path);

            traversal_nodes(input_path);

            newToOldDic = new Dictionary<string, string>();
            var lstDistPath = Path_List.Distinct();
            List<string> listConfig = new List<string>();
            foreach(var path in lstDistPath)
            {
                int k = 0;
                // One holder per folder. Every PNG in the folder goes through InitFileHolder, with
                // k numbering the PNGs 0, 1, 2… in listing order; dump_file uses that number as
                // the frame for names it cannot parse.
                copyFile holder = new copyFile();
                DirectoryInfo folder = new DirectoryInfo(path);
                // Only this folder's own files are read, since its subfolders are separate entries
                // of Path_List.
                foreach (FileInfo file in folder.GetFiles("*.*"))
                {
                    if (Path.GetExtension(file.FullName).ToLower().CompareTo(".png") == 0)
                    {
                        holder.InitFileHolder(root, path, input_config, file.FullName, workspace_res, k);
                           //每个文件路径
                         k++;
                    }
                }

                // listConfig and newToOldDic are shared by all folders and collect across the
                // whole run.
                holder.transfer(workspace_res, dif_count, listConfig, newToOldDic,root);
               
            }
            // runPack reuses Path_List, so it runs only after every source folder has been
            // handled.
            path_list = runPack(output_path);
            SaveConfigs(output_path, listConfig);
            return newToOldDic;
        }

        private void SaveConfigs(string output_path, List<string> outConfigList)
        {
            // With no lines no file is written, and an older split list is removed.
            var lstConfig = outConfigList.Distinct();

            if(lstConfig.Count()==0)
            {
                File.Delete(Path.Combine(output_path, "ModelAtlasSplitConfigs.txt"));
                return;
            }

            // FileMode.Create replaces an existing list, and each distinct entry is written on its
            // own line.
            FileStream fs = new FileStream(Path.Combine(output_path, "ModelAtlasSplitConfigs.txt"), FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);

            foreach(var line in lstConfig)
            {
                sw.WriteLine(line);
                sw.Flush();
            }

           

            sw.Close();
            fs.Close();



        }



        /// <summary>
        /// Deletes the work folder tree, including every copy under workspace_res.
        /// </summary>
        public void cleanup()
        {
            if (Directory.Exists(workspace))
            {
                Directory.Delete(workspace, true);
            }
        }




        public List<string> runPack(string output_path)
        {
            // Path_List still holds the source folders from run, so it is emptied before the work
            // folder is walked. The result lists each generated folder that holds a PNG, once.
            Path_List.Clear();
            traversal_nodes(workspace_res);
            return Path_List.Distinct().ToList();
        }



        public void make_workspace(string output_path)
        {
            workspace = Path.Combine(output_path, __workspace__);
            workspace_res = Path.Combine(workspace, __workspace_res__);

            // Any earlier work folder is deleted with its contents, so only this run's copies are
            // found later.
            if (Directory.Exists(workspace))
            {
                Directory.Delete(workspace, true);
            }
            Directory.CreateDirectory(workspace);
            Directory.CreateDirectory(workspace_res);
        }

        //递归出所有子文件夹
        public void traversal_nodes(string path)
        {
            DirectoryInfo folder = new DirectoryInfo(path);
            try
            {
                // Subfolders are walked before this folder's own files. The folder is added once
                // for each PNG, and the extension is matched without regard to case.
                foreach (DirectoryInfo i in folder.GetDirectories())
                {
                    traversal_nodes(i.FullName);
                }
                foreach (FileInfo file in folder.GetFiles())
                {
                    //遍历所有文件
                    if (Path.GetExtension(file.FullName).ToLower().CompareTo(".png") == 0)
                    {
                        Path_List.Add(path);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, for example on a folder that cannot be listed, shows a message box
                // and skips the rest of that folder. The walk then goes on with the folder's
                // siblings.
                System.Windows.MessageBox.Show("错误："+ex.Message);
            }
            
        }

 



    }

    /// <summary>
    /// Gathers one source folder's PNGs by direction and frame and copies them under names built
    /// from category, id, sex and action. Its state is filled by repeated InitFileHolder calls and
    /// read by transfer.
    /// </summary>
    class copyFile
    {

        //标识路径上一级文件夹

        public string self_root;

        //保存文件夹下的图片 路径格式 [self_root]/[category]_[id]/[type]_[direction]_[frame]
        public List<string> self_node;

        /// <summary>
        /// Read from the ini [sex] section for a path segment containing 男 or 女. It becomes 0 when
        /// the value is not a number.
        /// </summary>
        public int default_sex;

        // ui 界面标识
        public string action_name = "";

        // a 动作
        public string self_action = "";

        /// <summary>
        /// Replaced by the ini value on every InitFileHolder call.
        /// </summary>
        public string category = "monster";

        public void SetType(string type)
        {
            category = type;
        }

        /// <summary>
        /// Codes written as the first field of split lines. Categories not listed, such as "aaa",
        /// have no code, so transfer writes no split line for them.
        /// </summary>
        public Dictionary<string, int> TypeDirectory = new Dictionary<string, int>() {
              { "player", 1},//1
              { "monster", 2},//2
              { "npc", 3},//3
              { "sfx", 4},//4
              { "weapon", 6},//6
              { "shield", 7},//7
              { "wings", 8},//8
              { "hair", 9}//9
            };

        /// <summary>
        /// Maps each direction to a map of frame index to source PNG path, and is filled by append.
        /// </summary>
        public Dictionary<int, Dictionary<int, string>> file_list = new Dictionary<int, Dictionary<int, string>>();

        /// <summary>
        /// Stays -1 until the first path segment has an integer under the ini [id] section. While
        /// it is -1, generate_folder_name and generate_filename return null, and transfer copies
        /// nothing.
        /// </summary>
        public int self_id = -1;

        /// <summary>
        /// The [id] key that produced self_id. It forms the middle of each newToOldDic value.
        /// </summary>
        public string self_key = string.Empty;

        /// <summary>
        /// Maps a filename to the MD5 of its copied file, and is filled by on_copyfile.
        /// </summary>
        public Dictionary<string, string> framename_map_copyfile = new Dictionary<string, string>();

        //root 根目录
        //path 路径
        //config 存放metadata目录下metadata.ini的路径作为一个key-pair存储
        //file carrier路径
        //workspace 提供暂时存储资源的workspace
        //pngcount 对原始文件排序的标识
        public void InitFileHolder(string root, string path, string config, string file, string workspace, int pngcount)
        {
            // The ini is read again on each call. self_action is cleared first so that dump_path
            // works out the action afresh from this folder's path.
            Ini.IniFile metadata = new Ini.IniFile(config);
            category = metadata.IniReadValue("category", "type", "");
            self_action = "";//默认动作 A
            self_root = root; //根路径workspace

            //split_path 用于拆分path 按照root 分割
            //path: [root]/[id]/[category]_[fid]/[act]_[dir]_[frame]
            //这边直接去掉root后获得path: [id]/[category]_[fid]/[act]_[dir]_[frame]
            //然后拆分并赋值给self_node数组
            //self_root 整个模型制作后的模型文件夹
            self_node = split_path(path, root);
            // dump_path removes segments from its list, so it gets a copy and self_node keeps the
            // id segment in front.
            List<string> copylist = new List<string>();
            self_node.ForEach(i => {
                copylist.Add(i);
            });
            //ini文件 [action] 里面存放A-Z，在node里面的数据就是没有定义在ini的action
            dump_path(copylist, config);

            //ini文件 [id] 存放资源id
            if (self_node.Count > 0 && self_node[0].Length > 0)
            {
                if (self_node.Count > 0)
                {
                    // The first segment is the id key. It is dropped from self_node even when the
                    // ini has no number for it, so self_node[0] below is the next segment.
                    string inikey = self_node[0];
                    self_node.RemoveAt(0);
                    int value = 0;
                    //因为path第一节点是[id] 暂时定义为self_key是资源id的key
                    if (int.TryParse(metadata.IniReadValue("id", inikey, ""), out value))
                    {
                        self_id = value;
                        self_key = inikey;
                    }
                }
                else
                {
                    self_id = -1;
                }
            }

            if (self_node.Count > 0)
            {
                //如果第二层级出现‘男’的字样
                if (self_node[0].Contains("男"))
                {
                    string keysex = "男";
                    //设置默认值
                    int.TryParse(metadata.IniReadValue("sex", keysex, ""), out default_sex);
                }
                // This check runs after the 男 check, so a segment holding both characters takes
                // its value from the 女 entry.
                if (self_node[0].Contains("女"))
                {
                    string keysex = "女";
                    //设置默认值
                    int.TryParse(metadata.IniReadValue("sex", keysex, ""), out default_sex);
                }
            }


            // append runs only after self_action is set, because it files nothing while the action
            // is empty.
            append(file, pngcount);
        }

        //判断字符串是否为纯数字
        bool IsNumeric(string number)
        {
            // int.Parse throws on null, on text that is not an integer and on values beyond int
            // range. So "12" gives true, while "1.5" and "99999999999" give false.
            try
            {
                int.Parse(number);
                return true;
            }
            catch
            {
                return false;
            }
        }

        //执行文件打包
        //workspace:workspace_res
        //dif_count 分图数量
        /* 
         * 打包操作
         */
        public void transfer(string workspace, int dif_count, List<string> outConfigList, Dictionary<string, string> newToOldDic, string inPath)
        {
            try
            {
                //不符合黑盒打包标准
                if (self_action.Length == 0)
                {
                    return;
                }

                //目前打到几个qpng
                double fileCount = 0;
                // fileCount runs over every direction, so the parts share the folder's total file
                // count.
                double totalCount = file_list.Values.Sum(d => d.Count);

                //file_list 是所有node中的dir的文件路径集合
                foreach (int i in file_list.Keys)
                {
                    // k restarts at 0 for each direction and becomes the frame number in the new
                    // name. Copies are therefore numbered 0, 1, 2… in the order fileDic yields
                    // them, not by their source frame numbers.
                    int k = 0;
                    Dictionary<int, string> fileDic = file_list[i];
                    //生成文件夹名
                    string folder_name = generate_folder_name(i);

                    // Split config lines are written only when an id is known, the category has a
                    // code and more than one part is requested. An example line is "4,12,0,2,3"
                    // for type, id, sex, direction or action, and parts.
                    if (self_id != -1 && dif_count > 1 && TypeDirectory.ContainsKey(category))
                    {
                        int mytype = GetTypeNum(category);
                        // dif_count is always above 1 here, so the part count is always appended.
                        string diffstr = dif_count != 1 ? "," + dif_count : "";
                        if (category == "sfx")//特效，dir有几个就有几个
                        {
                            // This loop runs again for every direction. SaveConfigs' Distinct
                            // leaves one line per direction, numbered as its folder.
                            foreach (int ii in file_list.Keys)
                            {
                                outConfigList.Add(string.Format("{0},{1},{2},{3}{4}",mytype,self_id, default_sex,ii, diffstr));
                            }
                        }
                        else
                        {
                            outConfigList.Add(string.Format("{0},{1},{2},{3}{4}",mytype, self_id, default_sex, self_action, diffstr));
                        }
                    }

                    // Part folder names are the folder name with _0 to _(dif_count-1) appended.
                    // For two parts these are monster_0012_0_A_0 and monster_0012_0_A_1.
                    List<string> difFolderN = new List<string>();
                    if (dif_count > 1)
                    {
                        for (int i1 = 0; i1 < dif_count; i1++)
                        {
                            difFolderN.Add(GetDifFileName(folder_name, i1));
                        }
                    }


                    
                    if (folder_name != null)
                    {
                        string dst_folder = Path.Combine(workspace, folder_name);
                        List<string> difFolder = new List<string>();
                        if (dif_count > 1)
                        {
                            for (int i1 = 0; i1 < dif_count; i1++)
                            {
                                string dst_folder1 = Path.Combine(workspace, difFolderN[i1]);
                                difFolder.Add(dst_folder1);
                                if (!Directory.Exists(dst_folder1))
                                {
                                    Directory.CreateDirectory(dst_folder1); //我怕他会访问不到这个文件夹，所以这里你这里先建立一个临时的文件夹
                                }
                            }
                        }
                        else
                        {
                            if (!Directory.Exists(dst_folder)) //判断这个文件夹存不存在
                            {
                                Directory.CreateDirectory(dst_folder); //我怕他会访问不到这个文件夹，所以这里你这里先建立一个临时的文件夹
                            }
                        }




                       
                        //纯数字命名的图片
                        //获取qpng每个要拆分的个数
                        double qCount = totalCount / dif_count;
                        //获取qpng每个要拆分的个数
                        double qLength = Math.Ceiling(qCount);

                        //获取第几个qpng
                        int curQPng = 0;
                        // Running width and height sums of the sfx images measured for the current
                        // part. These sums and curQPng restart for each direction, while fileCount
                        // does not.
                        int curWidth = 0;
                        int curHeight = 0;

                        foreach (int frame in fileDic.Keys) 
                        {
                            string image_name = generate_filename(i, k);
                            if (image_name != null)
                            {
                                //QPng拆分每种图片个数
                                string startPath;

                                //获取特效取图片分布
                                if (dif_count > 1)
                                {
                                    if (category == "sfx")
                                    {
                                        // For sfx, the part computed from fileCount is adjusted by
                                        // image size. Images are measured except when fileCount+1
                                        // is a multiple of qLength or equals this direction's file
                                        // count; those images go straight to the computed part.
                                        int difIndex = (int)Math.Floor(fileCount / qCount);

                                        if (((fileCount + 1) % qLength != 0) && fileDic.Keys.Count != fileCount + 1)
                                        {
                                            using Image sImage = Image.FromFile(fileDic[frame]);
                                            if (curQPng == difIndex)
                                            {

                                                curWidth += sImage.Width;
                                                curHeight += sImage.Height;

                                            }
                                            else
                                            {
                                                // On entering a new part, this one image goes to the
                                                // previous part instead if that part's summed width
                                                // and height are both under 1024. curQPng already
                                                // points at the new part, so the next image stays in
                                                // the new part.
                                                curQPng = difIndex;
                                                if ((curWidth < 1024) && (curHeight < 1024) && (difIndex > 0))
                                                {
                                                    difIndex -= 1;
                                                }
                                                curWidth = sImage.Width;
                                                curHeight = sImage.Height;
                                            }
                                        }

                                        startPath = difFolder[difIndex];
                                    }
                                    else
                                    {
                                        // qCount is each part's fractional share of the folder's
                                        // files. With 10 files and dif_count 3 it is 3.33:
                                        // fileCount 0 to 3 gives part 0, 4 to 6 gives part 1, and
                                        // 7 to 9 gives part 2. The last file, 9, gives floor(2.7)
                                        // = 2, so the index stays in range.
                                        int difIndex =(int)Math.Floor(fileCount / qCount);
                                        startPath = difFolder[difIndex];
                                    }
                                }
                                else
                                {
                                    startPath = dst_folder;
                                }

                                File.Copy(fileDic[frame], Path.Combine(startPath, image_name), true); //调用File类的Copy方法,允许覆盖


                                string selfkey = self_key;
                                string path = fileDic[frame];
                                // Splitting the source path on inPath leaves the part below the
                                // root, such as \12\男_1\A\x_0_3.png. Its sex character picks the
                                // prefix: with self_key 12 the value becomes 0#12#x_0_3.png, or
                                // 12#x_0_3.png when neither character appears.
                                string[] relativeParts = path.Split(new string[]{inPath },StringSplitOptions.RemoveEmptyEntries);
                                
                                if (relativeParts[0].Contains("男"))
                                {
                                    selfkey = "0#" + self_key;
                                }
                                else if (relativeParts[0].Contains("女"))
                                {
                                    selfkey = "1#" + self_key;
                                }
                                // Dictionary.Add throws when image_name is already a key, for
                                // example when two folders produce the same name. The catch below
                                // then shows a message box, and the rest of this folder is not
                                // copied.
                                newToOldDic.Add(image_name, selfkey + "#" + Path.GetFileName(path));

                                k++;
                                fileCount++;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("打包失败！" + ex.Message);

            }
           


        }

        /// <summary>
        /// Returns the file's MD5 as uppercase hex without dashes, or null when the file cannot be
        /// opened or read.
        /// </summary>
        private string CalcMD5(string png_path)
        {
            try
            {
                FileStream fs = new FileStream(png_path, FileMode.Open, FileAccess.Read, FileShare.Read);
                System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] md5_hash = md5.ComputeHash(fs);
                string md5_str = BitConverter.ToString(md5_hash).Replace("-", "");
                fs.Close();
                return md5_str;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// When offset_support is set, records the hash of the copied file at to_path under
        /// filename. Adding the same filename twice makes Dictionary.Add throw.
        /// </summary>
        private void on_copyfile(string from_path, string to_path, string filename, bool offset_support)
        {
            if (!offset_support)
            {
                return;
            }

            string md5 = CalcMD5(to_path);
            framename_map_copyfile.Add(filename, md5);
        }

        //path 路径节点
        /*
         * 该处理是将图片按顺序拆分命名存储
         * file_list 保存node结构：
         * key:direction
         * value 帧序号到图片路径的映射
         */
        public void append(string file, int png_count)
        { //相对路径 原始名 文件打包后的下标

            try
            {
                // Files are collected only once dump_path has found an action. While the action is
                // empty, the image is ignored.
                if (self_action.Length > 0)
                {
                    int path_index = 0;
                    int index = dump_file(file, png_count, out path_index);
                    if (!file_list.ContainsKey(index))
                    {
                        file_list.Add(index, new Dictionary<int, string>());
                    }

                    // When two files map to the same direction and frame, the first one is kept
                    // and the later ones are dropped.
                    if (!file_list[index].ContainsKey(path_index))
                    {
                        file_list[index].Add(path_index, file);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

            }


        }

        /// <summary>
        /// Reads direction and frame from the second and third underscore-separated fields of the
        /// name. a_2_7.png gives direction 2, frame 7, and so does a_2_7_b.png. With fewer than
        /// three fields, or a non-number in either field, the direction is 0 and the frame is
        /// png_count.
        /// </summary>
        public int dump_file(string file, int png_count, out int path_index)
        {
            string[] cells = Path.GetFileNameWithoutExtension(file).Split(new char[] { '_' });
            if (cells.Length < 3)
            {
                path_index = png_count;
                return 0;
            }
            int direction;
            int frame;
            if (int.TryParse(cells[1], out direction) && int.TryParse(cells[2], out frame))
            {
                path_index = frame;
                return direction;
            }

            path_index = png_count;
            return 0;

        }

        /*
         path:[id]/[category]_[fid]/[act]_[dir]_[frame]
        ini:
        1=1=A,2=1=B,3=1=C,4=1=D,5=1=E,6=1=F,7=1=G,8=2
        xx_xxxx=1=A
        xx_xxxx=1=B
        xx_xxxx=1=C
        xx_xxxx=1=D
        xx_xxxx=1=E
        xx_xxxx=1=F
        xx_xxxx=1=G
        xx_xxxx=2=H
        node结构：
        [categrory]{
            [act]{
                [dir][frame]
            }
        }
        比如: man_1002{
            A{
                0{
                    0
                    1
                    2
                    3
                    4
                    .
                    .
                    .
                }
                1{
                    0
                    1
                    2
                    3
                    4
            }
            .
            .
            .  
            }
        }
         */
        public void dump_path(List<string> path, string config)
        {
            // The first segment is always dropped. Each following segment is looked up in the ini
            // [action] section until one has a value, and if none does the action becomes "0". For
            // segments 12, 男_1, A it tries 男_1 and then A. An empty list, as for PNGs directly in
            // the root, leaves the action empty.
            Ini.IniFile ini = new Ini.IniFile(config);

            //该循环维度是actions，取ini文件的第一个actions（即A）
            //若一直询问到底就找默认
            while (self_action.Length == 0 && path.Count > 0)
            {
                path.RemoveAt(0);
                if (path.Count > 0)
                {
                    string inipath = path[0];
                    self_action = ini.IniReadValue("action", inipath, "");
                }
                else
                {
                    self_action = "0";
                }
            }
        }

        /// <summary>
        /// Peels the last name off path until path is no longer than root, and returns the peeled
        /// names in order. Root C:\in with path C:\in\12\男_1\A gives 12, 男_1, A. Only lengths are
        /// compared, so path is taken to start with root.
        /// </summary>
        public List<string> split_path(string path, string root)
        {
            List<string> list = new List<string>();
            while (path.Length > root.Length)
            {
                string f = Path.GetFileName(path);
                path = Path.GetDirectoryName(path);

                list.Insert(0, f);
            }

            return list;
        }

        /// <summary>
        /// Builds the output folder name, with D4 padding the id to four digits. For example,
        /// monster with id 12, sex 0 and action A gives monster_0012_0_A, and sfx with direction 3
        /// gives sfx_0012_3.
        /// </summary>
        public string generate_folder_name(int direction)
        {
            if (self_id != -1)
            {

                switch (category)
                {
                    case "aaa"://动画
                        return string.Format("{0}_{1:D4}", category, self_id);
                    case "mount_head"://坐骑武器
                        return string.Format("{0}_{1:D4}", category, self_id);
                    case "mount_body"://坐骑
                        return string.Format("{0}_{1:D4}_{2}", category, self_id, self_action);
                    case "sfx":
                        return string.Format("{0}_{1:D4}_{2:G}", category, self_id, direction);
                    default:
                        return string.Format("{0}_{1:D4}_{2}_{3}", category, self_id, default_sex, self_action);//默认
                }
            }

            return null;
        }


        public string GetDifFileName(string folder, int _dif)
        {
            return string.Format("{0}_{1}", folder, _dif);
        }

        /// <summary>
        /// Follows the folder name's pattern, adding the direction and a four-digit frame:
        /// monster_0012_0_A_3_0005.png for direction 3, frame 5. "aaa" names use only the frame.
        /// </summary>
        public string generate_filename(int direction, int frame)
        {
            
            if (self_id != -1)
            {
                switch (category)
                {
                    case "aaa"://动画
                        return string.Format("{0}_{1:D4}_{2:D4}.png", category, self_id, frame);
                    case "mount_head"://坐骑武器
                        return string.Format("{0}_{1:D4}_{2}_{3:G}_{4:D4}.png", category, self_id, self_action, direction, frame);
                    case "mount_body"://坐骑
                        return string.Format("{0}_{1:D4}_{2}_{3:G}_{4:D4}.png", category, self_id, self_action, direction, frame);
                    case "sfx":
                        return string.Format("{0}_{1:D4}_{2:G}_{3:D4}.png", category, self_id, direction, frame);
                    default:
                        return string.Format("{0}_{1:D4}_{2}_{3}_{4:G}_{5:D4}.png", category, self_id, default_sex, self_action, direction, frame); //默认
                }
            }

            return null;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a category missing from TypeDirectory, so transfer
        /// checks ContainsKey before calling it.
        /// </summary>
        public int GetTypeNum(string typeStr)
        {
            return TypeDirectory[typeStr];
        }
    }
}
