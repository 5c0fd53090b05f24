/*
 * Wraps the native library entry points and the Win32 SendMessage call in static methods, and
 * keeps one shared list of discovered devices. Init has to run first: it gives the window handle
 * to the native side and stores it for ChangeAudioSetting. StartSearching clears the list and
 * starts discovery. AddDevice appends each reported device unless its IP is already listed, and
 * GetDevices turns the list into new TouchCastDevice objects. Connection, mirroring, screen and
 * resolution calls go straight to the native library, while disconnection runs on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using Serilog;
using Serilog.Core;

namespace TouchCast.Interface
{
    /// <summary>
    /// This is the class that interfaces with the C++ dll. All inter-op functions and C# calls should be defined here
    /// </summary>
    public static class TouchCastInterface
    {
        /// <summary>
        /// Holds the handle given to Init. ChangeAudioSetting sends its message to this window, so
        /// it depends on Init having run.
        /// </summary>
        private static IntPtr HWND;

        /// <summary>
        /// Passed by reference to get_device_info, which fills it in place. Struct fields are laid
        /// out in sequence, so their order and sizes define the memory the native side reads and
        /// writes, and changing either changes that layout.
        /// </summary>
        public struct DeviceFinderData {
            public char localIp;
            /// <summary>
            /// Each string is an inline buffer of SizeConst characters inside the struct rather
            /// than a pointer, and longer text is truncated to fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string ipAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
            public string deviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string deviceVersion;
        };

        // External functions in native dll
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, StringBuilder lParam);

        /// <summary>
        /// These imports use the DllImport defaults, so string arguments are marshalled as ANSI and
        /// bool as a 4-byte Win32 BOOL. The native signatures have to match those sizes.
        /// </summary>
        [DllImport("NativeLib.dll", EntryPoint = "initialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern void initialize(IntPtr hwnd);
        [DllImport("NativeLib.dll", EntryPoint = "get_device_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern void get_device_info(ref DeviceFinderData dfd);
        [DllImport("NativeLib.dll", EntryPoint = "search_for_devices", CallingConvention = CallingConvention.Cdecl)]
        public static extern void search_for_devices(bool enable);
        [DllImport("NativeLib.dll", EntryPoint = "StopSendingCapture", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopSendingCapture();
        [DllImport("NativeLib.dll", EntryPoint = "disconnect_device", CallingConvention = CallingConvention.Cdecl)]
        public static extern void disconnect_device();
        [DllImport("NativeLib.dll", EntryPoint = "StartSendingCapture", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StartSendingCapture(bool includeAudio);
        [DllImport("NativeLib.dll", EntryPoint = "swap_full_screen_display", CallingConvention = CallingConvention.Cdecl)]
        public static extern void swap_full_screen_display();
        [DllImport("NativeLib.dll", EntryPoint = "resolution_changed", CallingConvention = CallingConvention.Cdecl)]
        public static extern void resolution_changed(bool includeAudio);
        [DllImport("NativeLib.dll", EntryPoint = "mirror", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirror();
        [DllImport("NativeLib.dll", EntryPoint = "connect_only", CallingConvention = CallingConvention.Cdecl)]
        public static extern void connect_only();
        [DllImport("NativeLib.dll", EntryPoint = "connect_device", CallingConvention = CallingConvention.Cdecl)]
        public static extern void connect_device(string ipAddr);
        [DllImport("NativeLib.dll", EntryPoint = "extend_screen", CallingConvention = CallingConvention.Cdecl)]
        public static extern void extend_screen(bool enable, bool includeAudio);
        [DllImport("NativeLib.dll", EntryPoint = "enlarge_screen", CallingConvention = CallingConvention.Cdecl)]
        public static extern void enlarge_screen();
        [DllImport("NativeLib.dll", EntryPoint = "shut_down", CallingConvention = CallingConvention.Cdecl)]
        public static extern void shut_down();
        [DllImport("NativeLib.dll", EntryPoint = "stop_revm", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stop_revm();

        /// <summary>
        /// Initializes the interface with the window handle
        /// </summary>
        /// <param name="hwnd"></param>
        public static void Init(IntPtr hwnd)
        {
            initialize(hwnd);
            HWND = hwnd;
            
        }

        public static DeviceFinderData GetDevData()
        {
            DeviceFinderData dfd = new DeviceFinderData();           
            // Fills a default-initialised struct in place and returns a copy of it.
            get_device_info(ref dfd);
            return dfd;
        }

        /// <summary>
        /// A list of all available devices received from the native dll.
        /// </summary>
        private static readonly List<DeviceFinderData> FinderData = new List<DeviceFinderData>();
        
        /// <summary>
        /// This starts a search for all available TouchCast devices
        /// </summary>
        public static void StartSearching()
        {
            // Because the list is cleared before discovery starts, GetDevices returns only devices
            // added after this call.
            FinderData.Clear();
            search_for_devices(true);
        }

        /// <summary>
        /// This stops the search for all available TouchCast devices
        /// </summary>
        public static void StopSearching()
        {
            search_for_devices(false);
        }

        public static void ShutDown()
        {
            shut_down();
        }


        /// <summary>
        /// Connects to the passed in Device
        /// </summary>
        /// <param name="touchCastDevice"></param>
        public static void Connect(TouchCastDevice touchCastDevice)
        {
            // Only the Id goes to the native side. TouchCastDevice.Connect calls this inside
            // Task.Run, so there the native call runs off the calling thread.
            connect_device(touchCastDevice.Id);
        }

        /// <summary>
        /// Makes the same native call as Connect, but takes the id string directly instead of a
        /// device object.
        /// </summary>
        public static void MakeConnection(string deviceId)
        {
            connect_device(deviceId);
        }

        /// <summary>
        /// Disconnects from the passed in Device
        /// </summary>
        /// <param name="touchCastDevice"></param>
        public static void DisConnect(TouchCastDevice touchCastDevice)
        {
            // Returns before the native disconnect finishes, because DoDisconnection is async void
            // and cannot be awaited here.
            DoDisconnection();

        }


        public static void ExtendedScreen(bool enable)
        {
            
        }

        /// <summary>
        /// Toggles the sound setting from TouchCast client, which sends a message on the ported to the server
        /// </summary>
        public static void ChangeAudioSetting()
        {
            // SendMessage returns only after the window procedure for HWND has handled the
            // message. The change-audio code travels in wParam, and lParam is null.
            SendMessage(HWND, MainWindow.WM_EVENT_INTERNAL, new IntPtr(MainWindow.WM_EV_INTERNAL_CHANGE_AUDIO), null);
        }

        public static void SwapFullScreenDisplay()
        {
            swap_full_screen_display();
        }

        public static List<TouchCastDevice> GetDevices()
        {
            List<TouchCastDevice> devices = new List<TouchCastDevice>();
            // Each call builds new TouchCastDevice objects from just the IP and name. IsConnected
            // and IsFullScreen therefore start false, and state set on objects from earlier calls
            // is not carried over.
            foreach (DeviceFinderData finderData in FinderData)
            {
                TouchCastDevice device = new TouchCastDevice() {Id = finderData.ipAddr, Name = finderData.deviceName };
                devices.Add(device);
            }

            return devices;
        }

        public static void AddDevice(DeviceFinderData deviceData)
        {
            // Duplicates are matched on ipAddr alone. If the same ipAddr is reported twice with
            // different names, the first entry and its name are kept and the second report is
            // dropped.
            bool hasDevice = false;
            if (FinderData.Count > 0)
            {
                // Loops over a copy of the list, so a change to FinderData during the loop does
                // not make the enumeration throw.
                foreach (DeviceFinderData finderData in FinderData.ToArray())
                {
                    if (finderData.ipAddr == deviceData.ipAddr)
                    {
                        hasDevice = true;
                        break;
                    }                   
                }
            }

            if (!hasDevice)
            {
                FinderData.Add(deviceData);
            }
        }

        public static void Mirror()
        {
            mirror();
        }

        public static void Enlarge()
        {
            enlarge_screen();
        }

        public static void SetExtendedScreen(bool enable, bool includeAudio)
        {
            extend_screen(enable, includeAudio);
        }


        public static void ResolutionChanged(bool includeAudio)
        {
            resolution_changed(includeAudio);
        }

        public static async void DoDisconnection()
        {
            // Runs disconnect_device on a thread-pool thread. Being async void, callers cannot
            // wait for it or see an exception it throws.
            await Task.Run(() =>
            {
                disconnect_device();
            });
        }
    }
}
