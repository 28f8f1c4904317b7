/*
 * Marks an installed package as an INF package, adding nothing to the id.
 */
namespace UWDBootstrapper_Common.InstalledPackages
{
    public class InstalledInfPackage : InstalledPackage
    {
    }
}
