namespace FalconDemo.ViewModel
{
    /// <summary>
    /// The object index, plus the id of one of its properties.
    /// </summary>
    public class PropertyDescriptionReadByIdViewModel :
        ReadObjectTypeViewModel
    {
        private byte _propertyId;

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
