/*
 * Dialog for reading an object type; OK gives ShowDialog a true result, and any other close gives
 * false.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for ReadObjectType.xaml
    /// </summary>
    public partial class ReadObjectType : Window
    {
        public ReadObjectType()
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
