namespace FalconDemo.ViewModel
{
    /// <summary>
    /// The object index and property id, plus the command bytes sent to the function property.
    /// </summary>
    public class ReadFunctionPropertyViewModel :
        PropertyDescriptionReadByIdViewModel
    {
        private byte[] _command;

        public byte[] Command
        {
            get
            {
                return _command;
            }

            set
            {
                if (_command != value)
                {
                    _command = value;
                    OnPropertyChanged("Command");
                }
            }
        }
    }
}
