/*
 * Dialog that loads its XAML layout and closes, reporting acceptance, when its OK button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for PropertyRead.xaml
    /// </summary>
    public partial class PropertyRead : Window
    {
        public PropertyRead()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Read back by the caller through ShowDialog.
            DialogResult = true;
            Close();
        }
    }
}
