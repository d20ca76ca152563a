/*
 * Holds application-wide settings in one lazily created instance. The private constructor reads
 * the DefaultConnection entry, decrypts the user and password for some join systems, and points
 * ConfigFile at WebBuss.xml in the base directory. Instance then overlays values read from that
 * file. SaveConfig writes the current object back to the same file.
 */
using EVMETOR.Core;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;
using EVMETOR.Core.Utils;
using AlvaTo;
using System.IO;
using System.Reflection;

namespace MimeLio {
    [System.Serializable]
    public class Config {
        /// <summary>
        ///  Ioc容器类型
        /// </summary>
        public string OjectContainerType { get; set; }
        /// <summary>
        /// 数据库链接字符串
        /// </summary>
        [XmlIgnore]
        public string DbConnectionString { get; set; }
        [XmlIgnore]
        public string ConfigFile { get; set; }
        public bool EnableDebug {
            get;
            set;
        }
        public bool DisplayMiniProfiler { get; set; }
        /// <summary>
        /// 是否缓存映射成的Model
        /// 注意开的时候确保Model每次属性都能被缓存
        /// </summary>
        public bool CacheObjectConverter { get; set; }

        public int ActionExecutingThreshold { get; set; }

        /// <summary>
        /// 强制重新配置系统
        /// </summary>
        public bool ForceReConfigurationSystem { get; set; }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 是否加密
        /// </summary>
        public bool WithEncrypt {
            get;
            set;
        }

        public static Config Instance {
            get {
                // The instance is built on first access. Construction runs before the file load,
                // so file values override constructor defaults for any property that has a
                // matching element.
                if (Singleton<Config>.Instance == null) {
                    Config config = new Config();
                    config.LoadConfigFromFile();
                    Singleton<Config>.Instance = config;
                }

                return Singleton<Config>.Instance;
            }
        }
        private Config() {
            //加载数据库链接
            DbConnectionString = ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;
            SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(DbConnectionString);
            // Only ESTORE10 and the three ISS systems have their credentials decrypted. SR9 and
            // any other system keep the user and password as written.
            if (SystemJoinContext.Current.System != SystemJoinType.SR9) {
                if (SystemJoinContext.Current.System == SystemJoinType.ESTORE10) {
                    scsb.UserID = AlvaTo.Utils.SIEncrypt.DESDecrypt(scsb.UserID);
                    scsb.Password = AlvaTo.Utils.SIEncrypt.DESDecrypt(scsb.Password);
                } else if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                           SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                           SystemJoinContext.Current.System == SystemJoinType.ISSZMV10) {
                    scsb.UserID = AlvaTo.Utils.SIEncrypt.DESDecrypt(scsb.UserID);
                    scsb.Password = AlvaTo.Utils.SIEncrypt.DESDecrypt(scsb.Password);
                }
            }
            // This is always true after construction, but a WithEncrypt element in the file can
            // still overwrite it when LoadConfigFromFile runs.
            WithEncrypt = true;
            // The connection string is rebuilt from the builder so the decrypted credentials
            // replace the stored ones. DbName is taken from Initial Catalog.
            DbConnectionString = scsb.ConnectionString;
            DbName = scsb.InitialCatalog;
            ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebBuss.xml");
        }

        public void LoadConfigFromFile() {
            // Only settable public properties are candidates, so Instance is never touched.
            // DbConnectionString and ConfigFile are settable and can be overwritten by elements
            // with the same name.
            var properties = typeof(Config).GetProperties().Where(p => p.CanWrite);
            System.Xml.Linq.XDocument xDoc = System.Xml.Linq.XDocument.Load(ConfigFile);
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> descendants = xDoc.Root.Elements();
            foreach (System.Xml.Linq.XElement element in descendants) {
                // Element names must match property names exactly, including case. Unmatched
                // elements are skipped, and properties with no element keep their current values.
                var property = properties.Where(p => p.Name.Equals(element.Name.ToString())).SingleOrDefault();
                if (property != null) {
                    var value = element.Value.TryConvert(property.PropertyType);
                    property.SetValue(this, value, null);
                }
            }
        }

        public void SaveConfig() {
            // Serializes the whole object and replaces the file that LoadConfigFromFile reads, so
            // the next load sees these values.
            var xml = SerializationHelper.SerializeObjectToXml(this);
            System.IO.File.WriteAllText(ConfigFile, xml);
        }
    }
}
