using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TouchCast.ViewModels;
using Serilog;
using Serilog.Core;
using TouchCast.Interface;
using Task = System.Threading.Tasks.Task;

namespace TouchCast.Controls
{
    /// <summary>
    /// This contains all the user interaction related functions and interactions like mouse-over in here. 
    /// </summary>
    public partial class ListAndMirror : UserControl
    {

        /// <summary>
        /// Action to help coordinate clicks inside the various buttons displayed on-top of the mirrored screens.
        /// These actions prevent those clicks (or pressed and dragged releases to be specific) from where the mouse is released.
        /// This is to prevent a connection from happening or other click events from propagating to other portions of the user interface.
        /// </summary>
        public void SomethingClicked()
        {
            // Null when nothing has subscribed; the null-conditional call makes that a no-op.
            SomethingWasClicked?.Invoke();
        }


        /// <summary>
        /// Event handler for clicking on a mirror screen or item. This will coordinate between that action and the DataContext
        /// which is the ViewModel for the main window functions - which includes the ListAndMirror user control. The selected 
        /// device index will be processed and the clicked device will update the display to the user with the appropriate items.
        /// This does not make the connection. That function is accomplished by using the Mirror button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SomethingClicked();
            // SelectedIndex can be -1 when the list has no selection; the view model receives it
            // unchanged.
            _vm.SelectedDevice(DeviceList.SelectedIndex);
        }

        /// <summary>
        /// The device list scrolls like any other container.
        /// This handler is called when that occurs to alert the viewer to a change in the display.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            SomethingClicked();
        }

        /// <summary>
        /// Asks the Device View Model, if one has been set, to request the available devices.
        /// </summary>
        public async void GetDevices()
        {
            if (_vm == null) return;
            await _vm.GetDevices();
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            SomethingClicked();
        }

        private void DeviceItemGrid_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void DeviceItemGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            
        }

        public void SetDataContext(DevicesViewModel devicesVm)
        {
            _vm = devicesVm;
            DataContext = _vm;
        }

        /// <summary>
        /// async void event handler: the UI stays responsive while waiting for the disconnect.
        /// </summary>
        private async void Mirror_Click(object sender, RoutedEventArgs e)
        {
            // Before sending a connection signal to a device, first check if we already have a device connected.
            // If we do, disconnect that device
            if (_vm.HasConnectedDevice)
            {
                Log.Logger.Information("Disconnecting currently connected device");
                // The disconnect starts asynchronously, so IsDisconnecting is checked next rather
                // than assuming it has finished.
                _vm.DisConnectDevice();
            }

            // If the device is in the process of disconnecting, wait until that operation is complete before starting a new one
            if (_vm.IsDisconnecting)
            {
                Log.Logger.Information("Device is still disconnecting");
                // Polls every 250 ms on a pool thread. There is no timeout, so if IsDisconnecting
                // never clears, the connect never happens.
                await Task.Run(async () =>
                {
                    while (_vm.IsDisconnecting)
                    {
                        await Task.Delay(250);
                    }
                });
            }

            // Get the id (ip address) of the device we are connecting to, then pass that ID to get the device index.
            Log.Logger.Information("Connecting to device");
            // The button's Tag is bound to the device Id (IP address) in the item template; the
            // as-cast yields null if Tag holds another type.
            string id = ((Button)sender).Tag as string;
            int index = _vm.GetDeviceIndex(id);
            _vm.ConnectDevice(index);
        }

        private void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            Log.Logger.Information("Disconnecting device");
            _vm.DisConnectDevice();
        }

        

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            Log.Logger.Information("Extending screen");
            _vm.SwapExtendScreen(true);

        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            Log.Logger.Information("Turning off Extend screen");
            _vm.SwapExtendScreen(false);

        }

        private void DeviceList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
    }
}
