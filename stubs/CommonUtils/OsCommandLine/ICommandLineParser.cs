// A small replacement of the maker's CommonUtils library.
namespace CommonUtils.OsCommandLine
{
    public interface ICommandLineParser
    {
        void InitCommandLineParser(string name, string description, string version);
        CommandLineParserReturnCode AddSwitch(string id, string parameters, string description);
        CommandLineParserReturnCode AddValue(string id, string parameters, string description);
        CommandLineParserReturnCode Parse(string[] args);
        CommandLineParserReturnCode IsSwitchSet(string id, out bool isSet);
        CommandLineParserReturnCode GetValue(string id, out string value);
        void Help();
    }
}
