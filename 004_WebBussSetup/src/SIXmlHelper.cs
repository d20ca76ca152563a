/*
 * Edits a site's web.config in memory: the constructor loads the file or starts an empty
 * configuration, and each Modify method finds or creates the elements it needs through Child.
 * Nothing reaches disk until Save. Calling a Modify method twice with the same key updates the
 * same element rather than adding another.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace WebBussSetup
{
    public enum XmlType
    {
        WebConfig
    }

    /// <summary>
    /// 修改网站的 web.config：连接字符串、Forms 身份验证、appSettings；没有的节点会加上
    /// </summary>
    public class SIXmlHelper
    {
        private readonly string _file;
        private readonly XmlDocument _doc = new XmlDocument();

        public SIXmlHelper(XmlType type, string folder)
        {
            _file = Path.Combine(folder, "web.config");
            // This is set before loading so the existing indentation and line breaks survive Save;
            // newly created elements are appended with no whitespace.
            _doc.PreserveWhitespace = true;
            if (File.Exists(_file))
            {
                _doc.Load(_file);
            }
            else
            {
                _doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n</configuration>");
            }
        }

        public void ModifyWebConfigConnectionString(string name, string connStr)
        {
            XmlElement add = Child(Child(_doc.DocumentElement, "connectionStrings"), "add", "name", name);
            add.SetAttribute("connectionString", connStr);
        }

        /// <summary>
        /// Forms 验证的 cookie 名带上端口，同一台机上的几个站点不共用登录
        /// </summary>
        public void ModifyWebConfigAuthentication(string port)
        {
            XmlElement auth = Child(Child(_doc.DocumentElement, "system.web"), "authentication");
            // An existing mode, e.g. Windows, is kept, and only the forms cookie name is set, so
            // port 8080 gives ".ASPXAUTH_8080".
            if (!auth.HasAttribute("mode"))
            {
                auth.SetAttribute("mode", "Forms");
            }
            Child(auth, "forms").SetAttribute("name", ".ASPXAUTH_" + port);
        }

        public void ModifyWebConfigAppSettings(Dictionary<string, string> settings)
        {
            XmlElement appSettings = Child(_doc.DocumentElement, "appSettings");
            foreach (KeyValuePair<string, string> kv in settings)
            {
                Child(appSettings, "add", "key", kv.Key).SetAttribute("value", kv.Value ?? "");
            }
        }

        public void Save()
        {
            _doc.Save(_file);
        }

        /// <summary>
        /// Returns the first direct child with this name whose keyAttr equals keyValue, or any such
        /// child when keyAttr is null; otherwise it appends a new child carrying that attribute.
        /// Only direct children are searched, so a section placed deeper is not found.
        /// </summary>
        private XmlElement Child(XmlElement parent, string name, string keyAttr = null, string keyValue = null)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e != null && e.Name == name && (keyAttr == null || e.GetAttribute(keyAttr) == keyValue))
                {
                    return e;
                }
            }
            XmlElement created = _doc.CreateElement(name);
            if (keyAttr != null)
            {
                created.SetAttribute(keyAttr, keyValue);
            }
            parent.AppendChild(created);
            return created;
        }
    }
}
