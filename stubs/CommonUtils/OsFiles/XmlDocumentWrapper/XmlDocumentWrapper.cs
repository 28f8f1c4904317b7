// A small replacement of the maker's CommonUtils library.
using System.Xml;

namespace CommonUtils.OsFiles.XmlDocumentWrapper
{
    public class XmlDocumentWrapper : IXmlDocumentWrapper
    {
        private XmlDocument m_xmlDocument = new XmlDocument();

        public void Load(string path)
        {
            m_xmlDocument.Load(path);
        }

        public void Save(string path)
        {
            m_xmlDocument.Save(path);
        }

        public void RemoveAll()
        {
            m_xmlDocument.RemoveAll();
        }

        public XmlElement CreateElement(string name)
        {
            return m_xmlDocument.CreateElement(name);
        }

        public XmlNode AppendChild(XmlNode node)
        {
            return m_xmlDocument.AppendChild(node);
        }

        public XmlNodeList SelectNodes(string xpath)
        {
            return m_xmlDocument.SelectNodes(xpath);
        }
    }
}
