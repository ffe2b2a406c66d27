using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ini
{
    /// <summary>
    /// Reads and writes "[section]" and "key=value" lines of an ini file in UTF-8.
    /// </summary>
    class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Adds or replaces one key, creating the section or the file when missing; other lines
        /// stay as they are.
        /// </summary>
        public void WriteValue(string Section, string Key, string Value)
        {
            var lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
            var sectionLine = lines.FindIndex(l => l.Trim() == "[" + Section + "]");
            if (sectionLine < 0)
            {
                lines.Add("[" + Section + "]");
                lines.Add(Key + "=" + Value);
            }
            else
            {
                var insertAt = sectionLine + 1;
                for (var i = sectionLine + 1; i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
                {
                    if (KeyOf(lines[i]) == Key)
                    {
                        lines[i] = Key + "=" + Value;
                        File.WriteAllLines(path, lines, Encoding.UTF8);
                        return;
                    }
                    if (lines[i].Trim().Length > 0) insertAt = i + 1;
                }
                lines.Insert(insertAt, Key + "=" + Value);
            }
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        public string IniReadValue(string Section, string Key, string defaultValue)
        {
            if (!File.Exists(path)) return defaultValue;
            var inSection = false;
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                var text = line.Trim();
                if (text.StartsWith("["))
                {
                    inSection = text == "[" + Section + "]";
                }
                else if (inSection && KeyOf(line) == Key)
                {
                    return line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            return defaultValue;
        }

        private static string KeyOf(string line)
        {
            var i = line.IndexOf('=');
            return i < 0 ? null : line.Substring(0, i).Trim();
        }
    }
}
