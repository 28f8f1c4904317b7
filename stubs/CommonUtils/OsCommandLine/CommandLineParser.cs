// A small replacement of the maker's CommonUtils library.
using System;
using System.Collections.Generic;
using Mono.Options;

namespace CommonUtils.OsCommandLine
{
    public class CommandLineParser : ICommandLineParser
    {
        private string m_description;

        private string m_name;

        private OptionSet m_optionSet = new OptionSet();

        private Dictionary<string, bool> m_switches = new Dictionary<string, bool>();

        private Dictionary<string, string> m_values = new Dictionary<string, string>();

        private string m_version;

        public void InitCommandLineParser(string name, string description, string version)
        {
            m_name = name;
            m_description = description;
            m_version = version;
        }

        public CommandLineParserReturnCode AddSwitch(string id, string parameters, string description)
        {
            if (m_switches.ContainsKey(id) || m_values.ContainsKey(id))
            {
                return CommandLineParserReturnCode.ARGUMENT_ALREADY_EXISTS;
            }
            m_switches.Add(id, false);
            m_optionSet.Add(parameters, description, value => m_switches[id] = value != null);
            return CommandLineParserReturnCode.SUCCESS;
        }

        public CommandLineParserReturnCode AddValue(string id, string parameters, string description)
        {
            if (m_switches.ContainsKey(id) || m_values.ContainsKey(id))
            {
                return CommandLineParserReturnCode.ARGUMENT_ALREADY_EXISTS;
            }
            m_values.Add(id, null);
            m_optionSet.Add(parameters + "=", description, value => m_values[id] = value);
            return CommandLineParserReturnCode.SUCCESS;
        }

        public CommandLineParserReturnCode Parse(string[] args)
        {
            try
            {
                if (m_optionSet.Parse(args).Count > 0)
                {
                    return CommandLineParserReturnCode.UNKNOWN_ARGUMENT;
                }
            }
            catch (OptionException)
            {
                return CommandLineParserReturnCode.MISSING_VALUE;
            }
            return CommandLineParserReturnCode.SUCCESS;
        }

        public CommandLineParserReturnCode IsSwitchSet(string id, out bool isSet)
        {
            if (!m_switches.TryGetValue(id, out isSet))
            {
                return CommandLineParserReturnCode.ARGUMENT_NOT_REGISTERED;
            }
            return isSet ? CommandLineParserReturnCode.SUCCESS : CommandLineParserReturnCode.ARGUMENT_NOT_FOUND;
        }

        public CommandLineParserReturnCode GetValue(string id, out string value)
        {
            if (!m_values.TryGetValue(id, out value))
            {
                return CommandLineParserReturnCode.ARGUMENT_NOT_REGISTERED;
            }
            return value != null ? CommandLineParserReturnCode.SUCCESS : CommandLineParserReturnCode.ARGUMENT_NOT_FOUND;
        }

        public void Help()
        {
            Console.WriteLine(m_name + " " + m_version);
            Console.WriteLine(m_description);
            m_optionSet.WriteOptionDescriptions(Console.Out);
        }
    }
}
