/*
 * Ping dialog in which only OK makes ShowDialog return true; dismissing the window any other way
 * gives false.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for PingIndividualAddress.xaml
    /// </summary>
    public partial class PingIndividualAddress : Window
    {
        public PingIndividualAddress()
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
