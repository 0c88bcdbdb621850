using System.Windows;
using System.Windows.Controls;
using FalconDemo.Model;
using FalconDemo.ViewModel;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for TunnelingCommunicationParameter.xaml
    /// </summary>
    public partial class TunnelingCommunicationParameter : UserControl
    {
        public TunnelingCommunicationParameter()
        {
            this.InitializeComponent();
        }

        private void tunnelingDeviceBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Not bound: new items would make the box write null and clear the selection.
            if (e.AddedItems.Count > 0)
            {
                ((ConnectionManagerViewModel)DataContext).SelectedConnectionChange = (DemoParameter)e.AddedItems[0];
            }
        }
    }
}
