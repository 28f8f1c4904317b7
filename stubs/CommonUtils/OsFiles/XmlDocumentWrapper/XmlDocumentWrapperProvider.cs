// A small replacement of the maker's CommonUtils library.
namespace CommonUtils.OsFiles.XmlDocumentWrapper
{
    public class XmlDocumentWrapperProvider : IXmlDocumentWrapperProvider
    {
        public IXmlDocumentWrapper GetXmlDocumentWrapper()
        {
            return new XmlDocumentWrapper();
        }
    }
}
