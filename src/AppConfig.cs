/*
 * Loads one XML config file when constructed and works on that single in-memory XmlDocument. It
 * looks up connectionStrings entries by name and edits appSettings entries by key. Edits reach
 * disk only when Save is called.
 */
using System.Xml;

namespace SignIn
{
    /// <summary>
    /// 读写 app.config 的 connectionStrings 与 appSettings 节点
    /// </summary>
    public class AppConfig
    {
        private string fileName;
        private XmlDocument doc = new XmlDocument();

        public AppConfig(string fileName)
        {
            this.fileName = fileName;
            // The file is loaded eagerly, so a missing or malformed file throws here rather than
            // on the first lookup.
            doc.Load(fileName);
        }

        #region connectionStrings

        /// <summary>
        /// 取 connectionStrings 中指定名称的连接字符串，没有该节点时返回 null
        /// </summary>
        public string GetConnectionStrings(string name)
        {
            return GetConnectionStringsAttribute(name, "connectionString");
        }

        /// <summary>
        /// 取 connectionStrings 中指定名称的 providerName，没有该节点时返回 null
        /// </summary>
        public string GetConnectionStrings_providerName(string name)
        {
            return GetConnectionStringsAttribute(name, "providerName");
        }

        private string GetConnectionStringsAttribute(string name, string attribute)
        {
            XmlElement add = (XmlElement)doc.SelectSingleNode(string.Format("/configuration/connectionStrings/add[@name='{0}']", name));
            // An add element that exists but lacks the attribute gives an empty string from
            // GetAttribute, not null.
            return add != null ? add.GetAttribute(attribute) : null;
        }
        #endregion

        #region appSettings

        /// <summary>
        /// 设置 appSettings 中 key 的值，没有该节点时添加；comment 不为空时写在节点前作注释
        /// </summary>
        public void SetAppSettingsNode(string key, string value, string comment)
        {
            XmlNode appSettings = doc.SelectSingleNode("/configuration/appSettings");
            // An appSettings element must already exist. The key lookup is relative to it, so only
            // its direct add children count.
            XmlElement add = (XmlElement)appSettings.SelectSingleNode(string.Format("add[@key='{0}']", key));
            if (add == null)
            {
                add = doc.CreateElement("add");
                add.SetAttribute("key", key);
                appSettings.AppendChild(add);
            }
            add.SetAttribute("value", value);
            if (!string.IsNullOrEmpty(comment))
            {
                // Each call with a comment inserts one more comment node directly before the
                // entry, whether the entry was found or just appended.
                appSettings.InsertBefore(doc.CreateComment(comment), add);
            }
        }
        #endregion

        public void Save()
        {
            doc.Save(fileName);
        }
    }
}
