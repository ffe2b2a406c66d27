/*
 * Recursively walks a directory tree and appends to the shared static pathlist each visible,
 * non-system folder whose full path contains a given substring.
 */
using System.Collections.Generic;
using System.IO;

namespace WpfApp1
{
    class MyData
    {
        /// <summary>
        /// Never cleared here, so repeated scans keep appending and may add the same folder twice.
        /// </summary>
        public static List<string> pathlist = new List<string>();  //用来存放目录

        readonly string path; readonly string src;
        public MyData(string path, string src)
        {
            this.path = path; 
            this.src = src;
        }

        public static void GetDirectory(string path, string src)
        {
            string[] directorys = Directory.GetDirectories(path);
            foreach (string directory in directorys)
            {
                // A hidden or system folder is skipped together with everything beneath it, since
                // the recursion happens only inside this branch.
                if ((new FileInfo(directory).Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (new FileInfo(directory).Attributes & FileAttributes.System) != FileAttributes.System)
                {
                    if (directory.Contains(src))   //判断这个文件夹完整路径中是否包含"xx00  "例如xx00000 xx00001 xx00999 带有 '00' 标签这种的都是版本文件夹
                    {
                        pathlist.Add(directory);
                    }
                    GetDirectory(directory, src);
                }
            }
            return;
        }
    }
}
