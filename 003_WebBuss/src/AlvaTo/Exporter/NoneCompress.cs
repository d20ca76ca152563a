/*
 * Pass-through types: NoneCompress keeps the given suffix and returns the same stream unchanged,
 * and NoneFormatter returns each value as given.
 */
using log4net;
using System;
using System.IO;
using System.IO.Compression;

namespace AlvaTo.Exporter
{
    public class NoneCompress : ICompress
    {
        public string Suffix(string orgSuffix)
        {
            return orgSuffix;
        }

        public Stream Compress(Stream fileStream, string fullName)
        {
            return fileStream;
        }
    }
    public class NoneFormatter : IFormatter
    {
        public object Format(Object value)
        {
            return value;
        }
    }
}
