using System;
using System.IO;
using System.IO.Compression;

namespace cymeTo.Core.Zip
{
    /// <summary>
    /// Unpacks the model, insert and gingiva archives the server sends.
    /// </summary>
    public static class UnZipFloClass
    {
        /// <summary>
        /// Extracts every entry of the zip file under the folder (created if missing), keeping
        /// the entries' sub-folders and replacing files already there.
        /// </summary>
        public static void unZipFile(string zipFile, string targetDirectory)
        {
            string root = Path.GetFullPath(targetDirectory);
            Directory.CreateDirectory(root);
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    if (!path.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException(string.Format("Zip entry '{0}' points outside '{1}'.", entry.FullName, targetDirectory));
                    }
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
        }
    }
}
