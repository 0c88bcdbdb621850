using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for GroupValueWrite.xaml
    /// </summary>
    public partial class GroupValueWrite : Window
    {
        public GroupValueWrite()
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
