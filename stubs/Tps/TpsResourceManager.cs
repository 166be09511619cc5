// Stand-in for the teach-pendant framework (DRAVEVIO.Robotics.Tps.Resources), written from the
// callers in src/: strings and images from the Resources folder beside this assembly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    /// <summary>
    /// Reads the string table <c>Resources/strings.txt</c> (lines <c>KEY=text</c>, <c>\n</c> in the
    /// text is a newline) and the images in <c>Resources/</c>, in the folder of this assembly.
    /// </summary>
    public class TpsResourceManager
    {
        private const string FolderName = "Resources";
        private const string StringTableName = "strings.txt";

        private static readonly Lazy<Dictionary<string, string>> _strings =
            new Lazy<Dictionary<string, string>>(LoadStrings);

        public TpsResourceManager()
        {
        }

        /// <summary>
        /// The text for <paramref name="key"/>; the key itself when the table does not have it.
        /// </summary>
        public string GetString(string key)
        {
            string text;
            if (key != null && _strings.Value.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        /// <summary>
        /// The image <c>Resources/name</c>, loaded without keeping the file open.
        /// </summary>
        public Image GetImage(string name)
        {
            string path = Path.Combine(ResourceFolder, name);
            byte[] bytes = File.ReadAllBytes(path);
            using (MemoryStream stream = new MemoryStream(bytes))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// <c>Resources</c> beside this assembly (beside its original file if it was shadow-copied).
        /// </summary>
        private static string ResourceFolder
        {
            get
            {
                System.Reflection.Assembly assembly = typeof(TpsResourceManager).Assembly;
                string folder = Path.Combine(Path.GetDirectoryName(assembly.Location), FolderName);
                if (!Directory.Exists(folder))
                {
                    string original = new Uri(assembly.CodeBase).LocalPath;
                    string originalFolder = Path.Combine(Path.GetDirectoryName(original), FolderName);
                    if (Directory.Exists(originalFolder))
                    {
                        folder = originalFolder;
                    }
                }
                return folder;
            }
        }

        private static Dictionary<string, string> LoadStrings()
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            string path = Path.Combine(ResourceFolder, StringTableName);
            if (!File.Exists(path))
            {
                return table;
            }

            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, separator).Trim();
                string text = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
                table[key] = text;
            }
            return table;
        }
    }
}
