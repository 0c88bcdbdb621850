/*
 * Dialog that returns true from ShowDialog only when OK is clicked; closing it any other way gives
 * false, and the caller then ignores the input.
 */
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for GroupValueRead.xaml
    /// </summary>
    public partial class GroupValueRead : Window
    {
        public GroupValueRead()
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
