using System;
using System.Windows;
using System.Windows.Interop;
using TouchCast.Interface;
using TouchCast.Properties;
using TouchCast.ViewModels;
using UpdateLib;

namespace TouchCast
{
    /// <summary>
    /// Hosts the device list and receives the native library's notices as window messages.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const int WM_USER = 0x0400;

        /// <summary>
        /// The one message of the app and the native library; its wParam carries one of the event codes below.
        /// </summary>
        public const int WM_EVENT_INTERNAL = WM_USER + 100;

        /// <summary>
        /// Posted by the native library: a device was found, its data waits in get_device_info.
        /// </summary>
        public const int WM_EV_INTERNAL_DEVICE_FOUND = 1;

        /// <summary>
        /// Posted by the native library: a disconnection finished.
        /// </summary>
        public const int WM_EV_INTERNAL_DISCONNECTED = 2;

        /// <summary>
        /// Sent by TouchCastInterface.ChangeAudioSetting: capture restarts with or without audio.
        /// </summary>
        public const int WM_EV_INTERNAL_CHANGE_AUDIO = 3;

        private readonly DevicesViewModel _vm = new DevicesViewModel();

        public MainWindow()
        {
            InitializeComponent();
            ListAndMirror.SetDataContext(_vm);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(WndProc);
            TouchCastInterface.Init(source.Handle);
            TouchCastInterface.StartSearching();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_EVENT_INTERNAL)
                return IntPtr.Zero;

            switch (wParam.ToInt32())
            {
                case WM_EV_INTERNAL_DEVICE_FOUND:
                    TouchCastInterface.AddDevice(TouchCastInterface.GetDevData());
                    ListAndMirror.GetDevices();
                    break;
                case WM_EV_INTERNAL_CHANGE_AUDIO:
                    TouchCastInterface.StopSendingCapture();
                    TouchCastInterface.StartSendingCapture(Settings.Default.TransmitAudio);
                    break;
                case WM_EV_INTERNAL_DISCONNECTED:
                    _vm.IsDisconnecting = false;
                    break;
            }

            handled = true;
            return IntPtr.Zero;
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            UpdateCtrl.ShowDialogWithOwner(this);
        }

        private void MainWindow_OnClosed(object sender, EventArgs e)
        {
            TouchCastInterface.StopSearching();
            TouchCastInterface.ShutDown();
            Settings.Default.Save();
            UpdateCtrl.LaunchFinalize();
        }
    }
}
