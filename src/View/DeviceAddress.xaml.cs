/*
 * Dialog whose OK button sets DialogResult to true, so ShowDialog returns true; closing it any
 * other way makes ShowDialog return false.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for DeviceAddress.xaml
    /// </summary>
    public partial class DeviceAddress : Window
    {
        public DeviceAddress()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
