/*
 * Dialog for entering an individual address; OK makes ShowDialog return true, and closing it any
 * other way makes it return false.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for IndividualAddressDialog.xaml
    /// </summary>
    public partial class IndividualAddressDialog : Window
    {
        public IndividualAddressDialog()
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
