/*
 * Runs TestDriverInstall.exe under Mono from the stubs folder, with DEVCON_STATE naming a folder
 * made for each test instance, so runs inside one test share device state and separate tests do
 * not.
 */
using Xunit;

namespace Tests
{
    public class DriverInstallTests
    {
        readonly string _devconState = Run.NewFolder();

        string TestDriverInstall(string arguments) =>
            Run.Mono("TestDriverInstall.exe", arguments, Run.Stubs, "DEVCON_STATE", _devconState);

        [Fact]
        public void InstallRemovesTheDeviceNodeThenInstallsTheDriver()
        {
            var output = TestDriverInstall("");

            var removed = output.IndexOf("0 device(s) were removed.");
            Assert.True(removed >= 0, output);
            Assert.True(output.IndexOf("Drivers installed successfully.") > removed, output);
        }

        [Fact]
        public void RemoveOnlyRemovesTheInstalledDeviceNode()
        {
            // Installs first so the remove run finds exactly one node.
            TestDriverInstall("");

            var output = TestDriverInstall("remove");

            Assert.Contains("1 device(s) were removed.", output);
            Assert.DoesNotContain("installed", output);
        }
    }
}
