/*
 * Holds a device's individual address and connection mode for binding. Each setter calls the base
 * class's OnPropertyChanged only when the new value differs, so assigning an unchanged value
 * notifies nobody.
 */
namespace FalconDemo.ViewModel
{
    using Knx.Bus.Common;

    public class DeviceAddressViewModel :
        ViewModelBase
    {
        private IndividualAddress _individualAddress;
        private ConnectionModes _connectionMode;

        public DeviceAddressViewModel()
        {
            // Connection mode starts as Routing; the individual address stays at its type's
            // default until set.
            _connectionMode = ConnectionModes.Routing;
        }

        public IndividualAddress IndividualAddress
        {
            get
            {
                return _individualAddress;
            }

            set
            {
                // Compares with the address type's != operator before storing and notifying.
                if (_individualAddress != value)
                {
                    _individualAddress = value;
                    OnPropertyChanged("IndividualAddress");
                }
            }
        }

        public ConnectionModes ConnectionMode
        {
            get
            {
                return _connectionMode;
            }

            set
            {
                if (_connectionMode != value)
                {
                    _connectionMode = value;
                    OnPropertyChanged("ConnectionMode");
                }
            }
        }
    }
}
