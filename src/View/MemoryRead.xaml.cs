/*
 * Loads its XAML-defined content and closes with a true result when OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for MemoryRead.xaml
    /// </summary>
    public partial class MemoryRead : Window
    {
        public MemoryRead()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The caller's ShowDialog call returns this value.
            DialogResult = true;
            Close();
        }
    }
}
