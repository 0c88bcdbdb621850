using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for RoutingCommunicationParameter.xaml
    /// </summary>
    public partial class RoutingCommunicationParameter : UserControl
    {
        /// <summary>
        /// Only declares the routing fields; nothing here reads or checks the address, port or key.
        /// </summary>
        public RoutingCommunicationParameter()
        {
            this.InitializeComponent();
        }
    }
}
