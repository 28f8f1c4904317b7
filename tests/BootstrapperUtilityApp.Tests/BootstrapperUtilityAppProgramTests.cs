/*
 * End-to-end tests that drive BootstrapperUtilityAppProgram.Main with real files. Each test gets a
 * fresh temp folder holding a fake installer: an exe, an inf, and an msi in a subfolder. It then
 * runs Main with an argument array and checks the exit code, the copied cache, the packages.xml
 * that Main writes and the console text.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonUtils.OsDebugLog;
using Xunit;

namespace BootstrapperUtilityApp.Tests
{
    public class BootstrapperUtilityAppProgramTests : IDisposable
    {
        private string m_tempDir;

        public BootstrapperUtilityAppProgramTests()
        {
            // The random folder name keeps test instances, which xUnit creates once per test, from
            // sharing files.
            m_tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(m_tempDir, "installer", "sub"));
            File.WriteAllText(Path.Combine(m_tempDir, "installer", "WirelessSetup.exe"), "exe");
            File.WriteAllText(Path.Combine(m_tempDir, "installer", "driver.inf"), "inf");
            File.WriteAllText(Path.Combine(m_tempDir, "installer", "sub", "package.msi"), "msi");
        }

        public void Dispose()
        {
            // The logger is a shared singleton, so its file path is cleared before the folder
            // holding run.log is deleted.
            Logger.Instance.LogFilePath = null;
            Directory.Delete(m_tempDir, true);
        }

        private string TempPath(string name)
        {
            return Path.Combine(m_tempDir, name);
        }

        private int RunMain(string phase, string packages)
        {
            // The line is split on spaces with empty entries dropped, so paths must hold no
            // spaces, and an empty packages string adds no argument.
            var args = $"{phase} -b {TempPath("installer/WirelessSetup.exe")} -c {TempPath("cache")} {packages} --pc {TempPath("packages.xml")} -l {TempPath("run.log")}";
            return BootstrapperUtilityAppProgram.Main(args.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }

        private string[] PackageIds(string list)
        {
            // Reads packages.xml with LINQ to XML, apart from the code under test, and returns the
            // ids in document order for a list such as "MSIPackages".
            return XDocument.Load(TempPath("packages.xml")).Root.Element(list).Elements("Package")
                .Select(package => (string)package.Attribute("PackageId")).ToArray();
        }

        private string RunMainWithConsole(string[] args, out int exitCode)
        {
            var output = new StringWriter();
            var consoleOut = Console.Out;
            Console.SetOut(output);
            try
            {
                exitCode = BootstrapperUtilityAppProgram.Main(args);
            }
            finally
            {
                // Restored in finally so that a throwing Main cannot leave later tests writing
                // into this buffer.
                Console.SetOut(consoleOut);
            }
            return output.ToString();
        }

        [Fact]
        public void HelpPrintsUsage()
        {
            var output = RunMainWithConsole(new[] { "-h", "-l", TempPath("run.log") }, out var exitCode);

            Assert.Equal(0, exitCode);
            Assert.Contains("BootstrapperUtilityApp", output);
            Assert.Contains("--preinstall", output);
            Assert.Contains("Path of bundle cache directory", output);

            // Help also works with no -l, while --preinstall alone fails for the missing log path,
            // so help is handled before that check.
            Assert.Contains("--preinstall", RunMainWithConsole(new[] { "-h" }, out exitCode));
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void PreInstallCopiesInstallerFolderAndWritesPackagesCache()
        {
            // Finding sub/package.msi in the cache shows that the installer folder is copied
            // together with its subfolders.
            Assert.Equal(0, RunMain("--preinstall", "--ip infA,infB --mp msiA,msiB"));

            Assert.True(File.Exists(TempPath("cache/WirelessSetup.exe")));
            Assert.True(File.Exists(TempPath("cache/driver.inf")));
            Assert.True(File.Exists(TempPath("cache/sub/package.msi")));
            Assert.Equal(new[] { "infA", "infB" }, PackageIds("INFPackages"));
            Assert.Equal(new[] { "msiA", "msiB" }, PackageIds("MSIPackages"));
            Assert.Contains("args = --preinstall", File.ReadAllText(TempPath("run.log")));
        }

        [Fact]
        public void PreModifyReplacesMsiPackagesAndAddsMissingInfPackages()
        {
            Assert.Equal(0, RunMain("--preinstall", "--ip infA,infB --mp msiA,msiB"));
            // A second pre-install over the existing cache and packages.xml must also succeed.
            Assert.Equal(0, RunMain("--preinstall", "--ip infA,infB --mp msiA,msiB"));

            Assert.Equal(0, RunMain("--premodify", "--ip infB,infC --mp msiC"));

            // INF ids are merged: infB is kept once and infC is added after the old ones, while
            // the MSI list is replaced by msiC alone.
            Assert.Equal(new[] { "infA", "infB", "infC" }, PackageIds("INFPackages"));
            Assert.Equal(new[] { "msiC" }, PackageIds("MSIPackages"));
        }

        /// <summary>
        /// Cases in order: no -l; an unknown option; -l with no value; both phase switches; no --ip
        /// or --mp (exit 2); no -b; and pre-modify before any packages.xml exists, whose load
        /// failure shows up as FileNotFoundException.
        /// </summary>
        [Theory]
        [InlineData(1, "LogPath argument is missing (-l)", "--preinstall")]
        [InlineData(1, "Failed to parse command line", "--bogus -l {0}/run.log")]
        [InlineData(1, "Failed to parse command line", "-l")]
        [InlineData(1, "Both pre_install and pre_modify switch are enabled", "--preinstall --premodify -l {0}/run.log")]
        [InlineData(2, "No MSI or INF detected", "--preinstall -b {0}/installer/WirelessSetup.exe -c {0}/cache --pc {0}/packages.xml -l {0}/run.log")]
        [InlineData(1, "Failed to get argument \"bundlePath\"", "--preinstall -c {0}/cache --ip infA --pc {0}/packages.xml -l {0}/run.log")]
        [InlineData(1, "FileNotFoundException", "--premodify -b {0}/installer/WirelessSetup.exe -c {0}/cache --ip infA --pc {0}/packages.xml -l {0}/run.log")]
        public void ErrorsEndWithReturnCode(int expectedExitCode, string expectedLog, string args)
        {
            // {0} becomes the temp folder, and this split keeps empty entries, so the data strings
            // use single spaces.
            var output = RunMainWithConsole(string.Format(args, m_tempDir).Split(' '), out var exitCode);

            Assert.Equal(expectedExitCode, exitCode);
            Assert.Contains(expectedLog, output);
        }
    }
}
