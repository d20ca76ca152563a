/*
 * Declares a compressor that rewrites a file suffix and compresses a named stream.
 */
using System.IO;

namespace AlvaTo.Exporter
{
    /// <summary>
    /// 压缩器概念
    /// </summary>
    public interface ICompress
    {
        string Suffix(string orgSuffix);

        Stream Compress(Stream fileStream, string fullName);
    }
}
