/*
 * Drives a gateway over a KNX bus from a WPF window. Once a bus is opened through the connection
 * dialog, every command is a write of a five-byte buffer to object 5, property 247, at the
 * individual address typed in phKNXaddr, and the same property is read back as status. The first
 * two status bytes enable the matching ones among the 16 short-address checkboxes, and clicks on
 * those boxes, the blink timer and the group buttons then send further writes. Long sequences run
 * on a Task worker that wraps each bus call in Dispatcher.Invoke, because the helpers read and
 * write controls, and OnProcessFinished re-enables the buttons when the task ends. The helpers
 * need _bus, which localOpenBusExecuted sets; without it they show a warning and return null.
 */
using System;
using System.Timers;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;

using System.Windows.Controls;
using Knx.Bus.Common;
using Knx.Bus.Common.Configuration;
using Knx.Falcon.Sdk;
using FalconDemo.View;
using FalconDemo.ViewModel;
using Device = Knx.Falcon.Sdk.Device;

namespace FalconDemo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so one timer is shared by every MainWindow instance. It is created disabled with
        /// AutoReset on; in this class it is started from the finally block of
        /// toggle_short_address, and it then repeats at whatever Interval was last assigned.
        /// </summary>
        public static System.Timers.Timer blinkTimer;
         /// <summary>
         /// The index equals the short address, 0 to 15. initDaliGroup fills all 16 entries, and
         /// the timer, click and status code index into them without null checks.
         /// </summary>
         public CheckBox[]boxes= new CheckBox[16];
        public MainWindow()
        {
            // Must run first, because the grids, text boxes and buttons used below and in
            // initDaliGroup are created here.
            InitializeComponent();
            gridComControl.Visibility = System.Windows.Visibility.Hidden;
            gridDaliGroup.Visibility = Visibility.Hidden;
            log4net.Config.XmlConfigurator.Configure();
            // The view model receives this window. The Closing handler below disposes that same
            // object through IDisposable when the window closes.
            DataContext = new ViewModel.MainWindowViewModel(this);
            Closing += (sender, args) => (DataContext as IDisposable).Dispose();
            // Adds the boxes to gridDaliGroup, so it depends on InitializeComponent having run;
            // the grid itself stays hidden until a status read succeeds.
            initDaliGroup();

            blinkTimer = new System.Timers.Timer();
            blinkTimer.Enabled = false;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
            // marshals all of its work to the dispatcher.
            blinkTimer.Elapsed += new ElapsedEventHandler(blinkTimer_OnTimedEvent);
            blinkTimer.AutoReset = true;
        }
        
/// <summary>
/// On each tick, command 106 is resent for every box that is both enabled and checked, so a checked
/// address keeps being repeated while the timer runs. With no such box, the tick sends nothing and
/// leaves Interval unchanged.
/// </summary>
private void blinkTimer_OnTimedEvent(object source, ElapsedEventArgs e)

{
    Byte n;
    // Only bytes 0 and 1 change in the loop. Bytes 2 to 4 stay zero for every write from this
    // handler, and the same buffer is reused for each address.
    byte[] byteCmdBuf = new byte[5];
    byteCmdBuf[0] = 0;
    byteCmdBuf[1] = 0;
    byteCmdBuf[2] = 0;
    byteCmdBuf[3] = 0;
    byteCmdBuf[4] = 0;
 // Invoke blocks the timer thread until all writes finish on the GUI thread. The boxes and
 // localDaliWriteExecuted touch WPF controls and cannot be used from the pool thread.
 this.Dispatcher.Invoke(new System.Action(() => //GUI thread
        {
            for (n = 0; n < 16; n++)
            {

                if ((boxes[n].IsEnabled == true) && (boxes[n].IsChecked == true))
                {
                    byteCmdBuf[0] = 106;
                    // The address is shifted into bits 1 to 7, so short address 5 becomes 10 and
                    // 15 becomes 30; the largest value, 30, fits in a byte.
                    byteCmdBuf[1] = (byte)(n << 1);
                    localDaliWriteExecuted(byteCmdBuf);
                    // After the first resend, ticks continue at 1000 ms. This replaces the 2000 ms
                    // that toggle_short_address sets when a box is checked.
                    blinkTimer.Interval = 1000;
                }
            }
        }));
}
        /// <summary>
        /// Creates the 16 boxes once at startup, each disabled and unchecked until
        /// update_short_addresses enables the occupied addresses.
        /// </summary>
        void initDaliGroup()
        {
            for (int i = 0; i < 16; i++)
            {
                boxes[i] = new System.Windows.Controls.CheckBox();
                boxes[i].Content = "Short adr " + Convert.ToString(i);
                boxes[i].IsEnabled = false;
                boxes[i].IsChecked = false;
                // The Click event is used rather than Checked or Unchecked, so only user clicks
                // trigger a bus command. Setting IsChecked in code, as update_short_addresses does,
                // sends nothing.
                boxes[i].Click += new RoutedEventHandler(checkBox_Click);
                // The Tag holds the short address as an int. checkBox_Click reads it back to
                // choose the target.
                boxes[i].Tag = i;
               
                // Addresses 0 to 7 fill column 1, rows 1 to 8. Addresses 8 to 15 fill column 2,
                // where i - 7 maps 8 to row 1 and 15 to row 8.
                if (i < 8)
                {
                    boxes[i].SetValue(Grid.ColumnProperty, 1);
                    boxes[i].SetValue(Grid.RowProperty, i + 1);
                    gridDaliGroup.Children.Add(boxes[i]);
                }
                else
                {
                    boxes[i].SetValue(Grid.ColumnProperty, 2);
                    boxes[i].SetValue(Grid.RowProperty, i - 7);
                    gridDaliGroup.Children.Add(boxes[i]);
                }
            }
        }

        /// <summary>
        /// Continuation for every background operation. It always re-enables the command buttons on
        /// the GUI thread, whether the task faulted or not. The message of a faulted task is added
        /// to the log.
        /// </summary>
        private void OnProcessFinished(Task task)
        {
            string exceptionMessage;
            // Task.Exception is the AggregateException that wraps the failure, so the logged text
            // is that wrapper's Message.
            if (task.Exception != null)
            {
                exceptionMessage = task.Exception.Message;
            }
            else
            {
                exceptionMessage = "Success";
            }

            // A continuation added with ContinueWith from a GUI event handler runs on a pool
            // thread, so controls and ResultText are touched only inside Invoke.
            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
            {
                if (task.Exception != null)
                {
                    ResultText = ResultText + string.Format("Message: {0} ", exceptionMessage) + "\r";
                }
                cmdControlEnable(true);
            }));
        }

        /// <summary>
        /// Editing the gateway address drops the shown connection state. The grid stays hidden
        /// until localDaliExecuted reads the status from the new address.
        /// </summary>
        private void phKNXaddr_TextChanged(object sender, TextChangedEventArgs e)
        {
            radioButtonConnected.IsChecked = false;
            txtDaliStatus.Text = "";
            gridDaliGroup.Visibility = Visibility.Hidden;
        }

        void HandleChange(object sender, RoutedEventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// It is called with false before each background sequence and each group assignment, and
        /// with true when they end. This keeps the listed buttons from starting a second sequence
        /// while one is still writing to the gateway.
        /// </summary>
        void cmdControlEnable(bool enable)
        {
            cmdConnect.IsEnabled = enable;
            cmdDeleteAll.IsEnabled = enable;
            cmdScanExisting.IsEnabled = enable;
            cmdAddressNew.IsEnabled = enable;
            cmdGroup0.IsEnabled = enable;
            cmdGroup1.IsEnabled = enable;
            cmdGroup2.IsEnabled = enable;
            cmdGroup3.IsEnabled = enable;
            cmdBroadcastOn.IsEnabled = enable;
            cmdBroadcastOff.IsEnabled = enable;
            cmdGr0On.IsEnabled = enable;
            cmdGr0Off.IsEnabled = enable;
            cmdGr1On.IsEnabled = enable;
            cmdGr1Off.IsEnabled = enable;
            cmdGr2On.IsEnabled = enable;
            cmdGr2Off.IsEnabled = enable;
            cmdGr3On.IsEnabled = enable;
            cmdGr3Off.IsEnabled = enable;
        }
        /// <summary>
        /// Bit i of least enables box i, and bit i of most enables box 8 + i. For example, least =
        /// 0x05 and most = 0x80 enable boxes 0, 2 and 15 and disable the rest. Every box is
        /// unchecked and its label reset, which drops any " G:" suffix added by cmdAssignToGroup.
        /// Calling it with (0, 0), as the click handlers do before a sequence, disables all 16
        /// boxes.
        /// </summary>
        void update_short_addresses(byte most, byte least)
        {
            int i = 0;
            for (i = 0; i < 8; i++)
            {
                if ((least & (1 << i))!= 0)
                {
                    boxes[i].IsEnabled = true;
                }
                else
                {
                    boxes[i].IsEnabled = false;
                }
               
                // Setting IsChecked from code raises no Click, so clearing the boxes sends no off
                // command.
                boxes[i].IsChecked = false;
                boxes[i].Content = "Short adr " + Convert.ToString(i);
            }
            for (i = 8; i < 16; i++)
            {
                if ((most & (1 << (i - 8)))  != 0)
                {
                    boxes[i].IsEnabled = true;
                }
                else
                {
                    boxes[i].IsEnabled = false;
                }
               
                boxes[i].IsChecked = false;
                boxes[i].Content = "Short adr " + Convert.ToString(i);
            }


        }
        /// <summary>
        /// Returns true if any box is checked, whether enabled or not, and false when none is
        /// checked.
        /// </summary>
        bool check_short_address()
        {
            Byte n;
            bool bCheck = false;
            for (n = 0; n < 16; n++)
            {
               
            if (boxes[n].IsChecked == true)
                    bCheck = true;
            }
            return bCheck;
        }
        /// <summary>
        /// A checked and enabled box sends command 106 for that address and sets the repeat
        /// interval to 2000 ms. An unchecked but enabled box stops the timer and sends two writes
        /// on target 0: first min level + 5, then min level after a one-second pause. The timer is
        /// then restarted, also when the min level is not a byte; that error is logged.
        /// </summary>
        void toggle_short_address(int nShortAdr)
        {
            byte[] byteCmdBuf = new byte[5];
           
            byteCmdBuf[0] = 0;
            byteCmdBuf[1] = 0;
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            // When reached from checkBox_Click, IsChecked already holds the state after the click,
            // so a box that was just ticked takes this branch.
            if ((boxes[nShortAdr].IsChecked == true) && (boxes[nShortAdr].IsEnabled == true))
            {
                
                byteCmdBuf[0] = 106;
                // Uses the same address shift as the timer handler, for example address 7 becomes
                // 14.
                byteCmdBuf[1] = (byte)(nShortAdr << 1);
                localDaliWriteExecuted(byteCmdBuf);
                blinkTimer.Interval = 2000;
            }
            else
            {
                if (boxes[nShortAdr].IsEnabled == true)
                {
                    // The timer is stopped for the two writes and restarted in finally with a 2500
                    // ms interval, so the next resend of the checked addresses comes 2.5 s after
                    // the off writes.
                    blinkTimer.Stop();
                    blinkTimer.Interval = 2500;
                    byteCmdBuf[0] = 0;
                    try
                    {
                        byteCmdBuf[1] = Convert.ToByte(txtMinLevel.Text);
                        byteCmdBuf[1] += 5;
                        localDaliWriteExecuted(byteCmdBuf);
                        // checkBox_Click runs on the GUI thread, so the window does not respond
                        // during this one-second pause.
                        System.Threading.Thread.Sleep(1000);

                        // The level is converted again rather than reduced by 5; with a min level
                        // of 20, the two writes carry 25 and then 20.
                        byteCmdBuf[1] = Convert.ToByte(txtMinLevel.Text);
                        localDaliWriteExecuted(byteCmdBuf);
                    }
                    catch (Exception ex)
                    {
                        ResultText = ResultText + string.Format("Message: {0} ", ex.Message) + "\r";
                    }
                    finally
                    {
                        blinkTimer.Start();
                    }
                }

            }

        }
        /// <summary>
        /// Clears the boxes and disables the buttons on the GUI thread before the worker starts;
        /// OnProcessFinished turns the buttons back on.
        /// </summary>
        private void cmdDeleteAllShort_Click(object sender, RoutedEventArgs e)
         {
              cmdControlEnable(false);
              update_short_addresses(0,0);
             // cmdDeleteAllShort runs on a pool thread. Each bus call inside it is wrapped in
             // Dispatcher.Invoke because the helpers read phKNXaddr and write ResultText.
             Task task = Task.Factory.StartNew(cmdDeleteAllShort);
             task.ContinueWith(OnProcessFinished);

         }



        /// <summary>
        /// The sequence is: target 0 at level 5, then level 0 after 800 ms; command 103 with value
        /// 1 twice, 2 s apart; command 101 with value 0 twice, 3 s apart; then two status reads and
        /// a refresh of the boxes. Sleeps outside Invoke hold only the worker, but sleeps inside
        /// Invoke hold the GUI thread.
        /// </summary>
        void cmdDeleteAllShort()
        {
            byte[] byteCmdBuf = new byte[5];
            byte[] byteRespondBuf = new byte[5];
           

            byteCmdBuf[0] = 0;
            byteCmdBuf[1] = 0;
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            // localDaliWriteExecuted logs its own write failures and returns null rather than
            // throwing, so this catch does not see ordinary bus errors.
            try
            {
                byteCmdBuf[0] = 0;
                byteCmdBuf[1] = 0;
           this.Dispatcher.Invoke(new System.Action(() => //GUI thread
              {
                  byteCmdBuf[1] += 5;
                   // On success the helper returns outBytes itself, so byteRespondBuf becomes the
                   // same array as byteCmdBuf rather than device data.
                   byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
                    System.Threading.Thread.Sleep(800);
                   byteCmdBuf[1] = 0;
                      byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
                   
              }));
         }
            catch
            {
                 this.Dispatcher.Invoke(new System.Action(() => //GUI thread
              {
            ResultText = ResultText + string.Format("Message: Couldn't control broadcast") + "\r";
                 }));
            }
           


            // The later steps run whether or not the first writes succeeded; each helper call logs
            // its own failure and the sequence goes on.
            byteCmdBuf[0] = 103;
            byteCmdBuf[1] = 1;
            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
              {
               byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
              }));
            System.Threading.Thread.Sleep(2000);


            byteCmdBuf[0] = 103;
            byteCmdBuf[1] = 1;
             this.Dispatcher.Invoke(new System.Action(() => //GUI thread
              {
                   byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
               }));
            System.Threading.Thread.Sleep(2000);

            byteCmdBuf[0] = 101;
            byteCmdBuf[1] = 0;
             this.Dispatcher.Invoke(new System.Action(() => //GUI thread
              {
                  byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
                }));
            System.Threading.Thread.Sleep(3000);
            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
              {
                 byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
            }));

            // The status is read twice, one second apart, and only the second result is used. If
            // that read fails, byteRespondBuf is null and the indexing throws; the catch below
            // then logs the error without status bytes.
            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
            {
                // The status read reuses byteCmdBuf; localDaliReadExecuted only tests that
                // argument for null and ignores its contents.
                byteRespondBuf = localDaliReadExecuted(byteCmdBuf);
                System.Threading.Thread.Sleep(1000);
                byteRespondBuf = localDaliReadExecuted(byteCmdBuf);
                try
                {
                    update_short_addresses(byteRespondBuf[0], byteRespondBuf[1]);
                }
                catch
                {
                    string strVal;
                    strVal = byteRespondBuf?[0].ToString() + " : " + byteRespondBuf?[1].ToString();
                    ResultText = ResultText + string.Format("Message: Response Error from Dali Interface " + strVal) + "\r";

                }
            }));

        }


        /// <summary>
        /// Follows the same pattern as the other sequence buttons: boxes cleared and buttons
        /// disabled here, then re-enabled by OnProcessFinished.
        /// </summary>
        private void cmdAddressNewEvg_Click(object sender, RoutedEventArgs e)
        {
            cmdControlEnable(false);
            update_short_addresses(0, 0);

            Task task = Task.Factory.StartNew(cmdAddressNewEvg);
            task.ContinueWith(OnProcessFinished);

        }

       /// <summary>
       /// Writes target 0 at level 0, sends command 102, then polls property 242 of object 5 until
       /// the first reply byte falls below 0x80 after having been at or above it. It then sends
       /// command 101 and rebuilds the boxes from a single status read.
       /// </summary>
       void cmdAddressNewEvg()
        {
            byte[] byteCmdBuf = new byte[5];
            byte[] byteRespondBuf = new byte[5];
            // The Invoke below replaces this value before any use.
            int nTime_out = 21;
            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
            {
                // The value is read on the GUI thread because the worker cannot touch txtTimeOut.
                // Text that is not numeric throws here and faults the task. OnProcessFinished
                // logs the message and re-enables the buttons.
                nTime_out = Convert.ToInt32(txtTimeOut.Text);
            }));
            // Byte 0 is set to 101 here but replaced with 0 before the first write, so that write
            // goes to target 0 at level 0.
            byteCmdBuf[0] = 101;
            byteCmdBuf[1] = 0;
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            try
            {
                byteCmdBuf[0] = 0;
                byteCmdBuf[1] = 0;
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                    byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
                }));
            }
            catch
            {
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                    ResultText = ResultText + string.Format("Message: Couldn't control broadcast") + "\r";
                }));
            }
            System.Threading.Thread.Sleep(400);


            // Command 102 is sent 400 ms after the level write, and polling begins 2 s after it.
            byteCmdBuf[0] = 102;
            byteCmdBuf[1] = 0;
            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
            {
                byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
            }));
            System.Threading.Thread.Sleep(2000);

            bool bValidResponse = false;
            // A timeout of 0 or less skips polling entirely.
            for (int n = 0; n < (nTime_out); n++)
            {
                // localDaliReadGeneral takes these bytes as elements 1, index 1, object 5 and
                // property 242, read as PDT_GENERIC_01.
                byteCmdBuf[0] = 1;
                byteCmdBuf[1] = 1;
                byteCmdBuf[2] = 5;
                byteCmdBuf[3] = 242;
                try
                {
                    this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                    {
                        byteRespondBuf = localDaliReadGeneral(byteCmdBuf, PropertyDataType.PDT_GENERIC_01);
                    }));
                    // For example, replies 0x00, 0x81, 0x90, 0x10 give a 2 s pause after each of
                    // the two high replies and a break on the fourth read. Replies that never
                    // reach 0x80 use up all nTime_out reads with no pause between them, so a
                    // timeout of 21 means 21 back-to-back reads.
                    if (byteRespondBuf[0] >= 0x80)
                    {
                        bValidResponse = true;
                        System.Threading.Thread.Sleep(2000);
                    }
                    else
                    {
                        if (bValidResponse == true)
                            break;
                    }
                }
                catch
                {
                    // A null reply makes byteRespondBuf[0] throw, so a failed read is logged here
                    // and still counts as one pass of the loop.
                    this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                    {
                        ResultText = ResultText + string.Format("Message: Interface busy ") + "\r";
                    }));
                }
            }
            // Whether the loop ended by break or by running out of passes, command 101 follows
            // after one second.
            byteCmdBuf[0] = 101;
            byteCmdBuf[1] = 0;
            System.Threading.Thread.Sleep(1000);
            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
            {
                byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
            }));
            System.Threading.Thread.Sleep(2000);


            this.Dispatcher.Invoke(new System.Action(() => //GUI thread
            {
                // A single status read is made here, unlike the two reads in the other sequences.
                byteRespondBuf = localDaliReadExecuted(byteCmdBuf);
            }));

            // A null status response lands in the catch, which logs the error without status
            // bytes.
            try
            {
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                    update_short_addresses(byteRespondBuf[0], byteRespondBuf[1]);
                }));
            }
            catch
            {
                string responseLocal =byteRespondBuf?[0].ToString() + " : " + byteRespondBuf?[1].ToString() ;
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                ResultText = ResultText + string.Format("Message: Response Error from Dali Interface " + responseLocal) + "\r";
                }));

            }
        }
        /// <summary>
        /// Clears the boxes and disables the buttons before the scan worker starts;
        /// OnProcessFinished re-enables them.
        /// </summary>
        private void cmdScanExisting_Click(object sender, RoutedEventArgs e)
        {
            cmdControlEnable(false);
            update_short_addresses(0, 0);

            Task task = Task.Factory.StartNew(localcmdScanExisting);
            task.ContinueWith(OnProcessFinished);

        }

        /// <summary>
        /// Sends command 101, waits 4 s, then reads the status twice 500 ms apart and keeps the
        /// second result. On success radioButtonConnected is set. Any exception rethrown by Invoke,
        /// including indexing a null reply, clears it and shows the status text.
        /// </summary>
        void localcmdScanExisting()
        {
            byte[] byteCmdBuf = new byte[5];
            byte[] byteRespondBuf = new byte[5];
            byteCmdBuf[0] = 101;
            byteCmdBuf[1] = 0;
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            try
            {
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                    byteRespondBuf = localDaliWriteExecuted(byteCmdBuf);
                    
                }));
                System.Threading.Thread.Sleep(4000);
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                byteRespondBuf = localDaliReadExecuted(byteCmdBuf);
                // This sleep is inside Invoke, so it holds the GUI thread for half a second.
                System.Threading.Thread.Sleep(500);
                byteRespondBuf = localDaliReadExecuted(byteCmdBuf);
                update_short_addresses(byteRespondBuf[0], byteRespondBuf[1]);
                radioButtonConnected.IsChecked = true;

            }));
            }
            catch
            {
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                    radioButtonConnected.IsChecked = false;
                    txtDaliStatus.Text = "Couldn't access property";
                }));
           }

        }
        /// <summary>
        /// Runs on the GUI thread and starts localcmdProgConnect on a worker; the buttons come back
        /// through OnProcessFinished.
        /// </summary>
        public void localProgConnectExecuted()
        {
            cmdControlEnable(false);
            update_short_addresses(0, 0);
            Task task = Task.Factory.StartNew(localcmdProgConnect);
            task.ContinueWith(OnProcessFinished);
        }
        /// <summary>
        /// Unlike localcmdScanExisting, no command is written before the reads. It waits 1 s, reads
        /// the status twice 500 ms apart and refreshes the boxes from the second reply.
        /// </summary>
        void localcmdProgConnect()
        {
            byte[] byteCmdBuf = new byte[5];
            byte[] byteRespondBuf = new byte[5];
            byteCmdBuf[0] = 101;
            byteCmdBuf[1] = 0;
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            try
            {
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
               FalconDemo.View.DeviceAddress deviceAddressWindow = new DeviceAddress();
                deviceAddressWindow.DataContext = new DeviceAddressViewModel();
                var addrVM = deviceAddressWindow.DataContext as DeviceAddressViewModel;
                deviceAddressWindow.Close();
                addrVM.ConnectionMode = ConnectionModes.DeviceManagement;

                }));

                System.Threading.Thread.Sleep(1000);
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
                {
                byteRespondBuf = localDaliReadExecuted(byteCmdBuf);
                System.Threading.Thread.Sleep(500);
                byteRespondBuf = localDaliReadExecuted(byteCmdBuf);
                update_short_addresses(byteRespondBuf[0], byteRespondBuf[1]);
                radioButtonConnected.IsChecked = true;

             }));
            }
            catch
            {
                this.Dispatcher.Invoke(new System.Action(() => //GUI thread
             {
                radioButtonConnected.IsChecked = false;
                txtDaliStatus.Text = "Couldn't access property";
             }));

            }
        }
        /// <summary>
        /// Reads the gateway status property (object 5, property 247, PDT_GENERIC_05) at the
        /// address typed in phKNXaddr. The ballast grid is shown only after a successful read. The
        /// first two status bytes give the occupied short addresses, as decoded in
        /// update_short_addresses.
        /// </summary>
        public void localDaliExecuted()
        {
         
            txtDaliStatus.Text = "";
            gridDaliGroup.Visibility = Visibility.Hidden ;
            radioButtonConnected.IsChecked = false;

            // Without an open bus only a warning box is shown; the status fields cleared above
            // stay empty and the grid stays hidden.
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                // The DeviceAddress window is created only to obtain a fresh view model and is
                // closed at once without being shown. The same pattern builds the read and write
                // view models here and in each helper.
                FalconDemo.View.DeviceAddress deviceAddressWindow = new DeviceAddress();
                deviceAddressWindow.DataContext = new DeviceAddressViewModel();
                var addrVM = deviceAddressWindow.DataContext as DeviceAddressViewModel;
                deviceAddressWindow.Close();
                addrVM.ConnectionMode = ConnectionModes.DeviceManagement;
                try
                {
                    // The explicit cast parses the text as a KNX individual address. Any parse
                    // failure is caught and reported as a wrong format, and no bus access follows.
                    addrVM.IndividualAddress = (IndividualAddress)phKNXaddr.Text;
                }
                catch
                {
                    radioButtonConnected.IsChecked = false;
                    txtDaliStatus.Text = "Wrong addr format";
                    ResultText = ResultText + string.Format("Message: Wrong address format ") + "\r";
                    return;
                }

                if (addrVM != null)
                {
                    PropertyRead propertyReadWindow = new PropertyRead();
                    propertyReadWindow.DataContext = new PropertyReadViewModel();
                    try
                    {
                        var readVM = propertyReadWindow.DataContext as PropertyReadViewModel;
                        propertyReadWindow.Close();
                        readVM.Elements = 1;
                        readVM.Index = 1;
                        readVM.ObjectId = 5;
                        readVM.PropertyId = 247;
                        readVM.PropertyDataType = PropertyDataType.PDT_GENERIC_05;
                        
                        if (readVM != null)
                        {
                            // A device connection is opened for this one read and released at the
                            // end of the using block; each helper call opens its own.
                            using (Device device = _bus.OpenDevice(addrVM.IndividualAddress, addrVM.ConnectionMode))
                            {

                                byte[] bStatus = device.ReadProperty(readVM.ObjectId, readVM.PropertyId, readVM.PropertyDataType, readVM.Index,
                                                                                             readVM.Elements);
                                // This needs a reply of at least five bytes. A shorter one throws
                                // IndexOutOfRangeException, which is caught below as "Invalid
                                // response", and the grid stays hidden.
                                txtDaliStatus.Text = bStatus[0] + " " + bStatus[1] + " " + bStatus[2] + " " + bStatus[3] + " " + bStatus[4];
                                update_short_addresses(bStatus[0], bStatus[1]);
                                radioButtonConnected.IsChecked = true;
                                gridDaliGroup.Visibility = Visibility.Visible;
                                if (bStatus != null)
                                {
                                    ResultText = ResultText + string.Format("Read: ObjectId = {0} PropertyId = {1} PropertyDataType: {2} Index: {3} Elements: {4} Data: {5}",
                                                      readVM.ObjectId, readVM.PropertyId, readVM.PropertyDataType, readVM.Index, readVM.Elements, bStatus.AsHexString()) + "\r";
                                    FalconDemo.View.PropertyDali propertyDaliEvg = new FalconDemo.View.PropertyDali();
                                    propertyDaliEvg.DataContext = new PropertyDaliViewModel();         
                                    propertyDaliEvg.Close();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        radioButtonConnected.IsChecked = false;
                        txtDaliStatus.Text = "Invalid response";
                        ResultText = ResultText + string.Format("Message: {0} ", ex.Message) + "\r";
                    }
                }
            }
        }
      /// <summary>
      /// Writes the given buffer as one element of object 5, property 247, type PDT_GENERIC_05, at
      /// the address in phKNXaddr. It returns outBytes itself on success, and null when no bus is
      /// open, the address does not parse, or the write throws. It reads and writes controls, so
      /// callers on a worker must wrap it in Invoke. For example, cmdOn_Click with a tag of 0
      /// passes {0, 255, 0, 0, 0}.
      /// </summary>
      public byte[] localDaliWriteExecuted(byte[] outBytes)
        {
            byte[] response = null;
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                FalconDemo.View.DeviceAddress deviceAddressWindow = new DeviceAddress();
                deviceAddressWindow.DataContext = new DeviceAddressViewModel();
                var addrVM = deviceAddressWindow.DataContext as DeviceAddressViewModel;
                deviceAddressWindow.Close();
                addrVM.ConnectionMode = ConnectionModes.DeviceManagement;
                try
                {
                    addrVM.IndividualAddress = (IndividualAddress)phKNXaddr.Text;
                }
                catch
                {
                    radioButtonConnected.IsChecked = false;
                    txtDaliStatus.Text = "Wrong addr format";
                    ResultText = ResultText + string.Format("Message: Wrong address format ") + "\r";
                    return response;
                }
               
                if (addrVM != null)
                {
                    PropertyWrite propertyWriteWindow = new PropertyWrite();
                    propertyWriteWindow.DataContext = new PropertyWriteViewModel();
                    try
                    {
                        
                        var writeVM = propertyWriteWindow.DataContext as PropertyWriteViewModel;
                        propertyWriteWindow.Close();
                        writeVM.Elements = 1;
                        writeVM.Index = 1;
                        writeVM.ObjectId = 5;
                        writeVM.PropertyId = 247;
                        writeVM.PropertyDataType = PropertyDataType.PDT_GENERIC_05;
                 
                        if (writeVM != null)
                        {
                            using (Device device = _bus.OpenDevice(addrVM.IndividualAddress, addrVM.ConnectionMode))
                            {
                                // writeVM.Verify keeps the view model's own default; nothing here
                                // sets it.
                                device.WriteProperty(writeVM.ObjectId, writeVM.PropertyId, writeVM.PropertyDataType, writeVM.Index,
                                                                                         writeVM.Elements, outBytes, writeVM.Verify);
                                ResultText = ResultText + string.Format("Write: ObjectId = {0} PropertyId = {1} PropertyDataType: {2} Index: {3} Elements: {4} Data: {5}",
                                                  writeVM.ObjectId, writeVM.PropertyId, writeVM.PropertyDataType, writeVM.Index, writeVM.Elements, outBytes.AsHexString()) + "\r";
                                // The log line follows the write, so a logged Write line means
                                // WriteProperty returned without throwing.
                                response = outBytes;
                                return response;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ResultText = ResultText + string.Format("Message: {0} ", ex.Message) + "\r";
                        return response;
                    }
                }
            }
            return response;
        }


        /// <summary>
        /// Reads the same property the write helper targets, with fixed parameters. outBytes is
        /// only checked for null; when it is not null, five reply bytes are shown and a Read line
        /// is logged. It returns the raw reply, or null when there is no bus, the address is bad or
        /// the read throws. If the reply is shorter than five bytes, the display step throws and
        /// the reply is still returned alongside "Invalid response".
        /// </summary>
        public byte[] localDaliReadExecuted(byte[] outBytes)
        {
            byte[] response = null;
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                FalconDemo.View.DeviceAddress deviceAddressWindow = new DeviceAddress();
                deviceAddressWindow.DataContext = new DeviceAddressViewModel();
                var addrVM = deviceAddressWindow.DataContext as DeviceAddressViewModel;
                deviceAddressWindow.Close();
                addrVM.ConnectionMode = ConnectionModes.DeviceManagement;
                try
                {
                    addrVM.IndividualAddress = (IndividualAddress)phKNXaddr.Text;
                }
                catch
                {
                    radioButtonConnected.IsChecked = false;
                    txtDaliStatus.Text = "Wrong addr format";
                    ResultText = ResultText + string.Format("Message: Wrong address format ") + "\r";
                    return response;
                }

                if (addrVM != null)
                {
                    PropertyRead propertyReadWindow = new PropertyRead();
                    propertyReadWindow.DataContext = new PropertyReadViewModel();
                    try
                    {
                        var readVM = propertyReadWindow.DataContext as PropertyReadViewModel;
                        propertyReadWindow.Close();
                        readVM.Elements = 1;
                        readVM.Index = 1;
                        readVM.ObjectId = 5;
                        readVM.PropertyId = 247;
                        readVM.PropertyDataType = PropertyDataType.PDT_GENERIC_05;

                        if (readVM != null)
                        {
                            using (Device device = _bus.OpenDevice(addrVM.IndividualAddress, addrVM.ConnectionMode))
                            {
                                response = device.ReadProperty(readVM.ObjectId, readVM.PropertyId, readVM.PropertyDataType, readVM.Index,
                                                                                             readVM.Elements);
                                if (outBytes != null)
                                {
                                    txtDaliStatus.Text = response[0] + " " + response[1] + " " + response[2] + " " + response[3] + " " + response[4];
                                    radioButtonConnected.IsChecked = true;
                                    ResultText = ResultText + string.Format("Read: ObjectId = {0} PropertyId = {1} PropertyDataType: {2} Index: {3} Elements: {4} Data: {5}",
                                                      readVM.ObjectId, readVM.PropertyId, readVM.PropertyDataType, readVM.Index, readVM.Elements, response.AsHexString()) + "\r";
                                }
                              
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        radioButtonConnected.IsChecked = false;
                        txtDaliStatus.Text = "Invalid response";
                        ResultText = ResultText + string.Format("Message: {0} ", ex.Message) + "\r";
                        return response;
                    }
                }
            }
            return response;
        }
        /// <summary>
        /// The first four bytes of outBytes select elements, index, object and property; byte 4 is
        /// ignored, and the data type comes from pDataType. For property 247 the reply goes to the
        /// status text without logging; any other property is logged as hex. For example, {1, 1, 5,
        /// 242} from cmdAddressNewEvg reads one element at index 1 of property 242 on object 5.
        /// </summary>
        public byte[] localDaliReadGeneral(byte[] outBytes, PropertyDataType pDataType)
        {
            byte[] response = null;
            if (_bus == null)
            {
                ShowMessageBoxWhenBusIsNotConnected();
            }
            else
            {
                FalconDemo.View.DeviceAddress deviceAddressWindow = new DeviceAddress();
                deviceAddressWindow.DataContext = new DeviceAddressViewModel();
                var addrVM = deviceAddressWindow.DataContext as DeviceAddressViewModel;
                deviceAddressWindow.Close();
                addrVM.ConnectionMode = ConnectionModes.DeviceManagement;
                try
                {
                    addrVM.IndividualAddress = (IndividualAddress)phKNXaddr.Text;
                }
                catch
                {
                    radioButtonConnected.IsChecked = false;
                    txtDaliStatus.Text = "Wrong addr format";
                    ResultText = ResultText + string.Format("Message: Wrong address format ") + "\r";
                    return response;
                }

                if (addrVM != null)
                {
                    PropertyRead propertyReadWindow = new PropertyRead();
                    propertyReadWindow.DataContext = new PropertyReadViewModel();
                    try
                    {
                        var readVM = propertyReadWindow.DataContext as PropertyReadViewModel;
                        propertyReadWindow.Close();
                        // A null outBytes throws here and is reported through the catch below as
                        // an invalid response, with null returned.
                        readVM.Elements = outBytes[0];
                        readVM.Index = outBytes[1];
                        readVM.ObjectId = outBytes[2];
                        readVM.PropertyId = outBytes[3];
                        readVM.PropertyDataType = pDataType;
                        if (readVM != null)
                        {
                            using (Device device = _bus.OpenDevice(addrVM.IndividualAddress, addrVM.ConnectionMode))
                            {

                                response = device.ReadProperty(readVM.ObjectId, readVM.PropertyId, readVM.PropertyDataType, readVM.Index,
                                                                                             readVM.Elements);
                                if (outBytes != null)
                                {
                                    if (readVM.PropertyId == 247)
                                    {
                                        txtDaliStatus.Text = response[0] + " " + response[1] + " " + response[2] + " " + response[3] + " " + response[4];
                                        radioButtonConnected.IsChecked = true;
                                    }
                                    else
                                    {
                                        ResultText = ResultText + string.Format("Read: ObjectId = {0} PropertyId = {1} PropertyDataType: {2} Index: {3} Elements: {4} Data: {5}",
                                                          readVM.ObjectId, readVM.PropertyId, readVM.PropertyDataType, readVM.Index, readVM.Elements, response.AsHexString()) + "\r";
                                    }
                                }
                               
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        radioButtonConnected.IsChecked = false;
                        txtDaliStatus.Text = "Invalid response";
                        ResultText = ResultText + string.Format("Message: {0} ", ex.Message) + "\r";
                        return response;
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Appends directly to resultTextBox, bypassing the truncation in the ResultText setter.
        /// </summary>
        private void UpdateStatus(string status)
        {
           resultTextBox.AppendText(status );
        }

        /// <summary>
        /// Shown modally from whichever helper found _bus null; those helpers then return null.
        /// </summary>
        private void ShowMessageBoxWhenBusIsNotConnected()
        {
            MessageBox.Show("Please select the entry 'Open' first", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }
        #region properties
        // the number of characters that trigger truncation
        private const int LimitResetValue = 3000;

        /// <summary>
        /// When truncation applies, this many leading characters of the new text are dropped.
        /// </summary>
        private const int TruncatedBlockSize = 2000;

        /// <summary>
        /// Every log line in this class goes through this setter. The length check uses the current
        /// text: if it exceeds 3000 characters, the first 2000 characters of the new value are cut.
        /// For example, a current text of 3050 characters plus a 30-character line gives 3080, of
        /// which 1080 remain. Because the check looks at the old text, the new value can pass 3000
        /// once before the next set trims it.
        /// </summary>
        public string ResultText
        {
            // Both accessors use resultTextBox, so they must run on the GUI thread; this is why
            // worker code logs only inside Dispatcher.Invoke.
            get { return resultTextBox.Text; }
            set
            {
                // An unchanged value is ignored, so the caret and scroll position move only on
                // real changes.
                if (resultTextBox.Text != value)
                {
                    if (resultTextBox.Text.Length > LimitResetValue)
                    {
                        value = value.Substring(TruncatedBlockSize);
                    }
                    resultTextBox.Text = value;


                    // move cursor to the end of the buffer
                    resultTextBox.CaretIndex = resultTextBox.Text.Length;

                    resultTextBox.ScrollToEnd();
                }
            }
        }
        #endregion

        /// <summary>
        /// Shows the connection dialog modally. Only an OK result with a selected connection and
        /// parameter replaces _bus, while gridComControl becomes visible as soon as the dialog
        /// closes, whatever the result.
        /// </summary>
        public void localOpenBusExecuted()
        {
            FalconDemo.View.ConnectionManager connectionManagerWindow = new ConnectionManager();
            connectionManagerWindow.DataContext = new ConnectionManagerViewModel();
         
            connectionManagerWindow.ShowDialog();
            gridComControl.Visibility = System.Windows.Visibility.Visible;
            // DialogResult is null or false when the dialog is cancelled, and then the current
            // _bus is left as it is.
            if (connectionManagerWindow.DialogResult.HasValue &&
                connectionManagerWindow.DialogResult.Value)
            {
                
                var connectionManagerVM = connectionManagerWindow.DataContext as ConnectionManagerViewModel;

                if (connectionManagerVM != null)
                {
                    if (connectionManagerVM.SelectedConnection == null ||
                        connectionManagerVM.SelectedConnection.Parameter == null)
                    {
                        MessageBox.Show("Please select connector parameter", "Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                                        MessageBoxOptions.DefaultDesktopOnly);

                    }
                    else
                    {
                        try
                        {
                            var connectorParameter = connectionManagerVM.SelectedConnection.Parameter;

                            // Any previous _bus is disconnected and released first, with its
                            // handlers removed.
                            localDispose();
                            _bus = new Bus(connectorParameter);
                            // If Connect throws, _bus still refers to the new instance with no
                            // handlers attached, so later null checks pass and localDispose will
                            // release it.
                            _bus.Connect();

                            // Handlers are attached only after Connect returns; localDispose
                            // detaches these same two.
                            _bus.GroupValueReceived += BusOnGroupValueReceived;
                            _bus.StateChanged += BusOnStateChanged;

                            ResultText = String.Format("{0} {1} {2}", ResultText,
                                "Bus successfully initialized", "\r");
                            gridComControl.Visibility = System.Windows.Visibility.Visible;
                        }
                        catch (Exception ex)
                        {
                            ResultText = ResultText + string.Format("Message: {0} ", ex.Message) + "\r";
                        }
                    }
                 
                }

             
            }
        }

        /// <summary>
        /// Bus events arrive on a non-GUI thread and are re-posted to the dispatcher. Once they are
        /// on the GUI thread, received group values are appended to the log.
        /// </summary>
        private void BusOnGroupValueReceived(GroupValueEventArgs groupValueEventArgs)
        {
            if (Dispatcher.CheckAccess())
            {
                ResultText += string.Format("Address {0}, IndividualAddress {1}, TelegramPriority {2}, Value {3}", groupValueEventArgs.Address,
                    groupValueEventArgs.IndividualAddress, groupValueEventArgs.TelegramPriority, groupValueEventArgs.Value) + Environment.NewLine;
            }
            else //GUI thread
            {
                // BeginInvoke queues the call without waiting, so the bus thread is not held while
                // the log updates.
                Dispatcher.BeginInvoke(new Action<GroupValueEventArgs>(BusOnGroupValueReceived), groupValueEventArgs);
            }
        }

        /// <summary>
        /// Uses the same marshalling as BusOnGroupValueReceived: it writes directly on the GUI
        /// thread and re-posts itself from any other thread.
        /// </summary>
        private void BusOnStateChanged(BusConnectionStatus busConnectionStatus)
        {
            if (Dispatcher.CheckAccess())
            {
                ResultText += string.Format("Connection state: {0}{1}", busConnectionStatus, Environment.NewLine);
            }
            else //GUI thread
            {
                Dispatcher.BeginInvoke(new Action<BusConnectionStatus>(BusOnStateChanged), busConnectionStatus);
            }
        }
        private void cmdBroadcastOn_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Runs on the GUI thread and writes {tag, 255, 0, 0, 0} directly, so a Tag of "2" gives
        /// {2, 255, 0, 0, 0}. The On line is logged even when the write returned null.
        /// </summary>
        private void cmdOn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
           
            byte[] byteCmdBuf = new byte[5];

            byteCmdBuf[0] = Convert.ToByte(btn.Tag);
            byteCmdBuf[1] = 255;
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            localDaliWriteExecuted(byteCmdBuf);
            ResultText = ResultText + string.Format("On {0} ", btn.Tag) + "\r";
        }
        /// <summary>
        /// Sends the min level from txtMinLevel to the target in Tag. As in cmdOn_Click, an
        /// untagged group button yields target 0. Text that is not a byte is logged, and nothing
        /// is sent.
        /// </summary>
        private void cmdOff_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
  
            byte[] byteCmdBuf = new byte[5];

            byteCmdBuf[0] = Convert.ToByte(btn.Tag);
            try
            {
                byteCmdBuf[1] = Convert.ToByte(txtMinLevel.Text);
            }
            catch (Exception ex)
            {
                ResultText = ResultText + string.Format("Message: {0} ", ex.Message) + "\r";
                return;
            }
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            localDaliWriteExecuted(byteCmdBuf);
            ResultText = ResultText + string.Format("Off {0} ", btn.Tag) + "\r";
        }
        /// <summary>
        /// Assigns each enabled, checked box to the group in the button's Tag with command 104. The
        /// address fills the high four bits and the tag is added to the low four, so address 3 with
        /// tag 2 gives 0x32, which is 50. Assigned boxes are disabled and labelled, for example
        /// "Short adr 3 G:2", so a second click skips them until update_short_addresses resets the
        /// boxes.
        /// </summary>
        private async void cmdAssignToGroup_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            
            byte[] byteCmdBuf = new byte[5];
            byteCmdBuf[0] = 0;
            byteCmdBuf[1] = 0;
            byteCmdBuf[2] = 0;
            byteCmdBuf[3] = 0;
            byteCmdBuf[4] = 0;
            cmdControlEnable(false);
            for (byte i = 0; i < 16; i++)
            {
                if (boxes[i].IsChecked == true && (boxes[i].IsEnabled == true))
                {
                    byteCmdBuf[0] = 104;
                    byteCmdBuf[1] = (byte)(i << 4);
                    byteCmdBuf[1] += Convert.ToByte(btn.Tag);
                    localDaliWriteExecuted(byteCmdBuf);
                    // Waits one second per assigned address without blocking the GUI thread.
                    // The buttons disabled above stay disabled until the loop ends.
                    await Task.Delay(1000);
                    // The box stays checked after being disabled, but the timer and this loop both
                    // skip disabled boxes.
                    boxes[i].IsEnabled = false;
                    boxes[i].Content = boxes[i].Content + " G:" + btn.Tag;
                }
            }
            cmdControlEnable(true);
        }
        /// <summary>
        /// Acts on address 0 whatever the sender is.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
           check_short_address();
                toggle_short_address(0);
        }
        /// <summary>
        /// Toggles the clicked address and logs the new state. A disabled box sends nothing,
        /// because disabled checkboxes do not raise Click.
        /// </summary>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkBox = (CheckBox)sender;
            object tagValue = chkBox.Tag;
           
            // The int Tag is converted to a byte. WPF has already flipped IsChecked before Click
            // is raised, so toggle_short_address sees the new state.
            toggle_short_address(Convert.ToByte(chkBox.Tag));
            if (chkBox.IsChecked == false)
            {
                ResultText = ResultText + string.Format("ShortAdr {0}: Off", tagValue) + "\r";
            }
            else
            {
                ResultText = ResultText + string.Format("ShortAdr {0}: On", tagValue) + "\r";
            }
        }
        /// <summary>
        /// Hides both grids and disposes the bus without clearing _bus or detaching the handlers;
        /// localDispose, called when a new bus is opened, performs those steps.
        /// </summary>
        public void localCloseExecuted()
        {
            gridComControl.Visibility = System.Windows.Visibility.Hidden;
            gridDaliGroup.Visibility = Visibility.Hidden;
            if (_bus != null)
            {
                _bus.Dispose();
                ResultText = String.Format("{0} {1} {2}", ResultText,
                                    "Bus successfully closed", "\r");
            }
        }

        /// <summary>
        /// The order is: detach both handlers, disconnect, dispose, then set _bus to null so later
        /// calls see no bus. With _bus already null, it does nothing.
        /// </summary>
        public void localDispose()
        {
            if (_bus != null)
            {
                _bus.GroupValueReceived -= BusOnGroupValueReceived;
                _bus.StateChanged -= BusOnStateChanged;
                _bus.Disconnect();
                _bus.Dispose();
                _bus = null;
            }    
        }

        /// <summary>
        /// Null means no bus has been opened, and every bus helper checks it before use.
        /// localOpenBusExecuted assigns it and localDispose clears it.
        /// </summary>
        internal Bus _bus = null;
    }
}
