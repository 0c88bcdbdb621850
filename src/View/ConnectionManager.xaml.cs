using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for ConnectionManager.xaml
    /// </summary>
    public partial class ConnectionManager : Window
    {
        public ConnectionManager()
        {
            this.InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The parameter boxes update the connection when they lose focus, which Enter on the
            // default button would not cause.
            okButton.Focus();
            DialogResult = true;
            Close();
        }

        private void connectionName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Refresh makes the list show the edited name immediately, since the items raise no
            // change notice of their own.
            configuredConnectionsList.Items.Refresh();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // IsCancel already returns false, so this handler makes Cancel set that result
            // explicitly.
            DialogResult = false;
            Close();
        }

        private void USBCommunicationParameter_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
