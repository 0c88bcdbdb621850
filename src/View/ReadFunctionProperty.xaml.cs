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
            DialogResult = true;
            Close();
        }
    }
}
