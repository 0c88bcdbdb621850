using System.Windows;
using System.Windows.Controls;
using FalconDemo.Model;
using FalconDemo.ViewModel;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for USBCommunicationParameter.xaml
    /// </summary>
    public partial class USBCommunicationParameter : UserControl
    {
        /// <summary>
        /// Only declares the USB device and individual address fields; nothing here checks them.
        /// </summary>
        public USBCommunicationParameter()
        {
            this.InitializeComponent();
        }

        private void usbDeviceBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Not bound: new items would make the box write null and clear the selection.
            if (e.AddedItems.Count > 0)
            {
                ((ConnectionManagerViewModel)DataContext).SelectedConnectionChange = (DemoParameter)e.AddedItems[0];
            }
        }
    }
}
