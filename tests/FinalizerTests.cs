/*
 * Runs FinalizerG.exe under Mono with a fresh working folder and a fresh application data folder,
 * passed through XDG_CONFIG_HOME. The finalizer is expected to copy everything under
 * Updater/Fendelix TouchCast, subfolders included, over the Fendelix TouchCast folder of the
 * working folder. It must also write two lines to update.log in Updater.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class FinalizerTests
    {
        readonly string _applicationData = Run.NewFolder();
        readonly string _workingFolder = Run.NewFolder();

        string Updater => Path.Combine(_applicationData, "TouchCast", "Updater");
        string Installed(string file) => Path.Combine(_workingFolder, "Fendelix TouchCast", file);

        void FinalizerG() => Run.Mono("FinalizerG.exe", "", _workingFolder, "XDG_CONFIG_HOME", _applicationData);

        [Fact]
        public void StagedFilesReplaceTheInstalledOnes()
        {
            var staged = Path.Combine(Updater, "Fendelix TouchCast");
            Directory.CreateDirectory(Path.Combine(staged, "Win10Driver"));
            File.WriteAllText(Path.Combine(staged, "TouchCast.exe"), "new");
            File.WriteAllText(Path.Combine(staged, "Win10Driver", "DisplayProxy.inf"), "driver");
            Directory.CreateDirectory(Installed(""));
            // An older file that the staged one must overwrite.
            File.WriteAllText(Installed("TouchCast.exe"), "old");

            FinalizerG();

            Assert.Equal("new", File.ReadAllText(Installed("TouchCast.exe")));
            Assert.Equal("driver", File.ReadAllText(Installed(Path.Combine("Win10Driver", "DisplayProxy.inf"))));
            Assert.Equal("Updating files\nFinished\n", File.ReadAllText(Path.Combine(Updater, "update.log")));
        }

        [Fact]
        public void NothingStagedCopiesNothingAndStillLogs()
        {
            Directory.CreateDirectory(Updater);

            FinalizerG();

            // With nothing staged, the installed folder is not even created, yet the log holds the
            // same two lines.
            Assert.False(Directory.Exists(Installed("")));
            Assert.Equal("Updating files\nFinished\n", File.ReadAllText(Path.Combine(Updater, "update.log")));
        }
    }
}
