using System;
using System.Threading.Tasks;

namespace TouchCast.Interface
{
    /// <summary>
    /// Plain data holder for one discovered receiver; Id carries the IP address passed to
    /// connect_device.
    /// </summary>
    public class TouchCastDevice
    {

        /// <summary>
        /// Holds the friendly name of the TouchCast device - this will be what the user sees
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This is the local network id (ip) of the device. This is what is used to make the connection.
        /// </summary>
        public string Id { get; set; }

        public bool IsConnected { get; set; }   
        
        public bool IsFullScreen { get; set; }

        /// <summary>
        /// Connect to this selected device
        /// </summary>
        public async void Connect()
        {
            // Runs the native connect off the calling thread; being async void, the caller returns
            // before the connection exists.
            await Task.Run(() =>
            {
                TouchCastInterface.Connect(this);
            });
        }

        /// <summary>
        /// Disconnect from this selected device
        /// </summary>
        public void DisConnect()
        {
            TouchCastInterface.DisConnect(this);
        }

        /// <summary>
        /// This sets the device to the native client in fullscreen mode
        /// </summary>
        public void SetFullScreen()
        {
            // The native call toggles, so these flags stay correct only if SetFullScreen and
            // ExitFullScreen alternate.
            TouchCastInterface.SwapFullScreenDisplay();
            IsFullScreen = true;
        }

        /// <summary>
        /// This exits fullscreen mode for the device in the native client.
        /// </summary>
        public void ExitFullScreen()
        {
            TouchCastInterface.SwapFullScreenDisplay();
            IsFullScreen = false;
        }


        public void SetExtendedScreen(bool enable, bool includeAudio)
        {
            // Calls the native export directly, bypassing the wrapper in TouchCastInterface.
            TouchCastInterface.extend_screen(enable, includeAudio);
        }
    }
    
}
