/*
 * Object index entered in the read object type dialog. The property description view models and
 * the function property view model extend this class with more fields. The setter notifies
 * bindings only when the value changes.
 */
namespace FalconDemo.ViewModel
{
    public class ReadObjectTypeViewModel :
        ViewModelBase
    {
        private byte _objectIndex;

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
    }
}
