namespace FalconDemo.ViewModel
{
    /// <summary>
    /// The address to ping, and whether the connection to it is closed after the ping.
    /// </summary>
    public class PingIndividualAddressViewModel :
        IndividualAddressViewModel
    {
        private bool _disconnect;

        public bool Disconnect
        {
            get
            {
                return _disconnect;
            }

            set
            {
                if (_disconnect != value)
                {
                    _disconnect = value;
                    OnPropertyChanged("Disconnect");
                }
            }
        }
    }
}
