/*
 * Lists the phases Run dispatches on; UNKNOWN is the default.
 */
namespace BootstrapperUtilityApp
{
    public enum InstallPhase
    {
        UNKNOWN,
        PRE_INSTALL,
        PRE_MODIFY
    }
}
