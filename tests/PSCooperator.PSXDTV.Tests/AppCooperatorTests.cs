using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using daldenia.PSXDTV;
using daldenia.PureSpace;
using daldenia.PureSpace.Cooperator;

// The tests share the named mutex, event and registry key, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSCooperator.PSXDTV.Tests
{
    public class AppCooperatorTests
    {
        /// <summary>
        /// Key under HKLM whose InstallDir value names the folder where Startup is expected to look
        /// for PSXDTV.exe.
        /// </summary>
        const string KeyName = @"software\velromex\PureSpace\PureSpace TV";
        static readonly string binDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Runs before any test touches the registry, so the variable is already set when Mono
        /// opens it.
        /// </summary>
        static AppCooperatorTests()
        {
            // Mono keeps the registry as files: keep them in a folder of the tests' own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(binDir, "registry"));
        }

        internal static WindowBoundsData Bounds(int x, int y, int width, int height, bool maximized)
        {
            WindowBoundsData wbd = new WindowBoundsData();
            wbd.Bounds = new Rectangle(x, y, width, height);
            wbd.Maximized = maximized;
            return wbd;
        }

        static void SetInstallDir(string dir)
        {
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(KeyName))
                rk.SetValue("InstallDir", dir);
        }

        [Fact]
        public void ReportsItsIdentityFromTheEmbeddedResources()
        {
            AppCooperator coop = new AppCooperator();

            Assert.Equal(new Guid("564de664-3242-4a6c-b23d-8a92ff46cf28"), coop.AppID);
            Assert.Equal("PureSpace TV (PSXDTV)", coop.Name);
            Assert.Equal("TV", coop.ShortName);
            Assert.Equal("Watch and record TV with the PSXDTV application.", coop.Description);
        }

        [Fact]
        public void StartupLaunchesPSXDTVWithTheBoundsAndReturnsOnceItIsInitialized()
        {
            string log = Path.Combine(binDir, "PSXDTV.log");
            // Deleting the old log makes the poll below wait for this run's own line.
            File.Delete(log);
            SetInstallDir(binDir);

            try
            {
                // Mono shares named events only inside one process, so the test signals for the stand-in.
                using (new EventWaitHandle(true, EventResetMode.ManualReset, Constants.InitializedEventName))
                    new AppCooperator().Startup(binDir, Bounds(10, 20, 640, 480, true));

                for (int i = 0; i < 100 && !File.Exists(log); ++i)
                    Thread.Sleep(100);
                Assert.Equal("/bounds:10,20,640,480 /maximize", File.ReadAllText(log).Trim());
            }
            finally
            {
                // Mono names the stand-in's process after mono itself, so there it is found by its command line.
                foreach (Process prc in Process.GetProcesses())
                    if (prc.ProcessName == "PSXDTV" || prc.ProcessName.StartsWith("mono") && File.ReadAllText("/proc/" + prc.Id + "/cmdline").Contains(Path.Combine(binDir, "PSXDTV.exe")))
                        prc.Kill();
            }
        }

        [Fact]
        public void StartupWithoutAnInstalledPSXDTVThrowsFileNotFound()
        {
            // With false, no exception is thrown if the key is already absent.
            Registry.LocalMachine.DeleteSubKeyTree(KeyName, false);
            FileNotFoundException ex = Assert.Throws<FileNotFoundException>(() => new AppCooperator().Startup(binDir, Bounds(0, 0, 640, 480, false)));
            Assert.Equal("application registry key open failed", ex.Message);

            // The key now opens, but the folder it names lacks PSXDTV.exe, which sits in binDir.
            SetInstallDir(Path.Combine(binDir, "registry"));
            ex = Assert.Throws<FileNotFoundException>(() => new AppCooperator().Startup(binDir, Bounds(0, 0, 640, 480, false)));
            Assert.Equal("application not founded", ex.Message);
        }
    }
}
