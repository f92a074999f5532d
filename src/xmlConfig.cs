using System;
using System.IO;
using System.Xml;

namespace DT_195
{
    /// <summary>
    /// The settings file, config.xml beside the program: one element per key under the root.
    /// </summary>
    public class xmlConfig
    {
        private string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml");

        /// <summary>
        /// Writes the defaults when the file is missing or holds no Language.
        /// </summary>
        public void IniReset()
        {
            if (ReadConfig("Language") == null)
            {
                WriteConfig("Language", "zh-CN");
            }
        }

        /// <summary>
        /// The stored value, or null when the file or the key is missing.
        /// </summary>
        public string ReadConfig(string key)
        {
            if (!File.Exists(path))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNode node = doc.DocumentElement.SelectSingleNode(key);
            return node == null ? null : node.InnerText;
        }

        public void WriteConfig(string key, string value)
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(path))
                doc.Load(path);
            else
                doc.AppendChild(doc.CreateElement("config"));
            XmlNode node = doc.DocumentElement.SelectSingleNode(key);
            if (node == null)
                node = doc.DocumentElement.AppendChild(doc.CreateElement(key));
            node.InnerText = value;
            doc.Save(path);
        }
    }
}
