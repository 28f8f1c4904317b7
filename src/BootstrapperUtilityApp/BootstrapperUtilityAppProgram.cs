/*
 * Acts as the entry point: it registers the command-line options, parses them, sets the log file
 * and runs the bootstrapper utility. Main calls ParseCMD to register every switch and value and to
 * parse args. It then requires a log path unless help is requested, builds the app with the real
 * file system and XML provider, and passes it to RunBootstrapperUtilityApp. That method either
 * shows help or calls Init and then Run, stopping at the first failure. Each ReturnCode becomes
 * the process exit code, and uncaught exceptions become ERROR.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.Testing;

namespace BootstrapperUtilityApp
{
    /// <summary>
    /// Each option has an _ID that is used both to register it in ParseCMD and to query it through
    /// IsSwitchSet or GetValue, so changing one _ID constant changes both sides. The _PARAMS and
    /// _DESC strings are handed to the parser only at registration.
    /// </summary>
    public static class BootstrapperUtilityAppDefs
    {
        public const string CMD_BUNDLE_CACHE_PATH_DESC = "Path of bundle cache directory";
        public const string CMD_BUNDLE_CACHE_PATH_ID = "bundleCachePath";
        public const string CMD_BUNDLE_CACHE_PATH_PARAMS = "c|bundlecachepath";
        public const string CMD_BUNDLE_PATH_DESC = "Path of WirelessSetup.exe file";
        public const string CMD_BUNDLE_PATH_ID = "bundlePath";
        public const string CMD_BUNDLE_PATH_PARAMS = "b|bundlepath";
        public const string CMD_HELP_DESC = "Show this help message";
        public const string CMD_HELP_ID = "help";
        public const string CMD_HELP_PARAMS = "h|help";
        public const string CMD_INF_PACKAGES_DESC = "INF packages";
        public const string CMD_INF_PACKAGES_ID = "infPackages";
        public const string CMD_INF_PACKAGES_PARAMS = "ip|infpackages";
        public const string CMD_LOG_PATH_DESC = "Path of log file";
        public const string CMD_LOG_PATH_ID = "logPath";
        public const string CMD_LOG_PATH_PARAMS = "l|logpath";
        public const string CMD_MSI_PACKAGES_DESC = "MSI packages";
        public const string CMD_MSI_PACKAGES_ID = "msiPackages";
        public const string CMD_MSI_PACKAGES_PARAMS = "mp|msipackages";
        public const string CMD_PACKAGES_CACHE_PATH_DESC = "Packages cache file path";
        public const string CMD_PACKAGES_CACHE_PATH_ID = "packagesCachePath";
        public const string CMD_PACKAGES_CACHE_PATH_PARAMS = "pc|packagescachepath";
        public const string CMD_PRE_INSTALL_DESC = "Trigger pre install actions";
        public const string CMD_PRE_INSTALL_ID = "pre_install";
        public const string CMD_PRE_INSTALL_PARAMS = "preinstall";
        public const string CMD_PRE_MODIFY_DESC = "Trigger pre modify actions";
        public const string CMD_PRE_MODIFY_ID = "pre_modify";
        public const string CMD_PRE_MODIFY_PARAMS = "premodify";
        public const int PACKAGE_CACHE_MAX_CHARACTERS = 1048576;
        public const string PROGRAM_DESC = "This program provides a pre/post install actions for the INF installer.\n";
        public const string PROGRAM_NAME = "BootstrapperUtilityApp";
    }

    public class BootstrapperUtilityAppProgram
    {
        /// <summary>
        /// Help takes priority: if the help switch is set, Help is called and SUCCESS is returned
        /// without calling Init or Run. The code returned by IsSwitchSet is ignored, so only
        /// haveHelp decides. Otherwise Init must succeed before Run is called, and the first
        /// non-success code, such as MISSING_ARG from Init, is returned unchanged.
        /// </summary>
        public static ReturnCode RunBootstrapperUtilityApp(IBootstrapperUtilityApp bootstrapperUtilityApp, ICommandLineParser cmdParser, ILogger logger)
        {
            cmdParser.IsSwitchSet(BootstrapperUtilityAppDefs.CMD_HELP_ID, out var haveHelp);
            if (haveHelp)
            {
                cmdParser.Help();
                return ReturnCode.SUCCESS;
            }

            logger.Log(LogLevel.DEBUG, "RunBootstrapperUtilityApp()");

            logger.Log(LogLevel.DEBUG, "Initializing bootstrapperUtilityApp");
            var initResult = bootstrapperUtilityApp.Init(cmdParser);
            if (initResult != ReturnCode.SUCCESS)
            {
                logger.Log(LogLevel.ERROR, "Failed to initialize BootstrapperUtilityApp, error code: " + initResult);
                return initResult;
            }

            logger.Log(LogLevel.DEBUG, "Running bootstrapperUtilityApp");
            var runResult = bootstrapperUtilityApp.Run();
            if (runResult != ReturnCode.SUCCESS)
            {
                logger.Log(LogLevel.ERROR, "Failed to run BootstrapperUtilityApp, error code: " + runResult);
                return runResult;
            }

            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Every option must be registered before Parse, so each registration failure throws
        /// AddParameterException to jump straight to the catch, which logs it and returns ERROR. A
        /// failed Parse also yields ERROR, but without throwing. The parser is configured in place,
        /// and the ref reference itself is never reassigned.
        /// </summary>
        public static ReturnCode ParseCMD(string[] args, ILogger logger, ref ICommandLineParser cmdParser)
        {
            var parseResult = ReturnCode.SUCCESS;

            // Init program
            try
            {
                // Init

                var assembly = Assembly.GetExecutingAssembly();
                if (assembly == null)
                {
                    throw new ArgumentNullException(nameof(assembly));
                }

                // The version passed to the parser is the file version of the executing assembly.
                var fvInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                var version = fvInfo.FileVersion;

                cmdParser.InitCommandLineParser(BootstrapperUtilityAppDefs.PROGRAM_NAME, BootstrapperUtilityAppDefs.PROGRAM_DESC, version);

                // Allowed arguments

                // Switch to enable pre install phase.
                if (cmdParser.AddSwitch(BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID, BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_PARAMS, BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID);
                }

                // Switch to enable modify phase.
                if (cmdParser.AddSwitch(BootstrapperUtilityAppDefs.CMD_PRE_MODIFY_ID, BootstrapperUtilityAppDefs.CMD_PRE_MODIFY_PARAMS, BootstrapperUtilityAppDefs.CMD_PRE_MODIFY_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_PRE_MODIFY_ID);
                }

                // Argument - WirelessSetup.exe file path.
                if (cmdParser.AddValue(BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID, BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_PARAMS, BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID);
                }

                // Argument - bundle cache directory path.
                if (cmdParser.AddValue(BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID, BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_PARAMS, BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID);
                }

                // Argument - INF package names.
                if (cmdParser.AddValue(BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID, BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_PARAMS, BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID);
                }

                // Argument - MSI package names.
                if (cmdParser.AddValue(BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID, BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_PARAMS, BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID);
                }

                // Argument - packages cache file path.
                if (cmdParser.AddValue(BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID, BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_PARAMS, BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID);
                }

                // Argument - log file path.
                if (cmdParser.AddValue(BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID, BootstrapperUtilityAppDefs.CMD_LOG_PATH_PARAMS, BootstrapperUtilityAppDefs.CMD_LOG_PATH_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID);
                }

                // Switch to show help.
                if (cmdParser.AddSwitch(BootstrapperUtilityAppDefs.CMD_HELP_ID, BootstrapperUtilityAppDefs.CMD_HELP_PARAMS, BootstrapperUtilityAppDefs.CMD_HELP_DESC) != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException(BootstrapperUtilityAppDefs.CMD_HELP_ID);
                }

                // Parse command line input.
                var parseCMDEnum = cmdParser.Parse(args);
                if (parseCMDEnum != CommandLineParserReturnCode.SUCCESS)
                {
                    logger.Log(LogLevel.ERROR, "Failed to parse arguments, error code: " + parseCMDEnum);
                    parseResult = ReturnCode.ERROR;
                }
            }
            catch (Exception e)
            {
                logger.Log(LogLevel.ERROR, e);
                parseResult = ReturnCode.ERROR;
            }
            
            return parseResult;
        }

        /// <summary>
        /// Process entry point. The exit code is the ReturnCode value: 0 on success, 1 on error,
        /// and 2 when Init finds no package IDs.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static int Main(string[] args)
        {
            try
            {
                ICommandLineParser cmdParser = new CommandLineParser();

                // Parse errors are logged before LogFilePath is assigned below.
                var parsingCMDsResult = ParseCMD(args, Logger.Instance, ref cmdParser);
                if (parsingCMDsResult != ReturnCode.SUCCESS)
                {
                    Logger.Instance.Log(LogLevel.ERROR, "Failed to parse command line");
                    return (int)parsingCMDsResult;
                }

                // Parse log path argument
                cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID, out var logPath);
                // A log path is required unless help is requested. The exception for a missing
                // path is caught below and gives exit code 1, not MISSING_ARG.
                cmdParser.IsSwitchSet(BootstrapperUtilityAppDefs.CMD_HELP_ID, out var haveHelp);
                if (string.IsNullOrEmpty(logPath) && !haveHelp)
                {
                    throw new MissingArgumentException("LogPath argument is missing (-l)");
                }
                // This is assigned even when help is set and logPath is empty.
                Logger.Instance.LogFilePath = logPath;

                Logger.Instance.Log(LogLevel.INFO, "args = " + string.Join(" ", args));

                // The concrete logger, file system and XML provider are created only here; the app
                // and RunBootstrapperUtilityApp receive them through interfaces.
                var bootstrapperUtilityApp = new BootstrapperUtilityApp(Logger.Instance,
                    new FileSystem(new DirectoryInfoWrapper()),
                    new XmlDocumentWrapperProvider());
                var runBootstrapperUtilityAppResult = RunBootstrapperUtilityApp(bootstrapperUtilityApp, cmdParser, Logger.Instance);
                if (runBootstrapperUtilityAppResult != ReturnCode.SUCCESS)
                {
                    Logger.Instance.Log(LogLevel.ERROR, "Failed to run BootstrapperUtilityApp");
                    return (int)runBootstrapperUtilityAppResult;
                }
            }
            catch (Exception e)
            {
                // Any exception not handled inside ParseCMD or the app, such as the missing log
                // path, ends here as ERROR.
                Logger.Instance.Log(LogLevel.ERROR, e);
                return (int)ReturnCode.ERROR;
            }

            return (int)ReturnCode.SUCCESS;
        }
    }
}
