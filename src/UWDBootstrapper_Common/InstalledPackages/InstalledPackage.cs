/*
 * Base record for an installed package, holding only its package id.
 */
namespace UWDBootstrapper_Common.InstalledPackages
{
    public class InstalledPackage
    {
        public string PackageId { get; set; }
    }
}
