// A small replacement of the maker's CommonUtils library.
namespace CommonUtils.OsCommandLine
{
    public enum CommandLineParserReturnCode
    {
        SUCCESS,
        ARGUMENT_NOT_FOUND, // The command line did not give the argument
        ARGUMENT_ALREADY_EXISTS, // The id is registered already
        ARGUMENT_NOT_REGISTERED, // The id was never registered
        UNKNOWN_ARGUMENT, // The command line gave an argument that is not a known option
        MISSING_VALUE // An option that takes a value was given none
    }
}
