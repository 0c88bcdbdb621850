/*
 * Holds the group address, value and priority used for a group value write. Defaults are address
 * "1/1/1" and Low priority, with no value. The address is exposed as a string over a GroupAddress
 * field. Each setter notifies only when the value changes.
 */
namespace FalconDemo.ViewModel
{
    using Knx.Bus.Common;
    using Knx.Bus.Common.GroupValues;

    public class GroupValueWriteViewModel :
        ViewModelBase
    {
        private GroupAddress _groupAddress = "1/1/1";
        /// <summary>
        /// Stays at its default until a value is assigned.
        /// </summary>
        private GroupValue _groupValue;
        private Priority _priority;

        public GroupValueWriteViewModel()
        {
            _priority = Priority.Low;
        }

        /// <summary>
        /// The getter converts the stored GroupAddress to a string. The setter casts incoming text
        /// to GroupAddress before comparing, so assigning "1/1/1" twice raises one notification.
        /// </summary>
        public string GroupAddress
        {
            get
            {
                return _groupAddress;
            }

            set
            {
                if (_groupAddress != (GroupAddress)value)
                {
                    _groupAddress = (GroupAddress)value;
                    OnPropertyChanged("GroupAddress");
                }
            }
        }

        public GroupValue GroupValue
        {
            get
            {
                return _groupValue;
            }

            set
            {
                // Compares with GroupValue's != operator, so equality follows that type's
                // definition.
                if (_groupValue != value)
                {
                    _groupValue = value;
                    OnPropertyChanged("GroupValue");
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
