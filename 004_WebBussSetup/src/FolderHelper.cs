using System.IO;

namespace WebBussSetup
{
    public static class FolderHelper
    {
        /// <summary>
        /// 把 src 的内容（含子文件夹）复制到 dst，dst 不存在时创建
        /// </summary>
        public static void Copy(string src, string dst, bool overwrite)
        {
            // dst is created before anything is copied, so an empty src still leaves an empty dst
            // behind.
            Directory.CreateDirectory(dst);
            foreach (string file in Directory.GetFiles(src))
            {
                // With overwrite false, an existing file makes File.Copy throw and stops the copy
                // partway through.
                File.Copy(file, Path.Combine(dst, Path.GetFileName(file)), overwrite);
            }
            foreach (string dir in Directory.GetDirectories(src))
            {
                Copy(dir, Path.Combine(dst, Path.GetFileName(dir)), overwrite);
            }
        }
    }
}
