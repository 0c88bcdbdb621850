/*
 * These tests drive the connection manager view model the way its dialog does: commands and
 * property setters, then a fresh view model, which reads the stored list back. A test counts as
 * passing only if a value both changes the view model and survives saving and reloading. The class
 * derives from StoredConnections, so each test starts from a list kept in a folder of its own. The
 * USB names and addresses asserted here depend on the interfaces that installation.xml lists.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FalconDemo.Model;
using FalconDemo.ViewModel;
using Knx.Bus.Common.Configuration;
using Xunit;

namespace FalconDemo.Tests
{
    /// <summary>
    /// The connection manager as its dialog drives it, with the list stored in a folder of its own.
    /// </summary>
    public class ConnectionManagerTests : StoredConnections
    {
        [Fact]
        public void WithNothingStoredOffersOneRoutingEntry()
        {
            var manager = new ConnectionManagerViewModel();

            // With an empty store the list is never empty: it holds exactly one routing entry on
            // the standard KNXnet/IP multicast group and port.
            Assert.Equal("New connection", Assert.Single(manager.ConnectorParameterList).DisplayName);
            Assert.Equal(ConnectorTypes.Router, manager.SelectedConnectorType);
            Assert.Equal("224.0.23.12", manager.MulticastAddress);
            Assert.Equal("3671", manager.Port);
        }

        [Fact]
        public void NewConnectionSavedIsListedWithItsTypeAndAddress()
        {
            var manager = new ConnectionManagerViewModel();
            // A new connection starts as USB, which is why the reopened list has the default
            // routing entry first and this one last.
            manager.DoNewConnectionCommand.Execute(null);
            manager.IndividualAddress = "1.1.20";
            manager.DoSaveConnectionCommand.Execute(null);

            var reopened = new ConnectionManagerViewModel();
            // Last() picks the saved USB entry, because the default routing entry stays first.
            reopened.SelectedConnection = reopened.ConnectorParameterList.Last();

            Assert.Equal(2, reopened.ConnectorParameterList.Count);
            Assert.Equal(ConnectorTypes.Usb, reopened.SelectedConnectorType);
            Assert.Equal("1.1.20", reopened.IndividualAddress);
        }

        [Fact]
        public void GroupKeyTurnsSecurityOnAndSurvivesTheStore()
        {
            var manager = new ConnectionManagerViewModel();
            Assert.False(manager.IsSecureEnabled);

            // Three bytes are given, and the reopened key reads back as sixteen: the stored key is
            // the input padded with thirteen zero bytes.
            manager.GroupKey = "01 02 1F";
            manager.DoSaveConnectionCommand.Execute(null);
            var reopened = new ConnectionManagerViewModel();

            Assert.True(reopened.IsSecureEnabled);
            Assert.Equal("01 02 1F 00 00 00 00 00 00 00 00 00 00 00 00 00", reopened.GroupKey);
        }

        [Fact]
        public void ClearedGroupKeyTurnsSecurityOffInTheStore()
        {
            var manager = new ConnectionManagerViewModel();
            manager.GroupKey = "01 02 1F";

            // Clearing the text must switch security off at once on this view model, not only in
            // what is stored, and the reloaded key is null, not an empty string.
            manager.GroupKey = "";
            manager.DoSaveConnectionCommand.Execute(null);
            var reopened = new ConnectionManagerViewModel();

            Assert.False(manager.IsSecureEnabled);
            Assert.False(reopened.IsSecureEnabled);
            Assert.Null(reopened.GroupKey);
        }

        [Fact]
        public void SecuritySwitchedOnFillsTheDefaultKeyAndSwitchedOffClearsIt()
        {
            var manager = new ConnectionManagerViewModel();

            manager.IsSecureEnabled = true;
            // Switching security on with no key fills in the sixteen bytes 01 to 10 as the default
            // group key.
            Assert.Equal("01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F 10", manager.GroupKey);

            manager.IsSecureEnabled = false;
            Assert.False(manager.IsSecureEnabled);
            Assert.Null(manager.GroupKey);
        }

        [Fact]
        public void TunnelingEntryKeepsHostPortNatAndMacAddressInTheStore()
        {
            var tunneling = new KnxIpTunnelingConnectorParameters("127.0.0.1", 3672, true) { Name = "Interface" };
            // The store is written directly, bypassing the dialog, so the test checks only how the
            // manager loads a tunnelling entry with its host, port, NAT flag and MAC address.
            ConfiguredConnections.SetConfiguredConnections(new ObservableCollection<DemoParameter>
            {
                new DemoParameter(tunneling, "Office") { MacAddress = "00:24:6D:00:00:02" }
            });

            var manager = new ConnectionManagerViewModel();

            Assert.Equal("Office", manager.ConnectionName);
            Assert.Equal(ConnectorTypes.Tunneling, manager.SelectedConnectorType);
            Assert.Equal("127.0.0.1", manager.IpAddress);
            Assert.Equal("3672", manager.Port);
            Assert.True(manager.UseNat);
            Assert.Equal("00:24:6D:00:00:02", manager.MacAddress);
        }

        [Fact]
        public void DeleteThenSaveDropsTheEntry()
        {
            var manager = new ConnectionManagerViewModel();
            manager.DoNewConnectionCommand.Execute(null);
            // The first save stores the new entry next to the default one; the second save, after
            // the delete, must leave only the routing entry.
            manager.DoSaveConnectionCommand.Execute(null);

            manager.DoDeleteConnectionCommand.Execute(null);
            manager.DoSaveConnectionCommand.Execute(null);

            Assert.Equal(ConnectorTypes.Router, Assert.Single(ConfiguredConnections.GetConfiguredConnections()).Type);
        }

        [Fact]
        public void CancelDropsUnsavedEntries()
        {
            var manager = new ConnectionManagerViewModel();
            // Saving before the new entry is added means cancel has a stored list to fall back to,
            // so only the unsaved entry is dropped.
            manager.DoSaveConnectionCommand.Execute(null);
            manager.DoNewConnectionCommand.Execute(null);

            manager.DoCancelConnectionCommand.Execute(null);

            Assert.Equal(ConnectorTypes.Router, Assert.Single(manager.ConnectorParameterList).Type);
        }

        [Fact]
        public void RenamingChangesTheListEntry()
        {
            var manager = new ConnectionManagerViewModel();

            // Setting the name must rename the list entry straight away, without a save.
            manager.ConnectionName = "Kitchen";

            Assert.Equal("Kitchen", Assert.Single(manager.ConnectorParameterList).DisplayName);
        }

        [Fact]
        public void SwitchingToUsbTakesTheFirstUsbInterfaceAndKeepsTheName()
        {
            var manager = new ConnectionManagerViewModel();

            // Changing the type replaces the entry's parameters with those of the first USB
            // interface (index 0) but keeps the connection name.
            manager.SelectedConnectorType = ConnectorTypes.Usb;

            var usb = Assert.IsType<UsbConnectorParameters>(Assert.Single(manager.ConnectorParameterList).Parameter);
            Assert.Equal(0, usb.DeviceIndex);
            Assert.Equal("KNX USB Interface", usb.Name);
            Assert.Equal("1.1.250", manager.IndividualAddress);
            Assert.Equal("New connection", manager.ConnectionName);
        }

        [Fact]
        public void NewConnectionsAfterStoredOnesGetNewNames()
        {
            var manager = new ConnectionManagerViewModel();
            manager.DoNewConnectionCommand.Execute(null);
            manager.DoSaveConnectionCommand.Execute(null);
            manager.DoNewConnectionCommand.Execute(null);
            // Each new name adds a counter to the previous name rather than to the base name, so
            // the suffixes pile up: "(0) (1)", then "(0) (1) (2)".
            Assert.Equal("New connection (0) (1)", manager.ConnectionName);

            manager.DoSaveConnectionCommand.Execute(null);
            manager.DoNewConnectionCommand.Execute(null);
            Assert.Equal("New connection (0) (1) (2)", manager.ConnectionName);
        }

        [Fact]
        public void PickedDeviceReplacesTheSelectedEntryInPlace()
        {
            var manager = new ConnectionManagerViewModel();
            manager.DoNewConnectionCommand.Execute(null);
            DemoParameter second = manager.UsbDevices[1];

            // Picking the second USB interface puts that very object into the list at the selected
            // position (index 1) instead of a copy, and takes its address, 1.2.250.
            manager.SelectedConnectionChange = second;

            Assert.Same(second, manager.ConnectorParameterList[1]);
            Assert.Equal("1.2.250", manager.IndividualAddress);
        }
    }
}
