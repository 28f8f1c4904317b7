/*
 * Keeps two sets of installed package ids, INF and MSI, and reads or writes them as one XML file
 * through an injected document wrapper. Load fills the dictionaries from the Package elements
 * under each list element. Save rebuilds the whole document from the dictionaries, so callers edit
 * the dictionaries between the two calls. Both dictionaries are keyed by package id, which each
 * value also carries.
 */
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
            foreach (var packageId in SelectPackageIds(INF_PACKAGES_ELEMENT))
            {
                // The indexer is used rather than Add, so a repeated id overwrites instead of
                // throwing; the dictionaries are never cleared, so a second Load merges into what
                // is already held.
                InstalledINFPackages[packageId] = new InstalledInfPackage { PackageId = packageId };
            }

            foreach (var packageId in SelectPackageIds(MSI_PACKAGES_ELEMENT))
            {
                InstalledMSIPackages[packageId] = new InstalledPackage { PackageId = packageId };
            }
        }

        public void Save(string path)
        {
            var root = m_xmlDocumentWrapper.CreateElement(ROOT_ELEMENT);
            // InstalledINFPackages.Values is accepted as IEnumerable<InstalledPackage> through
            // interface covariance.
            root.AppendChild(CreatePackagesElement(INF_PACKAGES_ELEMENT, InstalledINFPackages.Values));
            root.AppendChild(CreatePackagesElement(MSI_PACKAGES_ELEMENT, InstalledMSIPackages.Values));
            // The new elements are built before the document is emptied, so the saved file holds
            // only the new root and none of the content from an earlier Load.
            m_xmlDocumentWrapper.RemoveAll();
            m_xmlDocumentWrapper.AppendChild(root);
            m_xmlDocumentWrapper.Save(path);
        }

        private XmlElement CreatePackagesElement(string name, IEnumerable<InstalledPackage> packages)
        {
            var packagesElement = m_xmlDocumentWrapper.CreateElement(name);
            foreach (var package in packages)
            {
                var element = m_xmlDocumentWrapper.CreateElement(PACKAGE_ELEMENT);
                element.SetAttribute(PACKAGE_ID_ATTRIBUTE, package.PackageId);
                packagesElement.AppendChild(element);
            }
            return packagesElement;
        }

        private IEnumerable<string> SelectPackageIds(string name)
        {
            // The XPath query runs lazily, when Load enumerates it after the file is loaded; the
            // path matches only elements, so the XmlElement cast holds.
            foreach (XmlElement element in m_xmlDocumentWrapper.SelectNodes($"/{ROOT_ELEMENT}/{name}/{PACKAGE_ELEMENT}"))
            {
                yield return element.GetAttribute(PACKAGE_ID_ATTRIBUTE);
            }
        }
    }
}
