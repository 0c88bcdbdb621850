/*
 * Holds one individual address for binding. The setter notifies through the base class only when
 * the new value differs by the address type's != operator.
 */
using Knx.Bus.Common;

namespace FalconDemo.ViewModel
{
    public class IndividualAddressViewModel : ViewModelBase
    {
        private IndividualAddress _individualAddress;

        public IndividualAddress IndividualAddress
        {
            get
            {
                return _individualAddress;
            }

            set
            {
                if (_individualAddress != value)
                {
                    _individualAddress = value;
                    OnPropertyChanged("IndividualAddress");
                }
            }
        }
    }
}
