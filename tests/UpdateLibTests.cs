/*
 * Drives UpdateLib against a local UpdateServer, with this test assembly, version 1.2.3, as the
 * host. The static constructor points application data at one temporary folder for the whole class
 * before UpdateLib runs. xUnit builds a new instance for each test, so each test's constructor
 * points the static UpdateUtils fields at a fresh server, and Dispose stops that server. Downloads
 * and staged files go under TouchCast/Updater in that folder.
 */
using System;
using System.IO;
using System.Threading;
using UpdateLib;
using UpdateLib.Updater;
using Xunit;

namespace Tests
{
    public class UpdateLibTests : IDisposable
    {
        static readonly string ApplicationData = Run.NewFolder();
        readonly UpdateServer _server = new UpdateServer();

        static UpdateLibTests()
        {
            // Under Mono ApplicationData is XDG_CONFIG_HOME and user settings go to XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ApplicationData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Run.NewFolder());
        }

        public UpdateLibTests()
        {
            // The host's version: this assembly's, 1.2.3.
            UpdateUtils.MainAssembly = typeof(UpdateLibTests).Assembly;
            UpdateUtils.ServerAddress = _server.Address;
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Only a strictly higher version counts: 1.2.4 and 1.3.0 beat 1.2.3, while an equal 1.2.3
        /// and the lower 1.1.9 and 0.9.9 do not.
        /// </summary>
        [Theory]
        [InlineData("1.2.4", true)]
        [InlineData("1.3.0", true)]
        [InlineData("1.2.3", false)]
        [InlineData("1.1.9", false)]
        [InlineData("0.9.9", false)]
        public void OnlyANewerVersionIsAvailable(string serverVersion, bool available)
        {
            _server.Version = serverVersion;

            Assert.Equal(available, UpdateCtrl.IsNewVersionAvailable());
        }

        [Fact]
        public void ASkippedVersionIsNotAvailableUntilTheListIsReset()
        {
            _server.Version = "2.0.0";

            UpdateUtils.AddVersionToIgnoreList("2.0.0");
            Assert.False(UpdateCtrl.IsNewVersionAvailable());

            UpdateUtils.ResetVersionList();
            Assert.True(UpdateCtrl.IsNewVersionAvailable());
        }

        [Fact]
        public void AnUnreachableServerGivesTheVersionErrorAndNoUpdate()
        {
            // This port was free a moment ago, so no server answers there.
            UpdateUtils.ServerAddress = "http://127.0.0.1:" + UpdateServer.FreePort();

            // -1.-1 is the error value GetCurrentVersion returns when it gets no version.
            Assert.Equal("-1.-1", UpdateUtils.GetCurrentVersion());
            Assert.False(UpdateCtrl.IsNewVersionAvailable());
        }

        [Theory]
        [InlineData("")]
        [InlineData("<html>Not found</html>")]
        public void AnAnswerThatIsNoVersionGivesTheVersionErrorAndNoUpdate(string answer)
        {
            _server.VersionAnswer = answer;

            Assert.Equal("-1.-1", UpdateUtils.GetCurrentVersion());
            Assert.False(UpdateCtrl.IsNewVersionAvailable());
        }

        [Fact]
        public void SilentUpdateDownloadsTheInstaller()
        {
            _server.Version = "2.0.0";

            UpdateCtrl.SilentUpdate();

            var msi = Path.Combine(ApplicationData, "TouchCast", "Updater", "TouchCastSetup.msi");
            // Polls for up to ten seconds, since the file may appear after SilentUpdate returns.
            Assert.True(Run.Until(() => Downloaded(msi)));
        }

        static bool Downloaded(string msi)
        {
            try
            {
                // The server sends the bytes of "installer" for any path other than the version
                // path, so the text equals it once the download is complete.
                return File.ReadAllText(msi) == "installer";
            }
            catch (IOException)
            {
                // Not there yet, or still open for the download.
                return false;
            }
        }

        [Fact]
        public void LaunchFinalizeStartsTheFinalizerOnlyWhenAnUpdateIsStaged()
        {
            var workingFolder = Run.NewFolder();
            // This sets the process-wide current directory, and the test expects the installed
            // folder to be taken relative to it.
            Directory.SetCurrentDirectory(workingFolder);
            Directory.CreateDirectory("Fendelix TouchCast");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FinalizerG.exe"), Path.Combine("Fendelix TouchCast", "FinalizerG.exe"));
            var staged = Path.Combine(ApplicationData, "TouchCast", "Updater", "Fendelix TouchCast");
            Directory.CreateDirectory(staged);
            File.WriteAllText(Path.Combine(staged, "TouchCast.exe"), "new");
            var installed = Path.Combine(workingFolder, "Fendelix TouchCast", "TouchCast.exe");

            // With Finalize false, no finalizer runs, so after two seconds the staged exe has
            // still not been copied.
            UpdateUtils.Finalize = false;
            UpdateCtrl.LaunchFinalize();
            Thread.Sleep(2000);
            Assert.False(File.Exists(installed));

            UpdateUtils.Finalize = true;
            UpdateCtrl.LaunchFinalize();
            Assert.True(Run.Until(() => File.Exists(installed)));
        }
    }
}
