namespace FalconDemo.ViewModel
{
    using System.ComponentModel;

    /// <summary>
    /// Base of every view model: tells the bindings of its view which property has changed.
    /// </summary>
    public abstract class ViewModelBase :
        INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
