using System.Collections.Generic;
using System.Xml;
using CommonUtils.OsFiles.XmlDocumentWrapper;

namespace UWDBootstrapper_Common.InstalledPackages
{
    public class InstalledPackagesSettings
    {
        private const string INF_PACKAGES_ELEMENT = "INFPackages";
        private const string MSI_PACKAGES_ELEMENT = "MSIPackages";
        private const string PACKAGE_ELEMENT = "Package";
        private const string PACKAGE_ID_ATTRIBUTE = "PackageId";
        private const string ROOT_ELEMENT = "InstalledPackages";

        private IXmlDocumentWrapper m_xmlDocumentWrapper;

        public InstalledPackagesSettings(IXmlDocumentWrapper xmlDocumentWrapper)
        {
            m_xmlDocumentWrapper = xmlDocumentWrapper;
            InstalledINFPackages = new Dictionary<string, InstalledInfPackage>();
            InstalledMSIPackages = new Dictionary<string, InstalledPackage>();
        }

        public Dictionary<string, InstalledInfPackage> InstalledINFPackages { get; }

        public Dictionary<string, InstalledPackage> InstalledMSIPackages { get; }

        public void Load(string path)
        {
            m_xmlDocumentWrapper.Load(path);
            foreach (XmlElement element in m_xmlDocumentWrapper.SelectNodes($"/{ROOT_ELEMENT}/{INF_PACKAGES_ELEMENT}/{PACKAGE_ELEMENT}"))
            {
                var packageId = element.GetAttribute(PACKAGE_ID_ATTRIBUTE);
                InstalledINFPackages[packageId] = new InstalledInfPackage { PackageId = packageId };
            }

            foreach (XmlElement element in m_xmlDocumentWrapper.SelectNodes($"/{ROOT_ELEMENT}/{MSI_PACKAGES_ELEMENT}/{PACKAGE_ELEMENT}"))
            {
                var packageId = element.GetAttribute(PACKAGE_ID_ATTRIBUTE);
                InstalledMSIPackages[packageId] = new InstalledPackage { PackageId = packageId };
            }
        }

        public void Save(string path)
        {
            var root = m_xmlDocumentWrapper.CreateElement(ROOT_ELEMENT);
            var infPackages = root.AppendChild(m_xmlDocumentWrapper.CreateElement(INF_PACKAGES_ELEMENT));
            foreach (var package in InstalledINFPackages.Values)
            {
                infPackages.AppendChild(CreatePackageElement(package));
            }

            var msiPackages = root.AppendChild(m_xmlDocumentWrapper.CreateElement(MSI_PACKAGES_ELEMENT));
            foreach (var package in InstalledMSIPackages.Values)
            {
                msiPackages.AppendChild(CreatePackageElement(package));
            }

            m_xmlDocumentWrapper.RemoveAll();
            m_xmlDocumentWrapper.AppendChild(root);
            m_xmlDocumentWrapper.Save(path);
        }

        private XmlElement CreatePackageElement(InstalledPackage package)
        {
            var element = m_xmlDocumentWrapper.CreateElement(PACKAGE_ELEMENT);
            element.SetAttribute(PACKAGE_ID_ATTRIBUTE, package.PackageId);
            return element;
        }
    }
}
