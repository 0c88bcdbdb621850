/*
 * About window that shows the executing assembly's version in versionBox; OK closes it with
 * DialogResult set to true.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            this.InitializeComponent();
            versionBox.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
