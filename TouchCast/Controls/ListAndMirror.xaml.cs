/*
 * Builds the device list control and passes changes to the TransmitAudio setting on to the native
 * client, but only while a device is connected.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TouchCast.Interface;
using Serilog;
using Serilog.Core;
using TouchCast.ViewModels;
using Task = System.Threading.Tasks.Task;

namespace TouchCast.Controls
{
    /// <summary>
    /// Construction of the device list control and its reaction to changed settings.
    /// </summary>

    public partial class ListAndMirror : UserControl
    {
        private DevicesViewModel _vm;

        /// <summary>
        /// Invoked by SomethingClicked on clicks, list scrolls and mouse-enter, so subscribers hear
        /// about all three through one plain delegate field.
        /// </summary>
        public Action SomethingWasClicked;
        
        public ListAndMirror()
        {
            InitializeComponent();
            // The handler reads _vm, which is only assigned in SetDataContext, so audio changes
            // reach the native client only after that call.
            Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
        }

        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TransmitAudio")
            {
                if (_vm.HasConnectedDevice)
                {
                    TouchCastInterface.ChangeAudioSetting();
                }
            }
        }
    }
}
