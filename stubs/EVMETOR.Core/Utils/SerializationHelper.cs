// Stands in for the maker's framework (EVMETOR.Core.Utils): XML serialisation of settings objects.
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace EVMETOR.Core.Utils
{
    public static class SerializationHelper
    {
        /// <summary>The object as XML (XmlSerializer: public read/write properties, [XmlIgnore] left out), UTF-8, indented.</summary>
        public static string SerializeObjectToXml(object obj)
        {
            var serializer = new XmlSerializer(obj.GetType());
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, obj);
                }
                return settings.Encoding.GetString(stream.ToArray());
            }
        }
    }
}
