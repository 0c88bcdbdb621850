/*
 * Holds the group address and priority used for a group value read. Defaults are address "1/1/1"
 * and Low priority. Setters notify through the base class only on an actual change.
 */
namespace FalconDemo.ViewModel
{
    using Knx.Bus.Common;

    public class GroupValueReadViewModel :
        ViewModelBase
    {
        /// <summary>
        /// The string literal becomes a GroupAddress through a conversion that the Knx library
        /// provides.
        /// </summary>
        private GroupAddress _groupAddress = "1/1/1";
        private Priority _priority;

        public GroupValueReadViewModel()
        {
            _priority = Priority.Low;
        }

        public GroupAddress GroupAddress
        {
            get
            {
                return _groupAddress;
            }

            set
            {
                // Equal values skip both the store and the notification.
                if (_groupAddress != value)
                {
                    _groupAddress = value;
                    OnPropertyChanged("GroupAddress");
                }
            }
        }

        public Priority Priority
        {
            get
            {
                return _priority;
            }

            set
            {
                if (_priority != value)
                {
                    _priority = value;
                    OnPropertyChanged("Priority");
                }
            }
        }
    }
}
