using System.Windows;
using System.Windows.Controls;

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
    }
}
