namespace FalconDemo.ViewModel
{
    public class PropertyDescriptionReadByIndexViewModel :
        ViewModelBase
    {
        private byte _objectIndex;
        private byte _propertyIndex;

        public byte ObjectIndex
        {
            get
            {
                return _objectIndex;
            }

            set
            {
                if (_objectIndex != value)
                {
                    _objectIndex = value;
                    OnPropertyChanged("ObjectIndex");
                }
            }
        }

        public byte PropertyIndex
        {
            get
            {
                return _propertyIndex;
            }

            set
            {
                if (_propertyIndex != value)
                {
                    _propertyIndex = value;
                    OnPropertyChanged("PropertyIndex");
                }
            }
        }
    }
}
