namespace FalconDemo.ViewModel
{
    /// <summary>
    /// The property read fields, plus the bytes to write and whether the write is read back.
    /// </summary>
    public class PropertyWriteViewModel :
        PropertyReadViewModel
    {
        private byte[] _data;
        private bool _verify;

        public byte[] Data
        {
            get
            {
                return _data;
            }

            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        public bool Verify
        {
            get
            {
                return _verify;
            }

            set
            {
                if (_verify != value)
                {
                    _verify = value;
                    OnPropertyChanged("Verify");
                }
            }
        }
    }
}
