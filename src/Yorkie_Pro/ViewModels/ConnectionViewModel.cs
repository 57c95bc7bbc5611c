/*
 * Drives the serial connection screen: it lists serial ports, opens the chosen one through
 * ProductCommands, reads the device information and copies it into the DeviceModel. Choosing a
 * value for SelectedComPort is what starts Connect, while Disconnect clears the selection through
 * its field so that no new attempt follows. A five-second DispatcherTimer keeps asking WPF to
 * re-query commands. Each query of the view button's CanExecute copies its answer into
 * IsButtonEnabled and, while not connected, rebuilds the port list. The view button hides this
 * view once an open device has a serial number, and closing shuts down the application.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Windows;
using System.Reflection;
using Yorkie_Pro.Services;
using Yorkie_Pro.Models;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace Yorkie_Pro.ViewModels
{
    public class ConnectionViewModel : ViewModelBase
    {
        private string _comPort;
        private string _serialNumber;
        private string _deviceFirmwareVersion;
        private string _status;
        private string _errorMessage;
        private bool _isButtonEnabled;
        private bool _isConnected;
        private ObservableCollection<string> _listOfAvailablePorts;
        private bool _isViewVisable = true;
        private string _appVersion;
        private string _selectedComPort;
        /// <summary>
        /// Port and command channel taken from ProductCommands.Instance; every open, close and
        /// device query in this class goes through it.
        /// </summary>
        private ProductCommands _productCommands;
        /// <summary>
        /// Device record from DeviceModel.Instance; Connect writes into this object field by field
        /// instead of replacing it.
        /// </summary>
        private DeviceModel _device;
        /// <summary>
        /// Started in the constructor with a five-second interval; nothing in this class stops it.
        /// </summary>
        public DispatcherTimer dispatcherTimer;

        public DeviceModel Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }
        public string ComPort
        {
            get { return _comPort; }
            set
            {
                _comPort = value;
                OnPropertyChanged(nameof(ComPort));
            }
        }
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }
        public string DeviceFirmwareVersion
        {
            get { return _deviceFirmwareVersion; }
            set
            {
                _deviceFirmwareVersion = value;
                OnPropertyChanged(nameof(DeviceFirmwareVersion));
            }
        }
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }
        public bool IsViewVisable
        {
            get
            {
                return _isViewVisable;
            }
            set
            {
                _isViewVisable = value;
                OnPropertyChanged(nameof(IsViewVisable));
            }
        }
        public bool IsButtonEnabled
        {
            get
            {
                return _isButtonEnabled;
            }
            set
            {
                _isButtonEnabled = value;
                OnPropertyChanged(nameof(IsButtonEnabled));
            }
        }
        public ObservableCollection<string> ListOfAvailablePorts
        {
            get
            {
                return _listOfAvailablePorts;
            }
            set
            {
                _listOfAvailablePorts = value;
                OnPropertyChanged(nameof(ListOfAvailablePorts));
            }
        }
        public string AppVersion
        {
            get
            {
                return _appVersion;
            }
            set
            {
                _appVersion = value;
                OnPropertyChanged(nameof(AppVersion));
            }
        }
        public string SelectedComPort
        {
            get
            {
                return _selectedComPort;
            }
            set
            {

                // Only a real change starts a connection attempt, so choosing the same port again
                // does nothing. Connect runs before the change is announced, so bindings see the
                // new port together with the status and error it produced.
                if (_selectedComPort != value)
                {
                    _selectedComPort = value;
                    SelectCommandHandler();
                    OnPropertyChanged(nameof(SelectedComPort));
                }
            }
        }
        public ICommand RefreshComPortList
        {
            get;
        }
        public ICommand ViewButtonCommand
        {
            get;
        }
        public ICommand CloseWindowCommand
        {
            get;
        }
        public ConnectionViewModel()
        {
            _productCommands = ProductCommands.Instance;
            Device = DeviceModel.Instance;
            // GetAppVersion writes the backing field without raising a change, which works because
            // it runs here, before any binding can have read AppVersion.
            GetAppVersion();
            GetComPorts();

            RefreshComPortList = new ViewModelCommand(RefreshComPorts);
            CloseWindowCommand = new ViewModelCommand(CloseWindow);
            // Only the view button gets a CanExecute check.
            ViewButtonCommand = new ViewModelCommand(ExecuteViewButtonCommand, CanExecuteViewButtonCommand);


            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // TimeSpan(0, 0, 5) is hours, minutes, seconds, so the timer ticks every five seconds.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The tick runs on the UI thread, whose dispatcher carries out the requery.
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// True only when the port is open and Status holds exactly "Connected", the text Connect
        /// sets after a successful device read. Besides answering, it sets IsButtonEnabled to match
        /// and, when not ready, rebuilds the port list, so while disconnected the list is refreshed
        /// on each requery.
        /// </summary>
        private bool CanExecuteViewButtonCommand(object obj)
        {
            bool validToConnect;

            if (_productCommands.IsOpen && Status == "Connected")
            {
                validToConnect = true;
                IsButtonEnabled = true;
            }
            else
            {
                validToConnect = false;
                IsButtonEnabled = false;
                GetComPorts();
            }
            return validToConnect;
        }
        private void ExecuteViewButtonCommand(object obj)
        {
            // Leaving this view needs the port still open and a serial number in the shared
            // Device; otherwise the connection is torn down and an error is shown.
            if (_productCommands.IsOpen && !string.IsNullOrEmpty(Device.SerialNumber))
            {
                IsViewVisable = false;
            }
            else
            {
                IsButtonEnabled = false;
                Disconnect();
                ErrorMessage = "Failed to load Main Page: Connection Issues";
            }

        }
        private void GetComPorts()
        {
            string[] ports = SerialPort.GetPortNames();
            // COM1 is dropped: ports COM1, COM3 and COM4 give a list of COM3 and COM4. A new
            // collection is assigned each time, which raises the ListOfAvailablePorts change.
            ListOfAvailablePorts = new ObservableCollection<string>(ports.Where(item => !item.Equals("COM1")));
        }

        private void RefreshComPorts(object obj)
        {
            // Disconnect sets Status to "Disconnected"; the blank assignments after it clear that
            // and any error, so the screen starts empty.
            Disconnect();
            Status = "";
            ErrorMessage = "";
            // The old collection is emptied before GetComPorts swaps in a new one, so anything
            // still holding the old collection sees it empty too.
            ListOfAvailablePorts.Clear();
            GetComPorts();
        }
        private void CloseWindow(object obj)
        {
            // The port is closed before the application shuts down.
            _productCommands.Close();
            Application.Current.Shutdown();
        }
        private void GetAppVersion()
        {
            _appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        private void SelectCommandHandler()
        {
            ErrorMessage = "";
            Connect();
        }
        private void Connect()
        {
            // An open port is closed first, even when the new selection turns out to be empty.
            if (_productCommands.IsOpen)
            {
                _productCommands.Close();
            }
            if (string.IsNullOrEmpty(SelectedComPort))
            {
                ErrorMessage = "ComPort String is Empty";
                return;
            }
            // Open reports failure through its return value, and a false result from GetDeviceInfo
            // is reported as a wrong device or parsing issue; either failure ends in Disconnect
            // after its own message is set.
            if (_productCommands.Open(SelectedComPort))
            {
                ComPort = SelectedComPort;
                if (_productCommands.GetDeviceInfo(out DeviceModel device))
                {
                    DeviceFirmwareVersion = device.FimwareVersion;
                    SerialNumber = device.SerialNumber;
                    Device.SerialNumber = device.SerialNumber;
                    Device.FimwareVersion = device.FimwareVersion;
                    Device.SnapCount = device.SnapCount;
                    Device.LogCount = device.LogCount;
                    Device.LogPagesCount = device.LogPagesCount;
                    Status = "Connected";
                    IsButtonEnabled = true;
                    // Forces an immediate requery so the view button's CanExecute is checked now
                    // rather than at the next timer tick.
                    CommandManager.InvalidateRequerySuggested();
                }
                else
                {
                    ErrorMessage = "Wrong Device / Parsing Issue";
                    Disconnect();
                }
            }
            else
            {
                ErrorMessage = "Connection Issue. Check if COM Port is Correct.";
                Disconnect();
            }
        }

        /// <summary>
        /// Clears the shown device details and closes the port. The selection is cleared past its
        /// setter, so no Connect runs for the empty port.
        /// </summary>
        private void Disconnect()
        {
            SerialNumber = "";
            DeviceFirmwareVersion = "";
            IsButtonEnabled = false;
            Status = "Disconnected";
            _selectedComPort = null;
            OnPropertyChanged(nameof(SelectedComPort));
            _productCommands.Close();
        }
    }
}
