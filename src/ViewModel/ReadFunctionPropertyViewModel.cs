namespace FalconDemo.ViewModel
{
    public class ReadFunctionPropertyViewModel :
        ViewModelBase
    {
        private byte _objectIndex;
        private byte _propertyId;
        private byte[] _command;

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

        public byte[] Command
        {
            get
            {
                return _command;
            }

            set
            {
                if (_command != value)
                {
                    _command = value;
                    OnPropertyChanged("Command");
                }
            }
        }
    }
}
