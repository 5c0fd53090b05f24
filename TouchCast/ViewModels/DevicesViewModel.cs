using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TouchCast.Interface;

namespace TouchCast.ViewModels
{
    /// <summary>
    /// The devices found by the native library, the one the user selected and the one that is connected.
    /// </summary>
    public class DevicesViewModel
    {
        public ObservableCollection<TouchCastDevice> Devices { get; } = new ObservableCollection<TouchCastDevice>();

        private TouchCastDevice _selectedDevice;

        /// <summary>
        /// Kept here because TouchCastInterface.GetDevices builds fresh objects on each refresh.
        /// </summary>
        private TouchCastDevice _connectedDevice;

        public bool HasConnectedDevice => _connectedDevice != null;

        /// <summary>
        /// True from DisConnectDevice until the main window hears from the native library that the disconnection finished.
        /// </summary>
        public bool IsDisconnecting { get; set; }

        public Task GetDevices()
        {
            Devices.Clear();
            foreach (var device in TouchCastInterface.GetDevices())
            {
                Devices.Add(device);
            }

            return Task.CompletedTask;
        }

        public int GetDeviceIndex(string id)
        {
            for (int i = 0; i < Devices.Count; i++)
            {
                if (Devices[i].Id == id)
                    return i;
            }

            return -1;
        }

        public void SelectedDevice(int index)
        {
            _selectedDevice = index < 0 ? null : Devices[index];
        }

        public void ConnectDevice(int index)
        {
            _connectedDevice = Devices[index];
            _connectedDevice.Connect();
            _connectedDevice.IsConnected = true;
        }

        public void DisConnectDevice()
        {
            if (_connectedDevice == null)
                return;

            IsDisconnecting = true;
            _connectedDevice.DisConnect();
            _connectedDevice.IsConnected = false;
            _connectedDevice = null;
        }

        public void SwapExtendScreen(bool enable)
        {
            _connectedDevice?.SetExtendedScreen(enable, Properties.Settings.Default.TransmitAudio);
        }
    }
}
