/*
 * Finds the folder's ini config and passes the folder to Transformers.run, which copies its PNGs
 * under generated names into a work folder. run returns a map from each new image name to a key
 * for its source, and that map is passed back to the caller. The ini path found is kept in the
 * static configName; when the folder has no ini, null is passed on. DisposPng works separately:
 * ReadPlistFile gives the extent covered by a plist's frame rectangles, and DisposPng crops the
 * PNG of the same name to that size in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace WpfApp1
{
    internal class PackAnim
    {
        /// <summary>
        /// Full path of the ini picked by the latest RunPackAnim call, or null when its folder had
        /// none. It is shared by every instance.
        /// </summary>
        public static string configName;
        Dictionary<string, string> newToOldDic;
        public static string offset_dir_name = "Placements";

        public Dictionary<string,string> RunPackAnim(string input_path, string output_path, int dif_count,out List<string> Path_list)
        {
            Path_list = new List<string>();
            newToOldDic = new Dictionary<string, string>();
            // Cleared so that a folder without an ini never reuses an earlier run's file.
            configName = null;
            try
            {


                // Only the top level of input_path is listed, so an ini inside a subfolder is not
                // found.
                string[] file = Directory.GetFiles(input_path);
                foreach (string i in file)
                {
                    // Takes the text after the last dot of the full path. For a name with no dot,
                    // LastIndexOf gives -1, so the whole path is compared and does not match.
                    string extension = i.Substring(i.LastIndexOf(".") + 1);
                    // Only the extension "ini" matches. When several files match, the last one
                    // listed wins.
                    if (extension == "ini")
                    {
                        FileInfo fileInfo = new FileInfo(i);
                        configName = fileInfo.FullName;
    
                    }
                }

            }
            catch (Exception ex)
            {

                // Errors are only logged, and the run goes on with no config.
                Console.WriteLine("line45 === " + ex.Message);
            }

            Transformers client = new Transformers();
            // run assigns Path_list itself, so the empty list made above is replaced by the
            // distinct work folders that received PNGs.
            newToOldDic = client.run(input_path, output_path, configName, dif_count, out Path_list);
            return newToOldDic;
        }

        #region 輔助功能
        /// <summary>
        /// Nothing happens when the PNG is missing, or when ReadPlistFile yields a zero width or
        /// height, which it does on any read error.
        /// </summary>
        public void DisposPng(string plistPath)
        {
            string tempPng = plistPath.Replace(".plist", ".png");

            if (!File.Exists(tempPng))
                return;

            int tempWidth;
            int tempHeight;
            ReadPlistFile(plistPath, out tempWidth, out tempHeight);
            if (!(tempWidth == 0 || tempHeight == 0))
            {
                Util.CheckDir(Path.GetDirectoryName(tempPng));

                try
                {
                    using System.Drawing.Bitmap newBmp = new System.Drawing.Bitmap(tempWidth, tempHeight);
                    using System.Drawing.Graphics gp = System.Drawing.Graphics.FromImage(newBmp);
                    using System.Drawing.Image tempImg = System.Drawing.Image.FromFile(tempPng);
                    // Copies the top-left tempWidth by tempHeight pixels one to one into the new
                    // bitmap, so anything right of or below the frames is dropped.
                    gp.DrawImage(tempImg, new System.Drawing.Rectangle(0, 0, tempWidth, tempHeight),
                        new System.Drawing.Rectangle(0, 0, tempWidth, tempHeight), System.Drawing.GraphicsUnit.Pixel);
                    // Image.FromFile keeps the file open until the image is disposed, so the image
                    // is released here before the result is saved over the same path. Any
                    // exception is swallowed.
                    tempImg.Dispose();
                    newBmp.Save(tempPng);
                    newBmp.Dispose();
                    gp.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 读取plist文件中png的大小
        /// </summary>
        /// <param name="path"></param>
        /// <param name="outWidth"></param>
        /// <param name="outHeight"></param>
        private void ReadPlistFile(string path, out int outWidth, out int outHeight)
        {
            outWidth = 0;
            outHeight = 0;
            try
            {
                XDocument xDocument = XDocument.Load(path);
                XElement rootElement = xDocument.Root;
                XElement dictElement = rootElement.Element("dict");

                // The first dict inside the root dict holds the frames. Its children alternate
                // between a key element naming a frame and a dict describing that frame, and count
                // % 2 tells the two apart.
                var rootDict = dictElement.Element("dict");
                var elements = rootDict.Elements();
                int count = 0;
                string key = string.Empty;
                int maxWidth = 0;
                int maxHeight = 0;
                foreach (XElement ele in elements)
                {
                    if (count % 2 == 0)
                    {
                        key = ele.Value;
                    }
                    else
                    {
                        string tempKey = string.Empty;
                        int x = 0;
                        int y = 0;
                        int width = 0;
                        int height = 0;

                        var value = ele.Elements();
                        foreach (XElement valueItem in value)
                        {
                            // tempKey holds the text of the element just before, so each value is
                            // handled by the key that precedes it. The extent is taken when the
                            // rotated value is reached, so "frame" must come first, and a frame
                            // with no "rotated" entry adds nothing.
                            if (tempKey == "frame")
                            {
                                // A value such as {{10,20},{30,40}} becomes 10,20,30,40, which
                                // fills x, y, width and height.
                                string[] frame = valueItem.Value.Replace("{", "").Replace("}", "")
                                    .Split(',');
                                if (int.TryParse(frame[0], out x) && int.TryParse(frame[1], out y) &&
                                    int.TryParse(frame[2], out width) && int.TryParse(frame[3], out height))
                                {
                                }
                            }
                            else if (tempKey == "rotated")
                            {
                                int tempWidth = 0;
                                int tempHeight = 0;
                                // A rotated frame takes its height across and its width down. With
                                // x=10, y=20, width=30 and height=40 it reaches 50 by 50 when
                                // rotated, and 40 by 60 when not.
                                if (valueItem.Name.LocalName == "true")
                                {
                                    tempWidth = x + height;
                                    tempHeight = y + width;
                                }
                                else
                                {
                                    tempWidth = x + width;
                                    tempHeight = y + height;
                                }

                                if (tempWidth > maxWidth)
                                {
                                    maxWidth = tempWidth;
                                }

                                if (tempHeight > maxHeight)
                                {
                                    maxHeight = tempHeight;
                                }

                                x = 0;
                                y = 0;
                                width = 0;
                                height = 0;
                            }

                            tempKey = valueItem.Value;
                        }
                    }

                    count++;
                }

                outWidth = maxWidth;
                outHeight = maxHeight;
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
