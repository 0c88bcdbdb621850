/*
 * Loads its XAML-defined dialog and, when OK is clicked, closes with a true result for the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for PropertyDescriptionReadById.xaml
    /// </summary>
    public partial class PropertyDescriptionReadById : Window
    {
        public PropertyDescriptionReadById()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog in the caller returns this true.
            DialogResult = true;
            Close();
        }
    }
}
