namespace FalconDemo.ViewModel
{
    /// <summary>
    /// The object index, plus the index of one of its properties.
    /// </summary>
    public class PropertyDescriptionReadByIndexViewModel :
        ReadObjectTypeViewModel
    {
        private byte _propertyIndex;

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
