/*
 * Runs the pre-install and pre-modify steps of a bundle installer using parsed command-line
 * values. Init reads the pre_install and pre_modify switches and picks an InstallPhase. For either
 * phase it loads the paths and the comma-separated INF and MSI package IDs into fields, and Run
 * then dispatches on that phase. PreInstall copies the folder holding the bundle into the bundle
 * cache and writes a new package settings file. PreModify loads that file, replaces its MSI
 * entries and adds any missing INF entries; Init must run before Run, since Run only reads the
 * fields Init fills.
 */
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UWDBootstrapper_Common.InstalledPackages;

namespace BootstrapperUtilityApp
{
    public class BootstrapperUtilityApp : IBootstrapperUtilityApp
    {
        private string m_bundleCachePath;

        private string m_bundlePath;

        private IFileSystem m_fileSystem;

        /// <summary>
        /// Both package lists start empty and are filled only by InitPreWork, so they stay empty
        /// when neither phase switch is given.
        /// </summary>
        private List<string> m_infPackages;

        /// <summary>
        /// Keeps its default, UNKNOWN, unless Init sees one of the two phase switches; Run does
        /// nothing for UNKNOWN.
        /// </summary>
        private InstallPhase m_installPhase;

        private ILogger m_logger;

        private List<string> m_msiPackages;

        /// <summary>
        /// Path of the package settings file that PreInstall writes and PreModify reads back and
        /// saves again.
        /// </summary>
        private string m_packagesCachePath;

        private IXmlDocumentWrapperProvider m_xmlDocumentWrapperProvider;

        public BootstrapperUtilityApp(ILogger logger, IFileSystem fileSystem, IXmlDocumentWrapperProvider xmlDocumentWrapperProvider)
        {
            m_logger = logger;
            m_fileSystem = fileSystem;
            m_xmlDocumentWrapperProvider = xmlDocumentWrapperProvider;
            m_bundlePath = string.Empty;
            m_bundleCachePath = string.Empty;
            m_infPackages = new List<string>();
            m_msiPackages = new List<string>();
        }

        public ReturnCode Init(ICommandLineParser cmdParser)
        {
            m_logger.Log(LogLevel.DEBUG, "Init()");
            // ARGUMENT_NOT_FOUND is accepted here, so an absent switch just reads as false; any
            // other non-success code aborts Init with ERROR.
            var preInstallParsingResult = cmdParser.IsSwitchSet(BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID, out var isPreInstall);
            if (preInstallParsingResult != CommandLineParserReturnCode.SUCCESS && preInstallParsingResult != CommandLineParserReturnCode.ARGUMENT_NOT_FOUND)
            {
                m_logger.Log(LogLevel.ERROR, $"Failed to get argument \"{BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID}\", error code: {preInstallParsingResult}");
                return ReturnCode.ERROR;
            }
            
            var preModifyParsingResult = cmdParser.IsSwitchSet(BootstrapperUtilityAppDefs.CMD_PRE_MODIFY_ID, out var isPreModify);
            if (preModifyParsingResult != CommandLineParserReturnCode.SUCCESS && preModifyParsingResult != CommandLineParserReturnCode.ARGUMENT_NOT_FOUND)
            {
                m_logger.Log(LogLevel.ERROR, $"Failed to get argument \"{BootstrapperUtilityAppDefs.CMD_PRE_MODIFY_ID}\", error code: {preModifyParsingResult}");
                return ReturnCode.ERROR;
            }

            // The two phases exclude each other. With neither switch set, Init still returns
            // SUCCESS and leaves the phase UNKNOWN, so Run later returns SUCCESS without doing any
            // work.
            if (isPreInstall && isPreModify)
            {
                m_logger.Log(LogLevel.ERROR, "Both pre_install and pre_modify switch are enabled");
                return ReturnCode.ERROR;
            }
            
            if (isPreInstall)
            {
                m_installPhase = InstallPhase.PRE_INSTALL;
                var initResult = InitPreWork(cmdParser);
                if (initResult != ReturnCode.SUCCESS)
                {
                    m_logger.Log(LogLevel.ERROR, $"Failed to initialize PreWork, error code: {initResult}");
                    return initResult;
                }
            }
            else if (isPreModify)
            {
                m_installPhase = InstallPhase.PRE_MODIFY;
                var initResult = InitPreWork(cmdParser);
                if (initResult != ReturnCode.SUCCESS)
                {
                    m_logger.Log(LogLevel.ERROR, $"Failed to initialize PreWork, error code: {initResult}");
                    return initResult;
                }
            }

            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Returns the code from the phase method, or SUCCESS when the phase is UNKNOWN. Only
        /// PreInstall receives the bundle paths; PreModify uses just the package lists and the
        /// packages cache path.
        /// </summary>
        public ReturnCode Run()
        {
            m_logger.Log(LogLevel.DEBUG, "Run()");
            var runResult = ReturnCode.SUCCESS;
            if (m_installPhase == InstallPhase.PRE_INSTALL)
            {
                runResult = PreInstall(m_bundlePath, m_bundleCachePath);
            }
            else if (m_installPhase == InstallPhase.PRE_MODIFY)
            {
                runResult = PreModify();
            }
            return runResult;
        }

        /// <summary>
        /// Both phases share this method, so PreModify also needs both bundle paths even though it
        /// never uses them. The bundle path, the bundle cache path and the packages cache path are
        /// mandatory, and any non-success code for them, including ARGUMENT_NOT_FOUND, returns
        /// ERROR. The INF and MSI lists are each optional, but together they must yield at least
        /// one ID.
        /// </summary>
        private ReturnCode InitPreWork(ICommandLineParser cmdParser)
        {
            var parsingResult = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID, out m_bundlePath);
            if (parsingResult != CommandLineParserReturnCode.SUCCESS)
            {
                m_logger.Log(LogLevel.ERROR, $"Failed to get argument \"{BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID}\", error code: {parsingResult}");
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.INFO, "m_bundlePath = " + m_bundlePath);
            
            parsingResult = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID, out m_bundleCachePath);
            if (parsingResult != CommandLineParserReturnCode.SUCCESS)
            {
                m_logger.Log(LogLevel.ERROR, $"Failed to get argument \"{BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID}\", error code: {parsingResult}");
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.INFO, "m_bundleCachePath = " + m_bundleCachePath);
            
            parsingResult = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID, out var infPackagesStr);
            if (parsingResult != CommandLineParserReturnCode.SUCCESS && parsingResult != CommandLineParserReturnCode.ARGUMENT_NOT_FOUND)
            {
                m_logger.Log(LogLevel.ERROR, $"Failed to get argument \"{BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID}\", error code: {parsingResult}");
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.INFO, "infPackagesStr = " + infPackagesStr);
            if (!string.IsNullOrEmpty(infPackagesStr))
            {
                // Splits on commas without trimming, so "drvA,drvB" adds two IDs, while a null or
                // empty value adds none.
                m_infPackages.AddRange(infPackagesStr.Split(','));
            }

            parsingResult = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID, out var msiPackagesStr);
            if (parsingResult != CommandLineParserReturnCode.SUCCESS && parsingResult != CommandLineParserReturnCode.ARGUMENT_NOT_FOUND)
            {
                m_logger.Log(LogLevel.ERROR, $"Failed to get argument \"{BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID}\", error code: {parsingResult}");
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.INFO, "msiPackagesStr = " + msiPackagesStr);
            if (!string.IsNullOrEmpty(msiPackagesStr))
            {
                m_msiPackages.AddRange(msiPackagesStr.Split(','));
            }

            // This check runs before the packages cache path is read, so a call that lacks both
            // package lists and the cache path reports MISSING_ARG rather than ERROR.
            if (m_infPackages.Count() == 0 && m_msiPackages.Count() == 0)
            {
                m_logger.Log(LogLevel.ERROR, "No MSI or INF detected");
                return ReturnCode.MISSING_ARG;
            }
            
            parsingResult = cmdParser.GetValue(BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID, out m_packagesCachePath);
            if (parsingResult != CommandLineParserReturnCode.SUCCESS)
            {
                m_logger.Log(LogLevel.ERROR, $"Failed to get argument \"{BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID}\", error code: {parsingResult}");
                return ReturnCode.ERROR;
            }
            m_logger.Log(LogLevel.INFO, "m_infCachePath = " + m_packagesCachePath);
            
            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Any exception from the copy, the settings construction, an Add or the Save is logged and
        /// becomes ERROR, so the caller sees only a return code. Files copied before a later
        /// failure are not removed.
        /// </summary>
        private ReturnCode PreInstall(string bundlePath, string bundleCachePath)
        {
            m_logger.Log(LogLevel.DEBUG, "PreInstall(" + bundlePath + ", " + bundleCachePath + ")");
            try
            {
                // Gives the folder that contains the bundle: "D:\Setup\bundle.exe" yields
                // "D:\Setup". Path.GetDirectoryName returns null for a root path, and that case is
                // turned into an exception here.
                var installerFolder = Path.GetDirectoryName(bundlePath);
                if (installerFolder == null)
                {
                    throw new ArgumentNullException(nameof(installerFolder));
                }

                m_logger.Log(LogLevel.DEBUG, "Copy installer folder \"" + installerFolder + "\" to cache folder: \"" + bundleCachePath + "\"");
                m_fileSystem.DirectoryCopy(installerFolder, bundleCachePath, true);

                // The settings object is built from scratch rather than loaded, so earlier content
                // at the packages cache path is not merged in.
                var packagesSettings = new InstalledPackagesSettings(m_xmlDocumentWrapperProvider.GetXmlDocumentWrapper());
                foreach (var package in m_infPackages)
                {
                    var infPackage = new InstalledInfPackage { PackageId = package };
                    packagesSettings.InstalledINFPackages.Add(package, infPackage);
                }

                foreach (var package in m_msiPackages)
                {
                    var msiPackage = new InstalledPackage { PackageId = package };
                    packagesSettings.InstalledMSIPackages.Add(package, msiPackage);
                }

                packagesSettings.Save(m_packagesCachePath);
            }
            catch (Exception e)
            {
                m_logger.Log(LogLevel.ERROR, e);
                return ReturnCode.ERROR;
            }

            return ReturnCode.SUCCESS;
        }

        private ReturnCode PreModify()
        {
            m_logger.Log(LogLevel.DEBUG, "PreModify()");
            try
            {

                // Unlike PreInstall, this starts from the file that PreInstall saved, so that file
                // has to exist at the packages cache path; if Load throws, the method returns
                // ERROR.
                var packagesSettings = new InstalledPackagesSettings(m_xmlDocumentWrapperProvider.GetXmlDocumentWrapper());
                packagesSettings.Load(m_packagesCachePath);

                // MSI entries are replaced as a whole. Cached {X} with argument {Y} gives {Y}, and
                // with no MSI argument no MSI entries remain.
                packagesSettings.InstalledMSIPackages.Clear();
                foreach (var package in m_msiPackages)
                {
                    var msiPackage = new InstalledPackage { PackageId = package };
                    packagesSettings.InstalledMSIPackages.Add(package, msiPackage);
                }

                // INF entries are only ever added. Cached {A,B} with arguments {B,C} gives
                // {A,B,C}, and the ContainsKey check keeps B from being added a second time.
                foreach (var package in m_infPackages)
                {
                    if (!packagesSettings.InstalledINFPackages.ContainsKey(package))
                    {
                        var infPackage = new InstalledInfPackage { PackageId = package };
                        packagesSettings.InstalledINFPackages.Add(package, infPackage);
                    }
                }

                packagesSettings.Save(m_packagesCachePath);
            }
            catch (Exception e)
            {
                m_logger.Log(LogLevel.ERROR, e);
                return ReturnCode.ERROR;
            }

            return ReturnCode.SUCCESS;
        }
    }
}
