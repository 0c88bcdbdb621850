using System.Windows;
using System.Windows.Controls;
using FalconDemo.Model;
using FalconDemo.ViewModel;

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

        private void networkAdapterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Not bound: new items would make the box write null and clear the selection.
            if (e.AddedItems.Count > 0)
            {
                ((ConnectionManagerViewModel)DataContext).SelectedConnectionChange = (DemoParameter)e.AddedItems[0];
            }
        }
    }
}
