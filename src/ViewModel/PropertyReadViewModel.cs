/*
 * Input for a property read: object, property id, data type, start index and element count. Each
 * setter raises PropertyChanged under its own property name only when the value changes.
 * PropertyWriteViewModel derives from this class, so the defaults set in the constructor apply to
 * writes as well.
 */
namespace FalconDemo.ViewModel
{
    using Knx.Bus.Common;

    public class PropertyReadViewModel :
        ViewModelBase
    {
        private byte _objectId;
        private byte _propertyId;
        /// <summary>
        /// No constructor sets this field, so it starts at the enum's zero value.
        /// </summary>
        private PropertyDataType _propertyDataType;
        /// <summary>
        /// The index is a ushort (0 to 65535), while the element count is a byte, so one request
        /// covers at most 255 elements.
        /// </summary>
        private ushort _index;
        private byte _elements;

        public PropertyReadViewModel()
        {
            // A new dialog asks for the first element, one element long.
            _index = 1;
            _elements = 1;
        }

        public byte ObjectId
        {
            get
            {
                return _objectId;
            }

            set
            {
                if (_objectId != value)
                {
                    _objectId = value;
                    // These strings must match the property names exactly, because bindings find
                    // the changed property by name.
                    OnPropertyChanged("ObjectId");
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

        public PropertyDataType PropertyDataType
        {
            get
            {
                return _propertyDataType;
            }

            set
            {
                if (_propertyDataType != value)
                {
                    _propertyDataType = value;
                    OnPropertyChanged("PropertyDataType");
                }
            }
        }

        public ushort Index
        {
            get
            {
                return _index;
            }

            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        public byte Elements
        {
            get
            {
                return _elements;
            }

            set
            {
                if (_elements != value)
                {
                    _elements = value;
                    OnPropertyChanged("Elements");
                }
            }
        }
    }
}
