namespace BootstrapperUtilityApp
{
    /// <summary>
    /// These values are also the process exit codes returned from Main.
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
        ERROR = 1, // An error occurred
        MISSING_ARG = 2 // One or more of the input arguments are missing
    }
}
