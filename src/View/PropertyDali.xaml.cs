using System.Windows;
using System.Windows.Controls;

namespace FalconDemo.View
{
    /// <summary>
    /// Interaction logic for PropertyDali.xaml
    /// </summary>
    public partial class PropertyDali : Window
    {
        public PropertyDali()
        {
            this.InitializeComponent();
        }
    }
}
