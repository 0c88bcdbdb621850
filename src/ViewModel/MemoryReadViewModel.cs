/*
 * Start address and count for a memory read dialog; each setter raises PropertyChanged only when
 * the value actually changes. The address is a ushort, 0 to 65535, and the count starts at 1
 * rather than 0, so a dialog left unchanged asks for one item.
 */
namespace FalconDemo.ViewModel
{
    public class MemoryReadViewModel :
        ViewModelBase
    {
        private ushort _memoryAddress;
        private int _count;

        public MemoryReadViewModel()
        {
            _count = 1;
        }

        public ushort MemoryAddress
        {
            get
            {
                return _memoryAddress;
            }

            set
            {
                if (_memoryAddress != value)
                {
                    _memoryAddress = value;
                    // The name passed here must match the property name exactly, or bound controls
                    // will not refresh.
                    OnPropertyChanged("MemoryAddress");
                }
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }

            set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }
    }
}
