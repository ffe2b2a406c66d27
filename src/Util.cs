using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Point = System.Windows.Point;

namespace WpfApp1
{
    /// <summary>
    /// Helpers shared by the windows, splitImage, PackAnim and ImageLibraries.
    /// </summary>
    static class Util
    {
        private const string HelpSite = "http://video-help.example:9999";

        public static void CreateDir(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        public static void CheckDir(string path)
        {
            CreateDir(path);
        }

        public static string formatImageName(int index)
        {
            return string.Format("{0:D6}", index);
        }

        /// <summary>
        /// Quotes a path holding white space, so it stays one command-line argument.
        /// </summary>
        public static void setBlank(ref string path)
        {
            if (path.Any(char.IsWhiteSpace)) path = "\"" + path + "\"";
        }

        public static void SaveFolderPath(string tool, string key, string value)
        {
            FolderPathHelper.SavePath(tool, key, value);
        }

        public static string GetFolderPath(string tool, string key)
        {
            return FolderPathHelper.GetLastPath(tool, key);
        }

        public static string GetFolderPath(string tool, string key, string fallbackKey, string defaultValue)
        {
            var value = GetFolderPath(tool, key);
            if (value.Length == 0) value = GetFolderPath(tool, fallbackKey);
            return value.Length == 0 ? defaultValue : value;
        }

        /// <summary>
        /// Renames numbered frames, and their Placements txt, to six-digit names: 12.png becomes
        /// 000012.png. A name that is taken already is left alone.
        /// </summary>
        public static void SetDirNameBits(string folder)
        {
            foreach (var file in GetFrames(folder))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (!Regex.IsMatch(name, @"^\d+$") || !int.TryParse(name, out var number)) continue;
                var newName = formatImageName(number);
                var newFile = Path.Combine(folder, newName + Path.GetExtension(file));
                if (newName == name || File.Exists(newFile)) continue;
                File.Move(file, newFile);
                MovePlacement(folder, name, newName);
            }
        }

        /// <summary>
        /// Renumbers the frames in natural order of their names to consecutive six-digit names
        /// from start, keeping each extension and carrying the Placements txt along. All files
        /// are moved to temporary names first, so no new name collides with an old one.
        /// </summary>
        public static void ResetPng(string folder, int start = 0)
        {
            var frames = GetFrames(folder)
                .OrderBy(f => Regex.Replace(Path.GetFileNameWithoutExtension(f), @"\d+", m => m.Value.PadLeft(20, '0')), StringComparer.Ordinal)
                .ToList();
            var tag = "~" + Guid.NewGuid().ToString("N") + "_";
            foreach (var file in frames)
            {
                var name = Path.GetFileNameWithoutExtension(file);
                File.Move(file, Path.Combine(folder, tag + Path.GetFileName(file)));
                MovePlacement(folder, name, tag + name);
            }
            for (var i = 0; i < frames.Count; i++)
            {
                var name = Path.GetFileNameWithoutExtension(frames[i]);
                var newName = formatImageName(start + i);
                File.Move(Path.Combine(folder, tag + Path.GetFileName(frames[i])), Path.Combine(folder, newName + Path.GetExtension(frames[i])));
                MovePlacement(folder, tag + name, newName);
            }
        }

        /// <summary>
        /// The frame's x and y offset from the first two lines of Placements\&lt;frame&gt;.txt
        /// beside it, or (0,0) when there is none.
        /// </summary>
        public static Point GetOffsetTxtPoint(string framePath)
        {
            var txt = Path.Combine(Path.GetDirectoryName(framePath), PackAnim.offset_dir_name, Path.GetFileNameWithoutExtension(framePath) + ".txt");
            if (!File.Exists(txt)) return new Point(0, 0);
            var lines = File.ReadAllText(txt).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length >= 2 && double.TryParse(lines[0], out var x) && double.TryParse(lines[1], out var y))
            {
                return new Point(x, y);
            }
            return new Point(0, 0);
        }

        /// <summary>
        /// Orders folders by the number in their names; a name that is no number counts as 0.
        /// </summary>
        public static List<string> GetSortList(string[] folders)
        {
            return folders.OrderBy(f => int.TryParse(Path.GetFileName(f), out var n) ? n : 0).ToList();
        }

        /// <summary>
        /// Spaces that push the help site's address toward the right end of a title bar of the
        /// given width, then the address. A title character takes about three space widths, an
        /// address character two, and the caption buttons about 150 pixels.
        /// </summary>
        public static string GetWebsiteStr(int titleLength, double windowWidth)
        {
            var spaces = (int)((windowWidth - 150) / 4) - titleLength * 3 - HelpSite.Length * 2;
            return new string(' ', Math.Max(1, spaces)) + HelpSite;
        }

        private static IEnumerable<string> GetFrames(string folder)
        {
            return Directory.GetFiles(folder, "*.*", SearchOption.TopDirectoryOnly)
                .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".bmp")).ToList();
        }

        private static void MovePlacement(string folder, string name, string newName)
        {
            var txt = Path.Combine(folder, PackAnim.offset_dir_name, name + ".txt");
            if (File.Exists(txt)) File.Move(txt, Path.Combine(folder, PackAnim.offset_dir_name, newName + ".txt"));
        }
    }

    /// <summary>
    /// Each tool's last paths and tick-box flags, kept across runs in an ini file in the user's
    /// application-data folder.
    /// </summary>
    static class FolderPathHelper
    {
        public static string StoreFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WpfApp1", "paths.ini");

        public static void SavePath(string tool, string key, string value)
        {
            Util.CreateDir(Path.GetDirectoryName(StoreFile));
            new Ini.IniFile(StoreFile).WriteValue(tool, key, value);
        }

        public static string GetLastPath(string tool, string key)
        {
            return new Ini.IniFile(StoreFile).IniReadValue(tool, key, "");
        }
    }
}
