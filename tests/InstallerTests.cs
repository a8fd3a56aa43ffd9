/*
 * Runs NavisionUtilsInstaller.Install against a fresh temp folder that each test fills with copies
 * of the DLL and of the regasm and gacutil tools from the test output folder. The constructor
 * points MONO_GAC_PREFIX into that folder, so the GAC install lands in a private prefix. Dispose
 * restores the working directory and clears the variable.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Xunit;

namespace Alsavan.Navision.Tests
{
    /// <summary>
    /// NavisionUtilsInstaller run as InstallUtil runs it, in a folder laid out as the setup leaves it.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        private readonly string previousDir = Environment.CurrentDirectory;
        /// <summary>
        /// Ends with a separator, so dir + name builds paths inside it, and it equals the TargetDir
        /// the installer saves.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;

        public InstallerTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("MONO_GAC_PREFIX", Path.Combine(dir, "prefix"));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousDir;
            Environment.SetEnvironmentVariable("MONO_GAC_PREFIX", null);
        }

        private void layOut(params string[] files)
        {
            foreach (string file in files)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
        }

        private Hashtable install(string currentDir)
        {
            // Set before the installer is built, so the tests show the installer finds its files
            // through DP_TargetDir rather than the working directory.
            Environment.CurrentDirectory = currentDir;
            NavisionUtils.NavisionUtilsInstaller installer = new NavisionUtils.NavisionUtilsInstaller();
            installer.Context = new InstallContext();
            installer.Context.Parameters["DP_TargetDir"] = dir;
            Hashtable state = new Hashtable();
            installer.Install(state);
            return state;
        }

        [Fact]
        public void InstallRegistersTheDllAndPutsItInTheGac()
        {
            layOut("Alsavan.Navision.Utils.dll", "regasm.exe", "gacutil.exe");

            // The working directory is a subfolder without the DLL, yet the saved state must still
            // hold dir as TargetDir.
            Assert.Equal(dir, install(Directory.CreateDirectory(dir + "elsewhere").FullName)["TargetDir"]);
            Assert.True(Directory.Exists(Path.Combine(dir, "prefix/lib/mono/gac/Alsavan.Navision.Utils")));
        }

        [Fact]
        public void InstallFailsWithoutTheToolsOrTheDll()
        {
            // Each install lacks part of the layout, first the tools and then the DLL, and both
            // must throw with the same message.
            layOut("Alsavan.Navision.Utils.dll");
            Assert.Equal("Failed to install the Alsavan Navision Utils DLL", Assert.Throws<InstallException>(() => install(dir)).Message);

            File.Delete(dir + "Alsavan.Navision.Utils.dll");
            layOut("regasm.exe", "gacutil.exe");
            Assert.Equal("Failed to install the Alsavan Navision Utils DLL", Assert.Throws<InstallException>(() => install(dir)).Message);
        }
    }
}
