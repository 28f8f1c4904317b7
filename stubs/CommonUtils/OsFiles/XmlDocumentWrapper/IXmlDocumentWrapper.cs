// A small replacement of the maker's CommonUtils library.
using System.Xml;

namespace CommonUtils.OsFiles.XmlDocumentWrapper
{
    public interface IXmlDocumentWrapper
    {
        void Load(string path);
        void Save(string path);
        void RemoveAll();
        XmlElement CreateElement(string name);
        XmlNode AppendChild(XmlNode node);
        XmlNodeList SelectNodes(string xpath);
    }
}
