/*
 * Dialog for a property description read by index; only OK makes ShowDialog return true, and any
 * other way of closing returns false.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for PropertyDescriptionReadByIndex.xaml
    /// </summary>
    public partial class PropertyDescriptionReadByIndex : Window
    {
        public PropertyDescriptionReadByIndex()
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
