using System;
using System.IO;
using System.Text;

namespace WebBussSetup
{
    /// <summary>
    /// 文件夹复制与删除
    /// </summary>
    public static class SIFunc
    {
        /// <summary>
        /// 把 src 下的文件和子文件夹复制到 dst
        /// </summary>
        public static void CopyFolder(string src, string dst, bool overwrite)
        {
            FolderHelper.Copy(src, dst, overwrite);
        }

        /// <summary>
        /// 删除文件夹，返回没能删除的文件（每行一个），全部删除时返回 ""
        /// </summary>
        public static string DeleteDirectory(string dir, bool recursive)
        {
            // Collects the paths of files that could not be deleted, one per line.
            StringBuilder left = new StringBuilder();
            if (!Directory.Exists(dir))
            {
                return "";
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                try
                {
                    // The attributes are cleared first so that read-only files can be deleted too.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
                catch (Exception)
                {
                    left.Append(file).Append("\r\n");
                }
            }
            // With recursive false, subfolders are neither deleted nor listed, and the folder
            // itself then stays.
            if (recursive)
            {
                foreach (string sub in Directory.GetDirectories(dir))
                {
                    left.Append(DeleteDirectory(sub, true));
                }
            }
            try
            {
                // This is a non-recursive delete, so it only succeeds once everything inside is
                // gone.
                Directory.Delete(dir, false);
            }
            catch (Exception)
            {
                // 仍有文件时保留目录，文件已列在返回值中
            }
            return left.ToString();
        }
    }
}
