namespace FalconDemo.ViewModel
{
    public class PropertyDescriptionReadByIdViewModel :
        ViewModelBase
    {
        private byte _objectIndex;
        private byte _propertyId;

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

        public byte PropertyId
        {
            get
            {
                return _propertyId;
            }

            set
            {
                if (_propertyId != value)
                {
                    _propertyId = value;
                    OnPropertyChanged("PropertyId");
                }
            }
        }
    }
}
