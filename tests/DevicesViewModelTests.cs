/*
 * Feeds devices into TouchCastInterface the way the native library's reports would. It then checks
 * that a new DevicesViewModel lists each address once, in report order, and that each device's Id
 * is its address.
 */
using System.Linq;
using System.Threading.Tasks;
using TouchCast.Interface;
using TouchCast.ViewModels;
using Xunit;

namespace Tests
{
    public class DevicesViewModelTests
    {
        static void Report(string ipAddr, string deviceName) =>
            TouchCastInterface.AddDevice(new TouchCastInterface.DeviceFinderData { ipAddr = ipAddr, deviceName = deviceName });

        [Fact]
        public async Task ReportedDevicesReachTheListOncePerAddress()
        {
            Report("192.0.2.1", "Living room");
            Report("192.0.2.2", "Office");
            // This has the same address as the first report, and the expected list keeps the first
            // name, Living room.
            Report("192.0.2.1", "Renamed");
            var viewModel = new DevicesViewModel();

            await viewModel.GetDevices();

            Assert.Equal(new[] { "Living room", "Office" }, viewModel.Devices.Select(device => device.Name));
            Assert.Equal(0, viewModel.GetDeviceIndex("192.0.2.1"));
            Assert.Equal(1, viewModel.GetDeviceIndex("192.0.2.2"));
            Assert.Equal(-1, viewModel.GetDeviceIndex("192.0.2.9"));
        }
    }
}
