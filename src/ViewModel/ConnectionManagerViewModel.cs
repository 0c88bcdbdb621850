/*
 * Backs a connection editor. It holds an observable list of display-named wrappers around
 * connector parameters, loaded lazily from the stored configuration, plus one selected entry and
 * per-field properties (name, address, port, NAT, multicast address, group key). Those properties
 * read from and write to the selected entry's connector parameters. Commands add, delete, save
 * (write the whole list back to storage), cancel (reload from storage) and rescan (rerun network
 * discovery). Selecting an entry runs UpdateValues, which pushes the entry's values back through
 * the field setters so each one raises its change notification. Discovery results are cached after
 * the first search and reused by the tunneling and routing lists until a rescan.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using FalconDemo.Model;
using Knx.Bus.Common;
using Knx.Bus.Common.Configuration;
using Knx.Bus.Common.KnxIp;
using Knx.Falcon.Sdk;

namespace FalconDemo.ViewModel
{
    /// <summary>
    /// Changing the connector type does not edit the parameter object in place; it swaps the
    /// selected list entry for a new wrapper that keeps the display name.
    /// </summary>
    public class ConnectionManagerViewModel : ViewModelBase
    {
        #region private member
        /// <summary>
        /// Backing field shared by SelectedConnection and SelectedConnectionChange, so both
        /// properties always report the same entry.
        /// </summary>
        private DemoParameter _selectedConnectorParameter;
        /// <summary>
        /// Filled on first read of ConnectorParameterList; the field setters below read this field
        /// directly, so they depend on that getter having run, which the constructor ensures.
        /// </summary>
        private ObservableCollection<DemoParameter> _connectorParameterList;
        private ObservableCollection<DemoParameter> _usbDevices;
        private ObservableCollection<DemoParameter> _routingConnectorParameters;
        private ObservableCollection<DemoParameter> _tunnelingConnectorParameters;

        /// <summary>
        /// Stays null until the first discovery; the tunneling and routing getters only search
        /// while it is null, and RescanExecuted overwrites it.
        /// </summary>
        private DiscoveryResult[] _discoveryResult;

        /// <summary>
        /// Each command is created on first access of its property and then reused for later
        /// bindings.
        /// </summary>
        private DelegateCommand _newConnectionCommand;
        private DelegateCommand _deleteConnectionCommand;
        private DelegateCommand _saveCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _rescanCommand;

        #endregion

        #region constructor

        public ConnectionManagerViewModel()
        {
            // With nothing stored, a default routing entry is seeded so the list has something to
            // select and edit.
            if (ConfiguredConnections.GetConfiguredConnections().Count == 0)
            {
                var parameter = new KnxIpSecureRoutingConnectorParameters("224.0.23.12", new IndividualAddress("0.0.1"), null) { Name = "New connection" };
                ConnectorParameterList.Add(new DemoParameter(parameter, parameter.Name));
            }
            // First() needs a non-empty list, which the branch above supplies when the store is
            // empty; going through the setter runs UpdateValues so the edit fields are filled at
            // construction.
            SelectedConnection = ConnectorParameterList.First();            
        }

        #endregion

        #region icommand

        public ICommand DoNewConnectionCommand
        {
            get
            {
                // Created lazily here and reused on every later read, so all bindings share one
                // command instance.
                if (_newConnectionCommand == null)
                {
                    _newConnectionCommand = new DelegateCommand(NewConnectionExecuted, true);

                }
                return _newConnectionCommand;
            }
        }

        public ICommand DoRescanCommand
        {
            get
            {
                if (_rescanCommand == null)
                {
                    _rescanCommand = new DelegateCommand(RescanExecuted, true);

                }
                return _rescanCommand;
            }
        }

        public ICommand DoSaveConnectionCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveConnectionExecuted, true);

                }
                return _saveCommand;
            }
        }

        public ICommand DoCancelConnectionCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(CancelConnectionExecuted, true);

                }
                return _cancelCommand;
            }
        }

        public ICommand DoDeleteConnectionCommand
        {
            get
            {
                if (_deleteConnectionCommand == null)
                {
                    _deleteConnectionCommand = new DelegateCommand(DeleteConnectionExecuted, true);

                }
                return _deleteConnectionCommand;
            }
        }

        /// <summary>
        /// Writes the whole list, including unsaved additions, deletions and edits, so Save is the
        /// only step that makes them persistent.
        /// </summary>
        public void SaveConnectionExecuted()
        {
            if (ConnectorParameterList != null)
            {
                ConfiguredConnections.SetConfiguredConnections(ConnectorParameterList);
            }
        }
        /// <summary>
        /// The current collection is emptied before it is replaced, so a binding still holding the
        /// old instance sees it cleared; SelectedConnection is left unchanged.
        /// </summary>
        public void CancelConnectionExecuted()
        {
            ConnectorParameterList.Clear();
            ConnectorParameterList = ConfiguredConnections.GetConfiguredConnections();
            OnPropertyChanged("ConnectorParameterList");
        }
        /// <summary>
        /// Discovery runs unconditionally here, unlike in the getters; assigning both lists through
        /// their setters raises their change notifications.
        /// </summary>
        public void RescanExecuted()
        {
            Discover();
            TunnelingConnectorParameters = Discovery.GetTunnelingParameters(_discoveryResult);
            RoutingConnectorParameters = Discovery.GetRoutingParameters(_discoveryResult);
        }

        /// <summary>
        /// A new entry starts as a USB connection with default device info, placeholder address
        /// 15.15.255 and device index 0; selecting it runs UpdateValues for the new entry.
        /// </summary>
        public void NewConnectionExecuted()
        {          
            var usbInterface = new UsbConnectorParameters(default(KnxUsbDeviceInfo));
            usbInterface.Name = SearchUniqueName();
            usbInterface.PreferredAddressToOpen = "15.15.255";
            usbInterface.DeviceIndex = 0;

            var demoParameter = new DemoParameter(usbInterface, usbInterface.Name);
            ConnectorParameterList.Add(demoParameter);
            SelectedConnection = demoParameter;
        }

        /// <summary>
        /// Suffixes accumulate rather than replace one another: "New connection", then "New
        /// connection (0)", then "New connection (0) (1)". The check runs against
        /// ConfiguredConnections and against ConnectorParameterList, so unsaved entries count too.
        /// </summary>
        private string SearchUniqueName()
        {
            string name = "New connection";
            int count = 0;

            while (ConfiguredConnections.GetSpecifiedConnection(name) != null || ConnectorParameterList.Any(p => p.DisplayName == name))
            {
                name = $"{name} ({count})";
                count++;
            }
            return name;
        }

        /// <summary>
        /// Only the list entry is removed, and SelectedConnection still refers to the removed
        /// wrapper; Cancel before Save brings it back from storage.
        /// </summary>
        public void DeleteConnectionExecuted()
        {
            if (SelectedConnection != null)
            {
                ConnectorParameterList.Remove(SelectedConnection);
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// The connection name of selected connection
        /// </summary>
        public string ConnectionName
        {
            get
            {
                if (SelectedConnection != null)
                {
                    if (!string.IsNullOrEmpty(SelectedConnection.DisplayName))
                    {
                        return SelectedConnection.DisplayName;
                    }
                    else
                    {
                        // The getter backfills an empty display name from the parameter's Name, so
                        // after the first read the wrapper carries its own name.
                        SelectedConnection.DisplayName = SelectedConnection.Name;
                        return SelectedConnection.Name;
                    }
                }
                else return "";
            }
            set
            {
                if (SelectedConnection != null)
                {
                    // The field can be null if the list getter never ran; reading the property
                    // loads it from storage first.
                    if (_connectorParameterList == null)
                    {
                        _connectorParameterList = ConnectorParameterList;
                    }

                    // The entry is found by Equals; if it is the same object as
                    // SelectedConnection, both writes land on one wrapper. Reassigning the list
                    // raises its notification so list bindings show the new name.
                    var selectedConnectionInList = _connectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));
                    if (selectedConnectionInList != null)
                    {
                        selectedConnectionInList.DisplayName = value;
                        ConnectorParameterList = _connectorParameterList;
                    }

                    SelectedConnection.DisplayName = value;
                    OnPropertyChanged("ConnectionName");
                }
            }
        }

        /// <summary>
        /// The individual Address of selected usb connection
        /// </summary>
        public string IndividualAddress
        {
            get
            {
                // Only USB parameters carry an address here; for every other type the field reads
                // empty.
                if (SelectedConnection != null && SelectedConnection.Parameter is UsbConnectorParameters)
                {
                    return (SelectedConnection.Parameter as UsbConnectorParameters).PreferredAddressToOpen.ToString();
                }
                return "";
            }
            set
            {
                // The text is parsed into an IndividualAddress; the notification is raised even
                // when no USB entry is selected and nothing was stored.
                if (SelectedConnection != null && SelectedConnection.Parameter is UsbConnectorParameters)
                {
                    (SelectedConnection.Parameter as UsbConnectorParameters).PreferredAddressToOpen = new IndividualAddress(value);
                }
                OnPropertyChanged("IndividualAddress");
            }
        }

        /// <summary>
        /// The NAT bit of selected tunneling connection
        /// </summary>
        public bool UseNat
        {
            get
            {
                // Only tunneling parameters have a NAT flag; other types read false.
                if (SelectedConnection != null && SelectedConnection.Parameter is KnxIpTunnelingConnectorParameters)
                {
                    return ((KnxIpTunnelingConnectorParameters)SelectedConnection.Parameter).UseNat;
                }
                return false;
            }
            set
            {
                if (SelectedConnection != null)
                {
                    // Both casts require the selected parameter to be tunneling parameters;
                    // UpdateValues calls this setter only in the tunneling case.
                    var parameterInList = _connectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));
                    if (parameterInList != null)
                    {
                        ((KnxIpTunnelingConnectorParameters)parameterInList.Parameter).UseNat = value;
                        ConnectorParameterList = _connectorParameterList;
                    }
                    ((KnxIpTunnelingConnectorParameters)SelectedConnection.Parameter).UseNat = value;
                    OnPropertyChanged("UseNat");
                }
            }
        }

        /// <summary>
        /// The multicast address of selected routing connection
        /// </summary>
        public string MulticastAddress
        {
            get
            {
                if (SelectedConnection != null && SelectedConnection.Parameter is KnxIpSecureRoutingConnectorParameters)
                {
                    return ((KnxIpSecureRoutingConnectorParameters)SelectedConnection.Parameter).MulticastAddress;
                }
                // Non-routing entries show the standard routing multicast address rather than an
                // empty field.
                return "224.0.23.12";
            }
            set
            {
                if (SelectedConnection != null)
                {
                    // Both casts require routing parameters; UpdateValues only sets this property
                    // for the routing case.
                    var parameterInList = _connectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));
                    if (parameterInList != null)
                    {
                        ((KnxIpSecureRoutingConnectorParameters)parameterInList.Parameter).MulticastAddress = value;
                        ConnectorParameterList = _connectorParameterList;
                    }
                    ((KnxIpSecureRoutingConnectorParameters)SelectedConnection.Parameter).MulticastAddress = value;
                    OnPropertyChanged("MulticastAddress");
                }
            }
        }

        /// <summary>
        /// This value has no setter, so the SelectedConnection setter raises its notification
        /// whenever the selection changes.
        /// </summary>
        public bool IsSecurityAvailable => SelectedConnection != null && SelectedConnection.Parameter is KnxIpSecureRoutingConnectorParameters;

        /// <summary>
        /// flag for enabling secure group communication
        /// </summary>
        public bool IsSecureEnabled
        {
            get
            {
                if (SelectedConnection != null && SelectedConnection.Parameter is KnxIpSecureRoutingConnectorParameters)
                {
                    // Security counts as enabled exactly when a backbone key is present.
                    return ((KnxIpSecureRoutingConnectorParameters)SelectedConnection.Parameter).BackboneKey != null;
                }
                return false;
            }
            set
            {
                if (SelectedConnection != null)
                {
                    var parameterInList = _connectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));
                    if (parameterInList != null)
                    {
                        var paramInList = (KnxIpSecureRoutingConnectorParameters)parameterInList.Parameter;
                        // Turning security on keeps an existing key and only installs the default
                        // key when none is set; turning it off discards the key.
                        if (value)
                        {
                            if (paramInList.BackboneKey == null)
                            {
                                paramInList.BackboneKey = new EncryptedBuffer(GetDefaultKey());
                            }
                        }
                        else
                        {
                            paramInList.BackboneKey = null;
                        }

                        ConnectorParameterList = _connectorParameterList;
                    }
                    // GroupKey is notified as well because its text is derived from the same
                    // backbone key changed above.
                    OnPropertyChanged("IsSecureEnabled");
                    OnPropertyChanged("GroupKey");
                }
            }
        }

        /// <summary>
        /// 1-16 default security key
        /// </summary>
        internal static byte[] GetDefaultKey()
        {
            // Produces the bytes 1 to 16 in order, which GroupKeyByteToString shows as "01 02 03
            // ... 0F 10".
            var key = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                key[i] = (byte)(i + 1);
            }
            return key;
        }

        /// <summary>
        /// multicast backbone key of selected routing connection
        /// </summary>
        public string GroupKey
        {
            get
            {
                if (SelectedConnection != null && SelectedConnection.Parameter is KnxIpSecureRoutingConnectorParameters)
                {
                    var securityKey = ((KnxIpSecureRoutingConnectorParameters)SelectedConnection.Parameter).BackboneKey;
                    if (securityKey != null)
                    {
                        // The decrypted value is converted to a byte array for formatting and
                        // disposed when the using block ends.
                        using (var key = securityKey.Decrypt())
                        {
                            return GroupKeyByteToString((byte[])key);
                        }
                    }
                }
                return null;
            }
            set
            {
                if (SelectedConnection != null)
                {
                    var parameterInList = _connectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));
                    if (parameterInList != null)
                    {
                        var paramInList = (KnxIpSecureRoutingConnectorParameters)parameterInList.Parameter;
                        // Null or empty text gives no key and so turns security off. Any other
                        // text is parsed as hex pairs and stored encrypted.
                        var key = GroupKeyStringToByte(value);
                        // Storing the key creates a new EncryptedBuffer on every assignment,
                        // including when UpdateValues writes back the unchanged key.
                        paramInList.BackboneKey = key != null ? new EncryptedBuffer(key) : null;
                        ConnectorParameterList = _connectorParameterList;

                    }
                    // Both flags are notified because IsSecureEnabled is derived from whether a
                    // key was stored.
                    OnPropertyChanged("IsSecureEnabled");
                    OnPropertyChanged("GroupKey");
                }
            }
        }

        private byte[] GroupKeyStringToByte(string groupKey)
        {
            if (string.IsNullOrEmpty(groupKey))
            {
                return null;
            }
            else
            {
                // Tokens are split on single spaces and each is read as hex, for example "01 A0"
                // gives 0x01, 0xA0 and the remaining fourteen bytes zero. A token that is not hex,
                // including the empty token from two adjacent spaces, makes byte.Parse throw.
                var stringKeyList = groupKey.Split(' ');
                var byteKeys = new byte[16];
                for (int i = 0; i < stringKeyList.Length; i++)
                {
                    byteKeys[i] = byte.Parse(stringKeyList[i], System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                return byteKeys;
            }
        }

        private string GroupKeyByteToString(byte[] multicastGroupKey)
        {
            if (multicastGroupKey == null)
            {
                return null;
            }
            // Each byte becomes two uppercase hex digits joined by spaces, for example {0x0A,
            // 0xFF} gives "0A FF", which GroupKeyStringToByte parses back.
            return string.Join(" ", multicastGroupKey.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The port of selected tunneling/routing connection
        /// </summary>
        public string Port
        {
            get
            {
                if (SelectedConnection != null)
                {
                    if (SelectedConnection.Parameter is KnxIpSecureRoutingConnectorParameters)
                    {
                        // Invariant culture keeps the port digits free of any locale-specific
                        // formatting.
                        return ((KnxIpSecureRoutingConnectorParameters)SelectedConnection.Parameter).IpPort.ToString(CultureInfo.InvariantCulture);
                    }
                    if (SelectedConnection.Parameter is KnxIpTunnelingConnectorParameters)
                    {
                        return ((KnxIpTunnelingConnectorParameters)SelectedConnection.Parameter).IpPort.ToString(CultureInfo.InvariantCulture);
                    }
                }
                return "";
            }
            set
            {
                // Convert.ToUInt16 throws for text that is not a whole number in the range 0 to
                // 65535; the notification is raised only when the entry was found in the list.
                var parameterInList = _connectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));
                if (parameterInList != null)
                {
                    if (parameterInList.Parameter is KnxIpTunnelingConnectorParameters)
                    {
                        ((KnxIpTunnelingConnectorParameters)parameterInList.Parameter).IpPort = Convert.ToUInt16(value);
                        ((KnxIpTunnelingConnectorParameters)SelectedConnection.Parameter).IpPort = Convert.ToUInt16(value);
                    }
                    if (parameterInList.Parameter is KnxIpSecureRoutingConnectorParameters)
                    {
                        ((KnxIpSecureRoutingConnectorParameters)parameterInList.Parameter).IpPort = Convert.ToUInt16(value);
                        ((KnxIpSecureRoutingConnectorParameters)SelectedConnection.Parameter).IpPort = Convert.ToUInt16(value);
                    }
                    ConnectorParameterList = _connectorParameterList;
                    OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// The ip address of selected tunneling connection
        /// </summary>
        public string IpAddress
        {
            get
            {
                if (SelectedConnection != null && SelectedConnection.Parameter is KnxIpTunnelingConnectorParameters)
                {
                    // The getter reads HostAddress, which the setter below also writes, so a typed
                    // value shows back unchanged.
                    return ((KnxIpTunnelingConnectorParameters)SelectedConnection.Parameter).HostAddress;
                }
                return "";
            }
            set
            {
                if (SelectedConnection != null)
                {
                    var parameterInList = _connectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));
                    if (parameterInList != null)
                    {
                        ((KnxIpTunnelingConnectorParameters)parameterInList.Parameter).HostAddress = value;
                        ConnectorParameterList = _connectorParameterList;
                    }
                    ((KnxIpTunnelingConnectorParameters)SelectedConnection.Parameter).HostAddress = value;
                    OnPropertyChanged("IpAddress");
                }
            }
        }

        /// <summary>
        /// The mac address of selected tunneling connection
        /// </summary>
        public string MacAddress
        {
            get
            {
                if (SelectedConnection != null)
                {
                    // The MAC address is kept on the wrapper, not in the connector parameters, so
                    // it is not tied to the parameter type.
                    return SelectedConnection.MacAddress;
                }
                return "";
            }
            set
            {
                if (SelectedConnection != null)
                {
                    SelectedConnection.MacAddress = value;
                    OnPropertyChanged("MacAddress");
                }
            }
        }

        /// <summary>
        /// The selected connection type
        /// </summary>
        public ConnectorTypes SelectedConnectorType
        {
            get
            {
                if (SelectedConnection != null)
                {
                    return SelectedConnection.Type;
                }
                return ConnectorTypes.None;
            }
            set
            {
                if (SelectedConnection != null)
                {
                    // The replacement only happens when the type really changes; the notification
                    // is raised either way.
                    ChangeSelectedConnection(value);

                    OnPropertyChanged("SelectedConnectorType");
                }
            }
        }

        /// <summary>
        /// Change selected connection
        /// </summary>
        /// <param name="value">New connection</param>
        private void ChangeSelectedConnection(ConnectorTypes value)
        {
            // Reading RoutingConnectorParameters or TunnelingConnectorParameters below can start a
            // discovery with a wait cursor if none has run yet, and UsbDevices enumerates the
            // interfaces again on each read.
            if (SelectedConnection.Type != value)
            {
                //Search for old connector parameter object
                var oldConnectorParameter = ConnectorParameterList.FirstOrDefault(p => p.Equals(SelectedConnection));

                if (oldConnectorParameter != null)
                {
                    ConnectorParameters connector = null;

                    // A value without a case here, such as None, leaves connector null and the
                    // entry is kept unchanged.
                    switch (value)
                    {
                        case ConnectorTypes.Usb:

                            if (UsbDevices != null && UsbDevices.Count > 0)
                            {
                                //Select first USB device
                                connector = UsbDevices.First().Parameter;
                            }
                            else
                            {
                                //Create new instance
                                connector = new UsbConnectorParameters();
                            }
                            break;
                        case ConnectorTypes.Router:
                            if (RoutingConnectorParameters != null && RoutingConnectorParameters.Count > 0)
                            {
                                //Select first routing device
                                connector = RoutingConnectorParameters.First().Parameter;
                            }
                            else
                            {
                                //Create new instance
                                connector = new KnxIpSecureRoutingConnectorParameters("224.0.23.12", new IndividualAddress("0.0.1"), null);
                            }
                            break;
                        case ConnectorTypes.Tunneling:
                            if (TunnelingConnectorParameters != null && TunnelingConnectorParameters.Count > 0)
                            {
                                //Select first tunneling device
                                connector = TunnelingConnectorParameters.First().Parameter;
                            }
                            else
                            {
                                //Create new instance
                                connector = new KnxIpTunnelingConnectorParameters("0.0.0.0", 0, true);
                            }
                            break;
                    }

                    if (connector != null)
                    {
                        //Create new demo parameter object with the copy display name
                        var newDemoParameter = new DemoParameter(connector, oldConnectorParameter.DisplayName);

                        // Removing and then adding moves the replaced entry to the end of the
                        // list.
                        ConnectorParameterList.Remove(oldConnectorParameter);
                        ConnectorParameterList.Add(newDemoParameter);

                        // Assigning through the setter runs UpdateValues, so the edit fields now
                        // show the new parameter's values.
                        SelectedConnection = newDemoParameter;
                    }
                }
            }
        }

        /// <summary>
        /// The list of configured connections
        /// </summary>
        public ObservableCollection<DemoParameter> ConnectorParameterList
        {
            get
            {
                // Loaded once from storage; later reads return the same collection until Cancel or
                // a setter replaces it.
                if (_connectorParameterList == null)
                {
                    _connectorParameterList = ConfiguredConnections.GetConfiguredConnections();
                }
                return _connectorParameterList;
            }
            set
            {
                // Assigning the same instance still raises the notification; the field setters
                // rely on this to refresh list bindings after editing an entry in place.
                _connectorParameterList = value;

                OnPropertyChanged("ConnectorParameterList");
            }
        }

        /// <summary>
        /// The list of available USB devices
        /// </summary>
        public ObservableCollection<DemoParameter> UsbDevices
        {
            get
            {
                // The list is rebuilt on every read, so a collection assigned through the setter
                // is replaced at the next read.
                InitializeUsbDevices();

                return _usbDevices;
            }
            set
            {
                _usbDevices = value;
                OnPropertyChanged("UsbDevices");
            }
        }

        /// <summary>
        /// The list of available tunneling interface
        /// </summary>
        public ObservableCollection<DemoParameter> TunnelingConnectorParameters
        {
            get
            {
                // Discovery runs only on first need, but the list is rebuilt from the cached
                // result on every read.
                if (_discoveryResult == null)
                {
                    Discover();
                }

                _tunnelingConnectorParameters = Discovery.GetTunnelingParameters(_discoveryResult);

                return _tunnelingConnectorParameters;
            }
            set
            {
                _tunnelingConnectorParameters = value;

                OnPropertyChanged("TunnelingConnectorParameters");
            }
        }

        /// <summary>
        /// Searching for new tunneling or routing devices
        /// </summary>
        private void Discover()
        {
            // The wait cursor is cleared in finally, so a failed discovery cannot leave it stuck.
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // If discovery throws, this assignment is skipped and the previous cached result
                // stays in place.
                _discoveryResult = Discovery.Discover();
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// The list of available routing interface
        /// </summary>
        public ObservableCollection<DemoParameter> RoutingConnectorParameters
        {
            get
            {
                if (_discoveryResult == null)
                {
                    Discover();
                }
                // Like the tunneling list, this is rebuilt from the cached result each time the
                // property is read.
                _routingConnectorParameters = Discovery.GetRoutingParameters(_discoveryResult);
                return _routingConnectorParameters;
            }
            set
            {
                _routingConnectorParameters = value;

                OnPropertyChanged("RoutingConnectorParameters");
            }
        }

        /// <summary>
        /// Initialize the usb device list
        /// </summary>
        private void InitializeUsbDevices()
        {
            // A new collection replaces the field on each call without a notification, so a
            // binding that still holds the old collection does not see the refreshed devices.
            _usbDevices = new ObservableCollection<DemoParameter>();
            var usbDeviceList = UsbDeviceEnumerator.GetAvailableInterfaces(null);

            foreach (var usbDevice in usbDeviceList)
            {
                // Each device is shown as its preferred address followed by its name, separated by
                // one space.
                _usbDevices.Add(new DemoParameter(usbDevice, $"{usbDevice.PreferredAddressToOpen} {usbDevice.Name}"));
            }
        }

        /// <summary>
        /// Gets or sets the selected parameter
        /// </summary>
        public DemoParameter SelectedConnection
        {
            get
            {
                return _selectedConnectorParameter;
            }
            set
            {
                _selectedConnectorParameter = value;
                // UpdateValues runs before the SelectedConnection notification, so the field
                // setters have already written and notified their values by the time the selection
                // change is announced.
                UpdateValues();
                OnPropertyChanged("SelectedConnection");
                OnPropertyChanged("IsSecurityAvailable");
            }
        }

        public DemoParameter SelectedConnectionChange
        {
            get
            {
                return _selectedConnectorParameter;
            }
            set
            {
                // When moving to a different entry, every list slot equal to the old selection is
                // overwritten with the new one, for example list [A, B] with A selected and C
                // chosen becomes [C, B] with C selected. A null on either side skips the
                // replacement but still sets the selection.
                if (_selectedConnectorParameter != null && value != null
                    && !_selectedConnectorParameter.Equals(value))
                {
                    for (int i = 0; i < ConnectorParameterList.Count; i++)
                    {
                        if (ConnectorParameterList[i].Equals(_selectedConnectorParameter))
                        {
                            ConnectorParameterList[i] = value;
                        }
                    }
                }
                SelectedConnection = value;
                OnPropertyChanged("SelectedConnectionChange");
            }
        }

        /// <summary>
        /// Update selected connection values
        /// </summary>
        private void UpdateValues()
        {
            // With no selection the type reads None and nothing is updated; a parameter whose
            // class does not match the wrapper's type fails the cast below and is skipped.
            switch (SelectedConnectorType)
            {
                case ConnectorTypes.Usb:
                    var usbConnectorParams = SelectedConnection.Parameter as UsbConnectorParameters;
                    if (usbConnectorParams != null)
                    {
                        UpdateConnectionName(usbConnectorParams);
                        // Each assignment here goes through the public setters, which write the
                        // value back into the entry and raise its notification, so the view
                        // refreshes every field of the new selection.
                        SelectedConnectorType = usbConnectorParams.Type;
                        IndividualAddress = usbConnectorParams.PreferredAddressToOpen.ToString();
                    }
                    break;
                case ConnectorTypes.Router:
                    var routingConnectorParams = SelectedConnection.Parameter as KnxIpSecureRoutingConnectorParameters;
                    if (routingConnectorParams != null)
                    {
                        UpdateConnectionName(routingConnectorParams);
                        SelectedConnectorType = routingConnectorParams.Type;
                        Port = routingConnectorParams.IpPort.ToString(CultureInfo.InvariantCulture);
                        MulticastAddress = routingConnectorParams.MulticastAddress;
                        if (routingConnectorParams.BackboneKey != null)
                        {
                            using (var key = routingConnectorParams.BackboneKey.Decrypt())
                            {
                                // The decrypted key goes through the GroupKey setter, which
                                // re-encrypts it into a fresh buffer on the list entry.
                                GroupKey = GroupKeyByteToString((byte[])key);
                            }
                        }
                        else
                        {
                            GroupKey = null;
                        }
                    }
                    break;
                case ConnectorTypes.Tunneling:
                    var tunnelingConnectorParams = SelectedConnection.Parameter as KnxIpTunnelingConnectorParameters;
                    if (tunnelingConnectorParams != null)
                    {
                        UpdateConnectionName(tunnelingConnectorParams);
                        SelectedConnectorType = tunnelingConnectorParams.Type;
                        Port = tunnelingConnectorParams.IpPort.ToString(CultureInfo.InvariantCulture);
                        // The field shows the parameters' IpAddress here, while the IpAddress
                        // property itself reads and writes HostAddress.
                        IpAddress = tunnelingConnectorParams.IpAddress.ToString();
                        UseNat = tunnelingConnectorParams.UseNat;
                        // Writing the wrapper's own MAC address back to itself only serves to
                        // raise the MacAddress notification.
                        MacAddress = SelectedConnection.MacAddress;
                    }
                    break;
            }
        }

        /// <summary>
        /// Updates the connection name
        /// </summary>
        /// <param name="selectedConnection">Selected connection</param>
        private void UpdateConnectionName(ConnectorParameters selectedConnection)
        {
            // The wrapper's display name wins over the parameter's Name; the ConnectionName setter
            // then stores the chosen name on both the list entry and the selection.
            if (!string.IsNullOrEmpty(SelectedConnection.DisplayName))
            {
                ConnectionName = SelectedConnection.DisplayName;
            }
            else
            {
                ConnectionName = selectedConnection.Name;
            }
        }

        #endregion
    }
}
