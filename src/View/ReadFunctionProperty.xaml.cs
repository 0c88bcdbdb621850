using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for ReadFunctionProperty.xaml
    /// </summary>
    public partial class ReadFunctionProperty : Window
    {
        public ReadFunctionProperty()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The hex box updates its value when it loses focus, which Enter on the default button
            // would not cause.
            OkButton.Focus();
            DialogResult = true;
            Close();
        }
    }
}
