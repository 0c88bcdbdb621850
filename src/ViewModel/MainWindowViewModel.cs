/*
 * Backs the main window of a KNX bus demo. Each menu entry is an ICommand built on first access.
 * Most handlers show a modal input dialog and, after OK, read its view model. They then call the
 * Falcon SDK Bus or an opened Device and append a formatted line, or the exception message, to the
 * window's result text box. The bus itself lives on the window and is reached through _bus:
 * OpenBusExecuted creates and connects it and attaches two event handlers, and Dispose detaches
 * them and passes the rest of the teardown to the window. Most bus commands need an earlier Open,
 * while four one-shot queries open a bus themselves and tear it down when done.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using FalconDemo.Model;
using FalconDemo.View;
using Knx.Bus.Common;
using Knx.Bus.Common.GroupValues;
using Knx.Falcon.Sdk;
using Microsoft.Win32;

namespace FalconDemo.ViewModel
{
    /// <summary>
    /// Keeps no results or connection of its own. Output goes straight into the window's text box
    /// and the bus into a window field, so this class is mostly command wiring plus the handlers
    /// that run behind it.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IDisposable
    {
        // Static variable to use it in the DelegateCommand
        private static MainWindow _mainWindow;

        // Define the field of DelegateCommand
        private DelegateCommand _openBusCommand;
        /// <summary>
        /// Each command field stays null until its property getter first runs. The getter then
        /// builds the DelegateCommand and returns that same instance on every later read.
        /// </summary>
        private DelegateCommand _closeCommand;
        private DelegateCommand _readValueCommand;
        private DelegateCommand _writeValueCommand;
        private DelegateCommand _readMemoryCommand;
        private DelegateCommand _readUserMemoryCommand;
        private DelegateCommand _readLineCouplerSlaveMemoryCommand;
        private DelegateCommand _readRoutingTableMemoryCommand;
        private DelegateCommand _daliCommand;
        private DelegateCommand _progConnectCommand;
        private DelegateCommand _readPropertyCommand;
        private DelegateCommand _readPropertyDescriptionByIdCommand;
        private DelegateCommand _readPropertyDescriptionByIndexCommand;
        private DelegateCommand _readObjectTypeCommand;
        private DelegateCommand _readFunctionPropertyCommand;
        private DelegateCommand _writePropertyCommand;
        private DelegateCommand _doPingCommand;
        private DelegateCommand _isIndividualAddressFreeCommand;
        private DelegateCommand _doLocalIndividualAddressCommand;
        private DelegateCommand _doCheckCommunicationCommand;
        private DelegateCommand _doGetLocalConfigurationCommand;
        private DelegateCommand _doOpenParametersCommand;
        private DelegateCommand _doAboutBoxCommand;
        private DelegateCommand _doNewCommand;
        private DelegateCommand _doExitCommand;
        private DelegateCommand _doSaveAsCommand;
        private DelegateCommand _doOpenFileCommand;
        private DelegateCommand _doPrintCommand;

        // KNX Bus: the window's, so that Open, Close and every command work on one connection
        private Bus _bus
        {
            get { return _mainWindow._bus; }
            set { _mainWindow._bus = value; }
        }

        // Constructor
        public MainWindowViewModel(MainWindow mainWindow)
        {
            // The window is kept in a static field, so it is shared by every instance of this
            // class. Constructing another instance replaces the window that all of them read
            // through ResultText and _bus.
            _mainWindow = mainWindow;

            // Writes the control directly, so this first clear raises no ResultText change
            // notification.
            _mainWindow.resultTextBox.Text = "";
        }

        // Result property
        public String ResultText
        {
            // ResultText has no backing field. It reads and writes the text box, so appends, Save
            // As and Print all work on whatever the box holds at that moment.
            get { return _mainWindow.resultTextBox.Text; }
            set
            {
                // Skips both the write and the notification when the text is unchanged, so
                // assigning the same string twice raises PropertyChanged only once.
                if (_mainWindow.resultTextBox.Text != value)
                {
                    _mainWindow. resultTextBox.Text = value;
                    OnPropertyChanged("ResultText");
                }
            }
        }

        // Create an ICommand where the handler is localOpenBusExecuted in the MainWindow class.
        public ICommand DoOpenBusCommand
        {
            get
            {
                if (_openBusCommand == null)
                {
                    // Open is handled by a method of the window, not by OpenBusExecuted in this
                    // class. This getter only wraps that method in a cached command.
                    _openBusCommand = new DelegateCommand(_mainWindow.localOpenBusExecuted, true);
                }
                return _openBusCommand;
            }
        }

        // File / Open
        public ICommand DoOpenFileCommand
        {
            get
            {
                if (_doOpenFileCommand == null)
                {
                    _doOpenFileCommand = new DelegateCommand(OpenFileExecuted, true);
                }
                return _doOpenFileCommand;
            }
        }

        // File / Print
        public ICommand DoPrintCommand
        {
            get
            {
                if (_doPrintCommand == null)
                {
                    _doPrintCommand = new DelegateCommand(PrintExecuted, true);
                }
                return _doPrintCommand;
            }
        }

        // File / Save As
        public ICommand DoSaveAsCommand
        {
            get
            {
                if (_doSaveAsCommand == null)
                {
                    _doSaveAsCommand = new DelegateCommand(SaveAsExecuted, true);
                }
                return _doSaveAsCommand;
            }
        }

        // File / Exit
        public ICommand DoExitCommand
        {
            get
            {
                if (_doExitCommand == null)
                {
                    _doExitCommand = new DelegateCommand(ExitExecuted, true);
                }
                return _doExitCommand;
            }
        }

        // File / New command
        public ICommand DoNewCommand
        {
            get
            {
                if (_doNewCommand == null)
                {
                    _doNewCommand = new DelegateCommand(NewExecuted, true);
                }
                return _doNewCommand;
            }
        }

        // Falcon / AboutBox command
        public ICommand DoAboutBoxCommand
        {
            get
            {
                if (_doAboutBoxCommand == null)
                {
                    _doAboutBoxCommand = new DelegateCommand(AboutBoxExecuted, true);
                }
                return _doAboutBoxCommand;
            }
        }

        // Falcon / LocalIndividualAddress command
        public ICommand DoLocalIndividualAddressCommand
        {
            get
            {
                if (_doLocalIndividualAddressCommand == null)
                {
                    _doLocalIndividualAddressCommand = new DelegateCommand(LocalIndividualAddressCommandExecuted, true);
                }
                return _doLocalIndividualAddressCommand;
            }
        }

        // Falcon / Check Communication 
        public ICommand DoCheckCommunicationCommand
        {
            get
            {
                if (_doCheckCommunicationCommand == null)
                {
                    _doCheckCommunicationCommand = new DelegateCommand(CheckCommunicationCommandExecuted, true);
                }
                return _doCheckCommunicationCommand;
            }
        }

        // Falcon / Get Local Configuration 
        public ICommand DoGetLocalConfigurationCommand
        {
            get
            {
                if (_doGetLocalConfigurationCommand == null)
                {
                    _doGetLocalConfigurationCommand = new DelegateCommand(GetLocalConfigurationExecuted, true);
                }
                return _doGetLocalConfigurationCommand;
            }
        }

        // Falcon / Get Open Parameters 
        public ICommand DoOpenParametersCommand
        {
            get
            {
                if (_doOpenParametersCommand == null)
                {
                    _doOpenParametersCommand = new DelegateCommand(OpenParametersExecuted, true);
                }
                return _doOpenParametersCommand;
            }
        }

        // Falcon / Write Property
        public ICommand DoWritePropertyCommand
        {
            get
            {
                if (_writePropertyCommand == null)
                {
                    _writePropertyCommand = new DelegateCommand(WritePropertyExecuted, true);
                }
                return _writePropertyCommand;
            }
        }

        // Falcon / Ping
        public ICommand DoPingCommand
        {
            get
            {
                if (_doPingCommand == null)
                {
                    _doPingCommand = new DelegateCommand(PingExecuted, true);
                }
                return _doPingCommand;
            }
        }

        // Falcon / Read Function Property
        public ICommand DoReadFunctionPropertyCommand
        {
            get
            {
                if (_readFunctionPropertyCommand == null)
                {
                    _readFunctionPropertyCommand = new DelegateCommand(ReadFunctionPropertyExecuted, true);
                }
                return _readFunctionPropertyCommand;
            }
        }

        // Falcon / Read Property Description By Id
        public ICommand DoReadPropertyDescriptionByIdCommand
        {
            get
            {
                if (_readPropertyDescriptionByIdCommand == null)
                {
                    _readPropertyDescriptionByIdCommand = new DelegateCommand(ReadPropertyDescriptionByIdExecuted, true);
                }
                return _readPropertyDescriptionByIdCommand;
            }
        }

        // Falcon / Read Object Type
        public ICommand DoReadObjectTypeCommand
        {
            get
            {
                if (_readObjectTypeCommand == null)
                {
                    _readObjectTypeCommand = new DelegateCommand(ReadObjectTypeExecuted, true);
                }
                return _readObjectTypeCommand;
            }
        }

        // Falcon / Read Property Description By Index
        public ICommand DoReadPropertyDescriptionByIndexCommand
        {
            get
            {
                if (_readPropertyDescriptionByIndexCommand == null)
                {
                    _readPropertyDescriptionByIndexCommand = new DelegateCommand(ReadPropertyDescriptionByIndexExecuted, true);
                }
                return _readPropertyDescriptionByIndexCommand;
            }
        }

        // Falcon / Read Property
        public ICommand DoReadPropertyCommand
        {
            get
            {
                if (_readPropertyCommand == null)
                {
                    _readPropertyCommand = new DelegateCommand(ReadPropertyExecuted, true);
                }
                return _readPropertyCommand;
            }
        }

        // Falcon / ProgConnect
        public ICommand DoProgConnectCommand
        {
            get
            {
                if (_progConnectCommand == null)
                {
                    // Like Open, ProgConnect is bound to a handler on the window; this class only
                    // wraps it.
                    _progConnectCommand = new DelegateCommand(_mainWindow.localProgConnectExecuted, true);
                }
                return _progConnectCommand;
            }
        }

        // Falcon / Dali
        public ICommand DoDaliCommand
        {
            get
            {
                if (_daliCommand == null)
                {
                    // Dali is also bound to a window method rather than a handler in this class.
                    _daliCommand = new DelegateCommand(_mainWindow.localDaliExecuted, true);
                }
                return _daliCommand;
            }
        }
        
        // Falcon / Read Memory
        public ICommand DoReadMemoryCommand
        {
            get
            {
                if (_readMemoryCommand == null)
                {
                    _readMemoryCommand = new DelegateCommand(ReadMemoryExecuted, true);
                }
                return _readMemoryCommand;
            }
        }

        // Falcon / Read User Memory
        public ICommand DoUserMemoryCommand
        {
            get
            {
                if (_readUserMemoryCommand == null)
                {
                    _readUserMemoryCommand = new DelegateCommand(ReadUserMemoryExecuted, true);
                }
                return _readUserMemoryCommand;
            }
        }

        // Falcon / Read Line Coupler Slave Memory
        public ICommand DoLineCouplerSlaveMemoryCommand
        {
            get
            {
                if (_readLineCouplerSlaveMemoryCommand == null)
                {
                    _readLineCouplerSlaveMemoryCommand = new DelegateCommand(ReadLineCouplerSlaveExecuted, true);
                }
                return _readLineCouplerSlaveMemoryCommand;
            }
        }

        // Falcon / Read Routing Table Memory
        public ICommand DoRoutingTableMemoryCommand
        {
            get
            {
                if (_readRoutingTableMemoryCommand == null)
                {
                    _readRoutingTableMemoryCommand = new DelegateCommand(ReadRoutingTableExecuted, true);
                }
                return _readRoutingTableMemoryCommand;
            }
        }

        // Falcon / Close
        public ICommand DoCloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    // Close is bound to the window's close handler rather than to a method of this
                    // class.
                    _closeCommand = new DelegateCommand(_mainWindow.localCloseExecuted, true);
                }
                return _closeCommand;
            }
        }

        // Group Telegrams / Read Value
        public ICommand DoReadValueCommand
        {
            get
            {
                if (_readValueCommand == null)
                {
                    _readValueCommand = new DelegateCommand(ReadValueExecuted, true);
                }
                return _readValueCommand;
            }
        }

        // Group Telegrams / Is Individual Address Free
        public ICommand DoIsIndividualAddressFreeCommand
        {
            get
            {
                if (_isIndividualAddressFreeCommand == null)
                {
                    _isIndividualAddressFreeCommand = new DelegateCommand(IsIndividualAddressFreeExecuted, true);
                }
                return _isIndividualAddressFreeCommand;
            }
        }

        // Group Telegrams / Write Value
        public ICommand DoWriteValueCommand
        { get
            {
                if (_writeValueCommand == null)
                {
                    _writeValueCommand = new DelegateCommand(WriteValueExecuted,true);
                }
                return _writeValueCommand;
            }
        }


        // ****************	MethodHandler  ****************

        private void AboutBoxExecuted()
        {
            // Setting Owner keeps the About box in front of the main window. ShowDialog blocks
            // until the box is closed.
            FalconDemo.View.AboutBox about = new FalconDemo.View.AboutBox { Owner = _mainWindow };
            about.ShowDialog();
        }

        private void ExitExecuted()
        {
            // Calls the window's localDispose directly rather than this class's Dispose, then
            // closes the window.
            _mainWindow.localDispose();
            _mainWindow.Close();
        }

        private void OpenFileExecuted()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Falcon documents (.txt)|*.txt";
            // ShowDialog returns a nullable bool, and only an explicit true loads the file. Cancel
            // or closing the dialog does nothing.
            bool? result = dlg.ShowDialog(_mainWindow);

            if (result == true)
            {
                // The using block disposes the reader even if reading throws. A read error is not
                // caught here and leaves the command.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(dlg.FileName))
                {
                    String line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Appends to the current text without clearing it. Each line becomes old
                        // text, a space, the line, a space and a carriage return: starting empty,
                        // lines "a" then "b" give " a \r" and then " a \r b \r". Every line
                        // assignment raises its own change notification.
                        ResultText = String.Format("{0} {1} {2}" ,ResultText, line, "\r");
                    }
                }
            }
        }
        
        void SaveAsExecuted()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Falcon documents (.txt)|*.txt";
            bool? result = dlg.ShowDialog(_mainWindow);

            if (result == true)
            {
                // Writes the text exactly as held, replacing any existing file. Line breaks are
                // whatever each appending handler used, "\r" or Environment.NewLine.
                File.WriteAllText(dlg.FileName, ResultText);
            }
        }

        private void PrintExecuted()
        {
            PrintDialog printDlg = new PrintDialog();
            // The document is built and printed only when the print dialog returns true.
            bool? dlgResult = printDlg.ShowDialog();
            if (dlgResult == true)
            {
                FixedDocument doc = new FixedDocument();
                // Sizes the page to the printable area that the chosen printer reports through the
                // dialog.
                doc.DocumentPaginator.PageSize = new Size(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight);
                FixedPage fp = new FixedPage();
                fp.Width = doc.DocumentPaginator.PageSize.Width;
                fp.Height = doc.DocumentPaginator.PageSize.Height;
                // WPF measures in 1/96-inch units, so 96 on each side is a one-inch margin.
                fp.Margin = new Thickness(96);
                // The whole text goes into one TextBox on this single FixedPage, and no further
                // pages are added.
                TextBox content = new TextBox();
                content.Text = ResultText;
                fp.Children.Add(content);
                PageContent pc = new PageContent();
                (pc as System.Windows.Markup.IAddChild).AddChild(fp);
                doc.Pages.Add(pc);

                // The second argument is the job description passed to the print system.
                printDlg.PrintDocument(doc.DocumentPaginator, "Falcon Demo document");
            }
        }

        private void NewExecuted()
        {
            // Goes through the property, so a change notification is raised unless the text was
            // already empty.
            ResultText = "";
        }

        // Local IndividualAdress
        private void LocalIndividualAddressCommandExecuted()
        {
            // One-shot query: opens a bus through the connection dialog, reads the local
            // individual address, and tears down in finally whenever _bus is set. If the dialog is
            // cancelled, _bus still holds any bus opened earlier, so the query runs on that bus
            // and that bus is torn down as well.
            try
            {
                OpenBusExecuted();

                // Null when no bus was opened now or before; then nothing is appended and finally
                // does nothing.
                if (_bus != null)
                {
                    ResultText += string.Format("Local individual address: {0}", _bus.LocalIndividualAddress) + "\r";
                }
            }
            catch (Exception exception)
            {
                // Errors are shown as text and not rethrown. OpenBusExecuted catches its own
                // connect errors, so this mainly catches errors from reading the property.
                ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
            }
            finally
            {
                // Runs after success and after an exception alike, so the bus used for this query
                // always has its handlers detached before the command ends.
                if (_bus != null)
                {
                    Dispose();
                }
            }
        }

        // OpenParameters
        private void OpenParametersExecuted()
        {
            try
            {
                // Same open, query and teardown sequence as the local address query, here
                // reporting OpenParameters through its ToString.
                OpenBusExecuted();

                if (_bus != null)
                {
                    ResultText += string.Format("OpenParameters: {0}", _bus.OpenParameters) + "\r";
                }
            }
            catch (Exception exception)
            {
                ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
            }
            finally
            {
                if (_bus != null)
                {
                    Dispose();
                }
            }
        }

        // GetLocalConfiguration 
        private void GetLocalConfigurationExecuted()
        {
            try
            {
                // Same sequence again. GetLocalConfiguration is a call on the open bus, and its
                // result is written with its ToString.
                OpenBusExecuted();

                if (_bus != null)
                {
                    ResultText += string.Format("GetLocalConfiguration: {0}", _bus.GetLocalConfiguration()) + "\r";
                }
            }
            catch (Exception exception)
            {
                ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
            }
            finally
            {
                if (_bus != null)
                {
                    Dispose();
                }
            }
        }

        // CheckCommunication
        private void CheckCommunicationCommandExecuted()
        {
            try
            {
                // Same sequence, reporting the value returned by CheckCommunication. A bus left
                // over from an earlier Open is used and torn down if the dialog is cancelled.
                OpenBusExecuted();

                if (_bus != null)
                {
                    ResultText += string.Format("CheckCommunication: {0}", _bus.CheckCommunication()) + "\r";
                }
            }
            catch (Exception exception)
            {
                ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
            }
            finally
            {
                if (_bus != null)
                {
                    Dispose();
                }
            }
        }

        // IsIndividualAddressFree
        private void IsIndividualAddressFreeExecuted()
        {
            // Needs a bus opened beforehand with Open. Unlike the one-shot queries, it does not
            // open one itself and leaves the bus open afterwards.
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                // A new view model each time, so the dialog starts from fresh values rather than
                // the address entered last time.
                IndividualAddressDialog dlg = new IndividualAddressDialog { DataContext = new IndividualAddressViewModel(), Owner = _mainWindow };
                dlg.ShowDialog();
                // DialogResult is null when the dialog closed without setting it, and false on
                // cancel. Only true continues.
                if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                {
                    try
                    {
                        // The as-cast yields null if the DataContext is no longer this view model
                        // type, and then nothing is done.
                        IndividualAddressViewModel dataContext = dlg.DataContext as IndividualAddressViewModel;
                        if (dataContext != null)
                        {
                            // The wait cursor stays over the whole application until finally
                            // clears it.
                            Mouse.OverrideCursor = Cursors.Wait;

                            bool result = _bus.Network.IsIndividualAddressFree(dataContext.IndividualAddress);
                            ResultText += string.Format("IsIndividualAddressFree: IndividualAddress = {0} Result: {1}",  dataContext.IndividualAddress, result) + "\r";
                        }
                    }
                    catch (Exception exception)
                    {
                        ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                    }
                    finally
                    {
                        // Clears the override even when the check throws, so the normal cursor
                        // always returns.
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        // Ping
        private void PingExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                // Same open-bus precondition as the address check, but with no wait cursor. The
                // Disconnect flag from the dialog is passed through to the ping and echoed in the
                // output line.
                PingIndividualAddress dlg = new PingIndividualAddress { DataContext = new PingIndividualAddressViewModel(), Owner = _mainWindow };
                dlg.ShowDialog();
                if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                {
                    try
                    {
                        PingIndividualAddressViewModel dataContext = dlg.DataContext as PingIndividualAddressViewModel;
                        if (dataContext != null)
                        {
                            bool result = _bus.Network.PingIndividualAddress(dataContext.IndividualAddress, dataContext.Disconnect);
                            ResultText += string.Format("PingIndividualAddress: IndividualAddress = {0} Disconnect = {1} Result: {2}", dataContext.IndividualAddress, dataContext.Disconnect, result) + "\r";
                        }
                    }
                    catch (Exception exception)
                    {
                        ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                    }
                }
            }
        }

        // Write
        private void WriteValueExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                // The group value is written at the chosen priority. The line is appended only
                // after WriteValue returns; if it throws, only the exception message appears.
                GroupValueWrite dlg = new GroupValueWrite { DataContext = new GroupValueWriteViewModel(), Owner = _mainWindow };
                dlg.ShowDialog();
                if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                {
                    try
                    {
                        GroupValueWriteViewModel dataContext = dlg.DataContext as GroupValueWriteViewModel;
                        if (dataContext != null)
                        {
                            _bus.WriteValue(dataContext.GroupAddress, dataContext.GroupValue, dataContext.Priority);
                            ResultText += string.Format("Write: GroupAddress = {0} Priority = {1} Data: {2}", dataContext.GroupAddress, dataContext.Priority, dataContext.GroupValue) + "\r";
                        }
                    }
                    catch (Exception exception)
                    {
                        ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                    }
                }
            }
        }

        // Write Property
        private void WritePropertyExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                // Device commands ask for the target device first. A null return means cancel or
                // no address, and the operation dialog is then never shown.
                DeviceAddressViewModel device = GetDeviceParameter();

                if(device != null)
                {
                    PropertyWrite dlg = new PropertyWrite{ DataContext = new PropertyWriteViewModel(), Owner = _mainWindow };
                    dlg.ShowDialog();
                    if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    {
                        try
                        {
                            PropertyWriteViewModel dataContext = dlg.DataContext as PropertyWriteViewModel;
                            if (dataContext != null)
                            {
                                // A Device is opened per operation in the chosen connection mode.
                                // The using block disposes it right after the call, even when the
                                // call throws.
                                using (Knx.Falcon.Sdk.Device dev = _bus.OpenDevice(device.IndividualAddress, device.ConnectionMode))
                                {
                                    // Verify from the dialog is passed through to WriteProperty.
                                    // The log line shows Data as a hex string.
                                    dev.WriteProperty(dataContext.ObjectId, dataContext.PropertyId, dataContext.PropertyDataType, 
                                                      dataContext.Index, dataContext.Elements, dataContext.Data, dataContext.Verify);
                                    ResultText += string.Format("Write: ObjectId = {0} PropertyId = {1} PropertyDataType: {2} Index: {3} Elements: {4} Data: {5}, Verify: {6}", 
                                                                dataContext.ObjectId, dataContext.PropertyId, 
                                                                dataContext.PropertyDataType, dataContext.Index, dataContext.Elements, 
                                                                dataContext.Data.AsHexString(), dataContext.Verify) + "\r";
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }
        }

        // Read Property Description By Id
        private void ReadPropertyDescriptionByIdExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                DeviceAddressViewModel device = GetDeviceParameter();

                if (device != null)
                {
                    PropertyDescriptionReadById dlg = new PropertyDescriptionReadById { DataContext = new PropertyDescriptionReadByIdViewModel(), Owner = _mainWindow };
                    dlg.ShowDialog();
                    if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    {
                        try
                        {
                            PropertyDescriptionReadByIdViewModel dataContext = dlg.DataContext as PropertyDescriptionReadByIdViewModel;
                            if (dataContext != null)
                            {
                                using (Knx.Falcon.Sdk.Device dev = _bus.OpenDevice(device.IndividualAddress, device.ConnectionMode))
                                {
                                    // When no description comes back, nothing is appended, not
                                    // even a message.
                                    PropertyDescription propertyDescription = dev.ReadPropertyDescriptionById(dataContext.ObjectIndex, dataContext.PropertyId);
                                    if (propertyDescription != null)
                                    {
                                        ResultText += string.Format("Read: ObjectIndex = {0} PropertyId = {1} PropertyDescription: {2} ", 
                                            dataContext.ObjectIndex, dataContext.PropertyId, propertyDescription) + "\r";
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }
        }

        // Read Property Description By Index
        private void ReadPropertyDescriptionByIndexExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                DeviceAddressViewModel device = GetDeviceParameter();

                if (device != null)
                {
                    PropertyDescriptionReadByIndex dlg = new PropertyDescriptionReadByIndex { DataContext = new PropertyDescriptionReadByIndexViewModel(), Owner = _mainWindow };
                    dlg.ShowDialog();
                    if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    {
                        try
                        {
                            PropertyDescriptionReadByIndexViewModel dataContext = dlg.DataContext as PropertyDescriptionReadByIndexViewModel;
                            if (dataContext != null)
                            {
                                using (Knx.Falcon.Sdk.Device dev = _bus.OpenDevice(device.IndividualAddress, device.ConnectionMode))
                                {
                                    // Same flow as the read by id, but the property is chosen by
                                    // its index within the object rather than by its id.
                                    PropertyDescription propertyDescription = dev.ReadPropertyDescriptionByIndex(dataContext.ObjectIndex, dataContext.PropertyIndex);
                                    if (propertyDescription != null)
                                    {
                                        ResultText += string.Format("Read: ObjectIndex = {0} PropertyIndex = {1} PropertyDescription: {2} ",
                                            dataContext.ObjectIndex, dataContext.PropertyIndex, propertyDescription) + "\r";
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }
        }

        // Read Object Type
        private void ReadObjectTypeExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                DeviceAddressViewModel device = GetDeviceParameter();

                if (device != null)
                {
                    ReadObjectType dlg = new ReadObjectType { DataContext = new ReadObjectTypeViewModel(), Owner = _mainWindow };
                    dlg.ShowDialog();
                    if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    {
                        try
                        {
                            ReadObjectTypeViewModel dataContext = dlg.DataContext as ReadObjectTypeViewModel;
                            if (dataContext != null)
                            {
                                using (Knx.Falcon.Sdk.Device dev = _bus.OpenDevice(device.IndividualAddress, device.ConnectionMode))
                                {
                                    // ReadObjectType returns a nullable ushort. Without a value
                                    // nothing is appended.
                                    ushort? result = dev.ReadObjectType(dataContext.ObjectIndex);
                                    if (result.HasValue)
                                    {
                                        ResultText += string.Format("Read: ObjectIndex = {0} Result = {1} ",
                                            dataContext.ObjectIndex, result) + "\r";
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }
        }

        // Read Function Property
        private void ReadFunctionPropertyExecuted()
        {
            if(_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                DeviceAddressViewModel device = GetDeviceParameter();

                if(device != null)
                {
                    ReadFunctionProperty dlg = new ReadFunctionProperty { DataContext = new ReadFunctionPropertyViewModel(), Owner = _mainWindow };
                    dlg.ShowDialog();
                    if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    {
                        try
                        {
                            ReadFunctionPropertyViewModel dataContext = dlg.DataContext as ReadFunctionPropertyViewModel;
                            if (dataContext != null)
                            {
                                using (Knx.Falcon.Sdk.Device dev = _bus.OpenDevice(device.IndividualAddress, device.ConnectionMode))
                                {
                                    // Command from the dialog is sent with the object index and
                                    // property id. The log line shows only the object index and
                                    // the result's ToString.
                                    FunctionPropertyResult result = dev.ReadFunctionProperty(dataContext.ObjectIndex, dataContext.PropertyId, dataContext.Command);
                                    if (result != null)
                                    {
                                        ResultText += string.Format("Read: ObjectIndex = {0} Result = {1} ",
                                            dataContext.ObjectIndex, result) + "\r";
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }

        }

        // Read Property
        private void ReadPropertyExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                DeviceAddressViewModel device = GetDeviceParameter();

                if (device != null)
                {
                    PropertyRead dlg = new PropertyRead { DataContext = new PropertyReadViewModel(), Owner = _mainWindow };
                    dlg.ShowDialog();
                    if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    {
                        try
                        {
                            PropertyReadViewModel dataContext = dlg.DataContext as PropertyReadViewModel;
                            if (dataContext != null)
                            {
                                using (Knx.Falcon.Sdk.Device dev = _bus.OpenDevice(device.IndividualAddress, device.ConnectionMode))
                                {
                                    // The raw bytes are logged as hex together with every request
                                    // parameter. A null result appends nothing.
                                    byte[] result = dev.ReadProperty(dataContext.ObjectId, dataContext.PropertyId, dataContext.PropertyDataType,
                                                              dataContext.Index, dataContext.Elements);
                                    if (result != null)
                                    {
                                        ResultText += string.Format("Read: ObjectId = {0} PropertyId = {1} PropertyDataType: {2} Index: {3} Elements: {4} Data: {5}",
                                                                    dataContext.ObjectId, dataContext.PropertyId,
                                                                    dataContext.PropertyDataType, dataContext.Index, dataContext.Elements,
                                                                    result.AsHexString()) + "\r";
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }
        }

        // Read
        private void ReadValueExecuted()
        {
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                // Group reads go straight to the Bus, with no device address dialog and no
                // OpenDevice step.
                GroupValueRead dlg = new GroupValueRead { DataContext = new GroupValueReadViewModel(), Owner = _mainWindow };
                dlg.ShowDialog();
                if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                {
                    try
                    {
                        GroupValueReadViewModel dataContext = dlg.DataContext as GroupValueReadViewModel;
                        if (dataContext != null)
                        {
                            // A null reply appends nothing. Otherwise the line shows the raw bytes
                            // as hex plus the typed value and bit size from the group value.
                            GroupValue groupValue = _bus.ReadValue(dataContext.GroupAddress, dataContext.Priority);
                            if (groupValue != null)
                            {
                                ResultText += string.Format("Read: GroupAddress = {0} Priority = {1} Data: {2} TypedValue: {3} SizeInBit: {4}",
                                                            dataContext.GroupAddress, dataContext.Priority,
                                                            groupValue.Value.AsHexString(), 
                                                            groupValue.TypedValue, groupValue.SizeInBit) + "\r";
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                    }
                }
            }
        }

        // Read Memory
        private void ReadMemoryExecuted()
        {
            // The four memory commands share HandleMemoryRead and differ only in the MemoryType
            // passed, which ReadMemory maps to one SDK call.
            HandleMemoryRead(MemoryType.Normal);
        }

        // Read User Memory
        private void ReadUserMemoryExecuted()
        {
            HandleMemoryRead(MemoryType.User);
        }

        // Read Line Coupler Slave Memory
        private void ReadLineCouplerSlaveExecuted()
        {
            HandleMemoryRead(MemoryType.LineCouplerSlave);
        }

        // ReadRoutingTableMemory
        private void ReadRoutingTableExecuted()
        {
            HandleMemoryRead(MemoryType.RoutingTable);
        }

        // Read Memory command handler
        private void HandleMemoryRead(MemoryType type)
        {
            // Same sequence as the property reads: bus check, device dialog, memory dialog, then a
            // Device opened for one read. For example, Read User Memory passes MemoryType.User, so
            // ReadMemory calls ReadUserMemory with the dialog's address and count.
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                DeviceAddressViewModel device = GetDeviceParameter();

                if (device != null)
                {
                    // The same dialog and view model serve all four memory types; only the call
                    // made afterwards differs.
                    MemoryRead dlg = new MemoryRead { DataContext = new MemoryReadViewModel(), Owner = _mainWindow };
                    dlg.ShowDialog();
                    if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
                    {
                        try
                        {
                            MemoryReadViewModel dataContext = dlg.DataContext as MemoryReadViewModel;
                            if (dataContext != null)
                            {
                                using (Knx.Falcon.Sdk.Device dev = _bus.OpenDevice(device.IndividualAddress, device.ConnectionMode))
                                {
                                    // The memory type chosen by the menu entry is applied here.
                                    // Null comes back for a type the switch does not list.
                                    byte[] result = ReadMemory(dev, type, dataContext);
                                    if (result != null)
                                    {
                                        ResultText += string.Format("Read: MemoryAddress = {0} Count = {1} Data: {2} ",
                                            dataContext.MemoryAddress, dataContext.Count, result.AsHexString()) + "\r";
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it touches neither the window nor the bus. Only the device passed in is used.
        /// A MemoryType without a case leaves result null, and HandleMemoryRead then appends
        /// nothing.
        /// </summary>
        private static byte[] ReadMemory(Knx.Falcon.Sdk.Device device, MemoryType type, MemoryReadViewModel dataContext)
        {
            byte[] result = null;
            switch (type)
            {
                case MemoryType.Normal:
                    result = device.ReadMemory(dataContext.MemoryAddress, dataContext.Count);
                    break;
                case MemoryType.User:
                    result = device.ReadUserMemory(dataContext.MemoryAddress, dataContext.Count);
                    break;
                case MemoryType.LineCouplerSlave:
                    result = device.ReadLineCouplerSlaveMemory(dataContext.MemoryAddress, dataContext.Count);
                    break;
                case MemoryType.RoutingTable:
                    result = device.ReadRoutingTableMemory(dataContext.MemoryAddress, dataContext.Count);
                    break;
            }
            return result;
        }

        // Close
        private void CloseExecuted()
        {
            if (_bus != null)
            {
                Dispose();
                ResultText = String.Format("{0} {1} {2}", ResultText, "Bus successfully closed", "\r");
            }
        }

        // Get Device Parameter
        private DeviceAddressViewModel GetDeviceParameter()
        {
            // Shows the address dialog with a new view model and returns that view model only
            // after OK with an address set.
            DeviceAddress dlg = new DeviceAddress { DataContext = new DeviceAddressViewModel(), Owner = _mainWindow };
            dlg.ShowDialog();
            if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
            {
                DeviceAddressViewModel device = dlg.DataContext as DeviceAddressViewModel;

                // OK without an address shows a prompt and returns null, so the caller stops just
                // as on cancel.
                if (device == null || device.IndividualAddress == null)
                {
                    MessageBox.Show("Please enter an individual address");
                }
                else
                {
                    return device;
                }
            }

            return null;
        }

        // OpenBus
        public void OpenBusExecuted()
        {
            // Called by the four one-shot queries as well. The connection dialog gets a new view
            // model on every call.
            ConnectionManager dlg = new ConnectionManager { DataContext = new ConnectionManagerViewModel(), Owner = _mainWindow };
            dlg.ShowDialog();

            // The grid is shown even when the dialog is cancelled or no connection is chosen. The
            // try block below repeats this on success.
            _mainWindow.gridComControl.Visibility = System.Windows.Visibility.Visible;
            
            if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
            {
                ConnectionManagerViewModel dataContext = dlg.DataContext as ConnectionManagerViewModel;
                if (dataContext != null)
                {
                    // OK with no connection selected, or with one that has no parameters, shows an
                    // error and leaves any earlier bus untouched.
                    if (dataContext.SelectedConnection == null || dataContext.SelectedConnection.Parameter == null)
                    {
                        MessageBox.Show("Please select connector parameter", "Error", MessageBoxButton.OK, MessageBoxImage.Hand,
                            MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    }
                    else
                    {
                        try
                        {
                            // A bus opened before is closed first.
                            var connectorParameters = dataContext.SelectedConnection.Parameter;
                            // Dispose runs before the new Bus is assigned, so the handlers come
                            // off the old bus while _bus still refers to it.
                            Dispose();
                            // _bus is assigned before Connect. If Connect throws, _bus already
                            // refers to the new bus with no handlers attached, and the catch only
                            // appends the message.
                            _bus = new Bus(connectorParameters);
                            _bus.Connect();
                            
                            // The handlers are attached only after Connect returns. Dispose
                            // removes exactly these two.
                            _bus.GroupValueReceived += BusOnGroupValueReceived;
                            _bus.StateChanged += BusOnStateChanged;

                            // Uses the same pattern of old text, space, text, space and carriage
                            // return as lines loaded from a file.
                            ResultText = String.Format("{0} {1} {2}", ResultText, "Bus successfully initialized", "\r");

                            _mainWindow.gridComControl.Visibility = System.Windows.Visibility.Visible;
                            
                        }
                        catch (Exception exception)
                        {
                            ResultText += string.Format("Message: {0} ", exception.Message) + "\r";
                        }
                    }
                }
            }
        }

        // Bus group value received event handler
        private void BusOnGroupValueReceived(GroupValueEventArgs groupValueEventArgs)
        {
            // Bus events may be raised off the UI thread. CheckAccess is true only on the window's
            // Dispatcher thread, where the text box may be changed.
            if (_mainWindow.Dispatcher.CheckAccess())
            {
                // Null arguments are dropped, and this check runs only once the call is on the UI
                // thread.
                if (groupValueEventArgs != null)
                {
                    // Event lines end with Environment.NewLine, while command results end with
                    // "\r".
                    ResultText += string.Format("Address {0}, IndividualAddress {1}, TelegramPriority {2}, Value {3}", groupValueEventArgs.Address,
                        groupValueEventArgs.IndividualAddress, groupValueEventArgs.TelegramPriority, groupValueEventArgs.Value) + Environment.NewLine;
                }
            }
            else
            {
                // Posts the same handler with the same arguments to the UI thread, where
                // CheckAccess then passes. BeginInvoke does not wait, so the thread raising the
                // event is not blocked.
                _mainWindow.Dispatcher.BeginInvoke(
                    new Action<GroupValueEventArgs>(BusOnGroupValueReceived), groupValueEventArgs);
            }
        }

        // Bus state changed event handler
        private void BusOnStateChanged(BusConnectionStatus busConnectionStatus)
        {
            // Same marshalling as the group value handler. Each state change becomes one line on
            // the UI thread.
            if (_mainWindow.Dispatcher.CheckAccess())
            {
                ResultText += string.Format("Connection state: {0}{1}", busConnectionStatus,
                        Environment.NewLine);
            }
            else
            {
                _mainWindow.Dispatcher.BeginInvoke(
                    new Action<BusConnectionStatus>(BusOnStateChanged), busConnectionStatus);
            }
        }

        // Message Box for not open bus
        private void ShowMessageBoxWhenBusIsNotConnected()
        {
            // Shown by every bus command that finds _bus null. DefaultDesktopOnly shows the box on
            // the default desktop without an owner window.
            MessageBox.Show("Please select the entry 'Open' first", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation,
                MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }

        // Disposing is delegated to the MainWindow
        public void Dispose()
        {
            // Only the handlers that OpenBusExecuted attached are removed here. The window's
            // localDispose removes its own, then disconnects and releases the bus.
            if (_bus != null)
            {
                // Removes the same method groups that OpenBusExecuted added, so these removals
                // match those subscriptions.
                _bus.GroupValueReceived -= BusOnGroupValueReceived;
                _bus.StateChanged -= BusOnStateChanged;
            }
            // Runs even when _bus is null, for example on the first Open, so the window's
            // localDispose is reached in that case too.
            _mainWindow.localDispose();
        }
    }
}
