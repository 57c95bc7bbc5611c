/*
 * Drives the main window: it holds the child view shown in the content area, downloads the
 * device's snapshots and then its logs through ProductCommands, and reports progress through
 * percentage properties and toast notifications. Construction starts LoadData, whose loaders run
 * on thread-pool tasks that fill _entities and _logs. IsDataLoading and the two completion flags
 * are shared by the loaders, the view commands and the reload handlers. A view shows a progress
 * bar until its flag is set, and reloads are refused while IsDataLoading is true. Screenshots,
 * device reloads and closing are handled here too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ToastNotifications;
using ToastNotifications.Lifetime;
using ToastNotifications.Messages;
using ToastNotifications.Position;
using Yorkie_Pro.Models;
using Yorkie_Pro.Services;
using Yorkie_Pro.Views;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Yorkie_Pro.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private ViewModelBase _currentChildView;
        /// <summary>
        /// This is a property holding an EventHandler&lt;bool&gt; delegate, not a declared event,
        /// so setting it replaces any previous handler and raises change notification.
        /// </summary>
        public EventHandler<bool> IsDeviceConnected { get { return _isDeviceConnected; } set { _isDeviceConnected = value; OnPropertyChanged(nameof(IsDeviceConnected)); } }


        // Loading state
        private bool _isDataLoading;
        /// <summary>
        /// Set to true when a snapshot load ends, whether it succeeded or failed.
        /// ExecuteShowEntityViewCommand builds the entity view only when it is true and otherwise
        /// shows the progress bar.
        /// </summary>
        private bool _isLoadingSnapShotsCompleted;
        /// <summary>
        /// The same rule for logs: ExecuteShowLogsViewCommand builds the log view only once this is
        /// true.
        /// </summary>
        private bool _isLoadingLogsCompleted;

        // Set the progrees bar in port of the screen
        private int _progressBar;
        /// <summary>
        /// The percentage actually displayed. UpdatingProgressBar copies either
        /// ProgressBarSnapPercent or ProgressBarLogPercent into it, depending on
        /// IsEntityButtonSelected.
        /// </summary>
        public int ProgressBar
        { get => _progressBar; set { _progressBar = value; OnPropertyChanged(nameof(ProgressBar)); } }
        private string _progressBarTitle;
        /// <summary>
        /// Heading for the progress bar; each view command sets it to name the download that is in
        /// progress.
        /// </summary>
        public string ProgressBarTitle
        { set { _progressBarTitle = value; OnPropertyChanged(nameof(ProgressBarTitle)); } get => _progressBarTitle; }


        private int _progressBarSnapPercent;
        /// <summary>
        /// Snapshot download progress, written from the loader's thread-pool task and reset to 0
        /// when the load ends.
        /// </summary>
        public int ProgressBarSnapPercent 
        { set { _progressBarSnapPercent = value; OnPropertyChanged(nameof(ProgressBarSnapPercent)); } get => _progressBarSnapPercent; }
        private int _progressBarLogPercent;


        // Loading Bar: True while data is being loaded
        private bool _isProgressBarVisable;
        /// <summary>
        /// True while a child view is waiting for its data. Every view command sets it, and the
        /// settings view always clears it.
        /// </summary>
        public bool IsProgressBarVisable
        { get => _isProgressBarVisable; set { _isProgressBarVisable = value; OnPropertyChanged(nameof(IsProgressBarVisable)); } }

        /// <summary>
        /// Log download progress, written from the log loader's task. Unlike the snapshot percent,
        /// it also advances for logs that failed to load.
        /// </summary>
        public int ProgressBarLogPercent
        { set { _progressBarLogPercent = value; OnPropertyChanged(nameof(ProgressBarLogPercent)); } get => _progressBarLogPercent; }

        private bool _isEntityButtonSelected;
        /// <summary>
        /// All snapshot, log, device-info and logging-disable requests go through this channel, and
        /// its IsOpen decides between reporting a disconnect and reporting a per-item error.
        /// </summary>
        private ProductCommands _productCommands;
        /// <summary>
        /// Its SnapCount, LogCount and LogPagesCount bound the load loops, and ReloadData
        /// overwrites these fields in place.
        /// </summary>
        private DeviceModel _device;
        /// <summary>
        /// Replaced with a new list at the start of every snapshot load and handed to each new
        /// EntityViewModel.
        /// </summary>
        private List<EntityBaseModel> _entities;
        /// <summary>
        /// Replaced with a new list at the start of every log load and handed to each new
        /// LogViewModel.
        /// </summary>
        private List<LogModel> _logs;
        /// <summary>
        /// Static, so every MainViewModel instance shares the tasks read and written through
        /// LoadLog and LoadSnap.
        /// </summary>
        private static Task _loadLog;
        private static Task _loadSnap;
        private Notifier _notifier;
        private bool _isLogButtonSelected;

        // Notifier
        public Notifier Notification
        {
            get { return _notifier; }
            set
            {
                _notifier = value;
                OnPropertyChanged(nameof(Notification));
            }
        }
        // device properaties

        public DeviceModel Device
        {
            get => _device;
            // Unlike the other properties, this setter raises no change notification.
            set => _device = value;
        }

        /// <summary>
        /// Replacing the child view raises change notification. The view commands create a fresh
        /// child view model each time instead of reusing one.
        /// </summary>
        public ViewModelBase CurrentChildView
        { get { return _currentChildView; } set { _currentChildView = value; OnPropertyChanged(nameof(CurrentChildView)); } }

        /*
         **********************************************************************
         * Load data                    
         ********************************************************************** 
         */
        public Task LoadLog { get => _loadLog; set { _loadLog = value; OnPropertyChanged(nameof(LoadLog)); } }
        public Task LoadSnap { get => _loadSnap; set { _loadSnap = value; OnPropertyChanged(nameof(LoadSnap)); } }
        public bool IsLoadingLogsCompleted
        {
            get { return _isLoadingLogsCompleted; }
            set
            {
                _isLoadingLogsCompleted = value;
                OnPropertyChanged(nameof(IsLoadingLogsCompleted));
            }
        }
        /*
        **********************************************************************
        * Snapshot Buttons                    
        **********************************************************************
        */
        public bool IsEntityButtonSelected
        {
            get { return _isEntityButtonSelected; }
            set { _isEntityButtonSelected = value; OnPropertyChanged(nameof(IsEntityButtonSelected)); }
        }
        /*
        **********************************************************************
        *   Log Buttons
        ********************************************************************** 
        */
        public bool IsLogButtonSelected
        {
            get { return _isLogButtonSelected; }
            set { _isLogButtonSelected = value; OnPropertyChanged(nameof(IsLogButtonSelected)); }
        }

        public bool IsLoadingSnapShotsCompleted
        {
            get { return _isLoadingSnapShotsCompleted; }
            set
            {
                _isLoadingSnapShotsCompleted = value;
                OnPropertyChanged(nameof(IsLoadingSnapShotsCompleted));
            }
        }
        /// <summary>
        /// True from the start of a load until it finishes. ReloadData, ReloadSnapData and
        /// ReloadLogData refuse to start while it is set.
        /// </summary>
        public bool IsDataLoading { get => _isDataLoading; set { _isDataLoading = value; OnPropertyChanged(nameof(IsDataLoading)); } }
        
        /*
        **********************************************************************
        * Window commands
        **********************************************************************
        */
        public ICommand CloseWindowCommand { get; }
        /// <summary>
        /// All the commands are ViewModelCommand instances with no CanExecute predicate, so they
        /// can always execute, even during a load.
        /// </summary>
        public ICommand ShowEntityViewCommand { get; }
        public ICommand ShowLogsViewCommand { get; }
        public ICommand ShowSettingsViewCommand { get; }

        /// <summary>
        /// Not assigned in this class. The notification helpers and the notifier use
        /// Application.Current.Dispatcher instead.
        /// </summary>
        public object Dispatcher { get; private set; }
        private EventHandler<bool> _isDeviceConnected;

        /*
        **********************************************************************
        * Constructor                   
        **********************************************************************
        */
        public MainViewModel()
        {
            // Both are read first because LoadData, called a few lines below, uses them
            // immediately.
            _productCommands = ProductCommands.Instance;
            _device = DeviceModel.Instance;

            // initialized commands
            // window commands
            CloseWindowCommand = new ViewModelCommand(CloseWindow);

            // Snapshot Buttons
            ShowEntityViewCommand = new ViewModelCommand(ExecuteShowEntityViewCommand);

            // Logs buttons
            ShowLogsViewCommand = new ViewModelCommand(ExecuteShowLogsViewCommand);

            // Settings button
            ShowSettingsViewCommand = new ViewModelCommand(ExecuteShowSettingsViewCommand);



            // Load data
            LoadData();
            // as default button selected
            IsEntityButtonSelected = true;
            // LoadData is async void and returns here at its first real await, after its initial
            // two-second sleep has blocked this constructor. The snapshot load may therefore still
            // be running, and the entity view shows the progress bar until
            // IsLoadingSnapShotsCompleted becomes true.
            ExecuteShowEntityViewCommand(null);

            /*
            **********************************************************************            
            * Notification  
            **********************************************************************
            */
            Notification = new Notifier(cfg =>
            {
                // Errors while configuring the notifier are reported in a message box, and
                // construction continues.
                try
                {
                    // Toasts are anchored to the first open MainView window, 10 pixels in from its
                    // bottom-right corner. FirstOrDefault yields null when no MainView is open.
                    cfg.PositionProvider = new WindowPositionProvider(
                        parentWindow: Application.Current.Windows.OfType<MainView>().FirstOrDefault(),
                        corner: Corner.BottomRight,
                        offsetX: 10,
                        offsetY: 10);

                    // Each toast lives three seconds, and at most five are kept at once.
                    cfg.LifetimeSupervisor = new TimeAndCountBasedLifetimeSupervisor(TimeSpan.FromSeconds(3), MaximumNotificationCount.FromCount(5));

                    // Toasts are raised on the application dispatcher. The helpers below post
                    // there from background threads.
                    cfg.Dispatcher = Application.Current.Dispatcher;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            });
        }
        /*
        **********************************************************************
        * Functions responsible for opening a specific child window 
        **********************************************************************
        */
        // Update the progress bar current location
        private void UpdatingProgressBar()
        {
            // Only IsEntityButtonSelected is checked, so whenever it is false the log percent is
            // shown, whichever view is current.
            if (IsEntityButtonSelected)
            {
                ProgressBar = ProgressBarSnapPercent;
            }
            else
            {
                ProgressBar = ProgressBarLogPercent;
            }
        }
        /*
        **********************************************************************
        * Child views 
        **********************************************************************
        */
        private void ExecuteShowEntityViewCommand(object obj)
        {
            try
            {
                // No entity view is built while loading is unfinished, because the loader task may
                // still be filling _entities.
                if (IsLoadingSnapShotsCompleted)
                {
                    // no Progress bar required
                    IsProgressBarVisable = false;

                    // Get the snapshot data
                    CurrentChildView = new EntityViewModel(this, _entities, "Snapshot");
                }
                else
                {

                    // The progress view gets a title, a visible bar and the snapshot percent.
                    // UpdatingProgressBar then keeps that percent, or replaces it with the log
                    // percent if the entity button is not selected.
                    ProgressBarTitle = "Snapshots Downloading Process";

                    // add Progress bar
                    IsProgressBarVisable = true;

                    // Set the progress bar to the snapshot progress
                    ProgressBar = ProgressBarSnapPercent;

                    UpdatingProgressBar();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one while constructing EntityViewModel, is shown in a
                // message box rather than thrown to the command's caller.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Public, unlike the entity and settings handlers. It does not change IsLogButtonSelected,
        /// which the log loader checks before calling it.
        /// </summary>
        public void ExecuteShowLogsViewCommand(object obj)
        {
            try
            {
                // The log view is built only once log loading has finished, from whatever _logs
                // holds at that moment.
                if (IsLoadingLogsCompleted)
                {
                    // no Progress bar required

                    IsProgressBarVisable = false;
                    // Load the logs view
                    CurrentChildView = new LogViewModel(this, _logs);
                }
                else
                {
                    // No percent is set explicitly here. UpdatingProgressBar picks one, and it
                    // shows the snapshot percent if the entity button is still selected.
                    ProgressBarTitle = "Logs Downloading Process";
                    // add Progress bar
                    IsProgressBarVisable = true;


                    UpdatingProgressBar();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        private void ExecuteShowSettingsViewCommand(object obj)
        {
            IsProgressBarVisable = false;

            // Settings need no device data, so the progress bar is hidden and the settings view is
            // shown at once, even while a load is running.
            CurrentChildView = new SettingsViewModel();
        }
        /*
        **********************************************************************
        * Load Data    
        **********************************************************************
        */
        // Load all the device snapshot
        private async Task LoadSnapData()
        {
            // Exceptions thrown inside the Task.Run body surface at the await and reach the catch
            // below. That catch still marks the load complete and shows the entity view.
            try
            {
                await Task.Run(() =>
                {
                    // These run on a thread-pool thread, so their change notifications are raised
                    // from there.
                    ProgressBarSnapPercent = 0;
                    IsLoadingSnapShotsCompleted = false;
                    IsDataLoading = true;
                    // Load entity from the device
                    _entities = new List<EntityBaseModel>();

                    // Check if there are more than 0 device snapshot
                    if (_device.SnapCount <= 0)
                    {

                        // With no snapshots, the flags are finished and the view is shown here.
                        // However, return only leaves the lambda, so the sleep and completion
                        // steps after the await still run.
                        ProgressBarSnapPercent = 0;
                        IsDataLoading = false;
                        IsLoadingSnapShotsCompleted = true;
                        IsEntityButtonSelected = true;
                        ExecuteShowEntityViewCommand(null);
                        return;
                    }
                    Thread.Sleep(2000);
                    int i = 0;
                    // Indexes run from SnapCount - 1 down to 0, so _entities holds snapshots in
                    // descending index order. Messages use the one-based number entityIndex + 1.
                    for (int entityIndex = _device.SnapCount - 1; entityIndex >= 0; entityIndex--)
                    {
                        // i counts only successful loads, so failures hold the percentage back.
                        // For example, with SnapCount 4 and two successes so far, (100 * 2) / 4
                        // gives 50. Integer division truncates, and the value stays below 100
                        // inside the loop.
                        ProgressBarSnapPercent = (100 * i) / (_device.SnapCount);
                        // Loading the new snapshot
                        UpdatingProgressBar();

                        // Success is reported only by the return value. On failure, newEntity is
                        // still read below for its Mode.
                        if (_productCommands.GetSnap(out var newEntity, entityIndex))
                        {
                            // Add the current entity to the entities list
                            _entities.Add(newEntity);
                            UpdatingProgressBar();
                            i++;
                        }
                        else
                        {
                            // A closed port ends the loop early. The completion message and the
                            // steps after the loop still run.
                            if (!_productCommands.IsOpen)
                            {
                                NotificationShowError("Device is Disconnected");
                                break;
                            }
                            // A failed snapshot in CellDF or BTFreqMeas mode is reported as not
                            // implemented, and any other failure as an error. Either way the loop
                            // continues with the next index.
                            if (newEntity.Mode == ModeCategoryModule.CellDF.ToString() || newEntity.Mode == ModeCategoryModule.BTFreqMeas.ToString())
                            {
                                NotificationShowInformation($"Snapshot {(entityIndex + 1)} not implemented");
                            }
                            else
                            {
                                NotificationShowError($"Unable to load snapshot {(entityIndex + 1)}");
                            }
                        }
                    }

                    // Shown even when the loop stopped because the device disconnected.
                    NotificationShowInformation("Snapshots Downloaded");
                    ProgressBarSnapPercent = 0;
                });
                // Runs on whichever thread resumes the method after the task, pausing two seconds
                // before the completion flags are set.
                Thread.Sleep(2000);
                IsDataLoading = false;
                IsLoadingSnapShotsCompleted = true;
                IsEntityButtonSelected = true;
                // Rebuilding the entity view now that the flag is set replaces the progress bar
                // with the loaded snapshots.
                ExecuteShowEntityViewCommand(null);

            }
            catch (Exception ex)
            {
                // A failed load is still marked complete, so the entity view is built from
                // whatever _entities holds.
                MessageBox.Show(ex.ToString());
                IsDataLoading = false;
                IsLoadingSnapShotsCompleted = true;
                ProgressBarSnapPercent = 0;
                IsEntityButtonSelected = true;
                ExecuteShowEntityViewCommand(null);
            }
        }

        // Load The device Logs
        private async Task LoadLogData()
        {
            // Unlike LoadSnapData, the try/catch sits inside the task, so errors are handled on
            // the thread-pool thread and the steps after the await run afterwards.
            await Task.Run(() =>
            {

                try
                {
                    ProgressBarLogPercent = 0;
                    IsLoadingLogsCompleted = false;
                    IsDataLoading = true;
                    // Load logs from the device
                    _logs = new List<LogModel>();

                    // Check if there are more than 0 device logs
                    if (_device.LogCount <= 0)
                    {
                        

                        // As in the snapshot path, return leaves only the lambda, so the
                        // completion steps after the await also run.
                        ProgressBarLogPercent = 0;
                        IsDataLoading = false;
                        IsLoadingLogsCompleted = true;
                        // The log view is shown only if the log button is selected, so a finished
                        // log load never switches away from another view.
                        if (IsLogButtonSelected)
                        {
                            ExecuteShowLogsViewCommand(null);
                        }
                        return;
                    }

                    int i = 0;
                    // Logs are read from LogCount - 1 down to 0. LogPagesCount must hold at least
                    // LogCount entries because it is indexed with each LogIndex; an out-of-range
                    // index ends in the catch below.
                    for (int LogIndex = _device.LogCount - 1; LogIndex >= 0; LogIndex--)
                    {
                        // Here i advances for every log, loaded or not. With LogCount 4, the
                        // values are 0, 25, 50 and 75 before the percent is reset to 0.
                        ProgressBarLogPercent = (100 * i) / (_device.LogCount);
                        UpdatingProgressBar();
                        // Each log costs at least seven seconds of fixed waiting: two before
                        // GetLog and five after. Four logs therefore take at least 28 seconds plus
                        // device time.
                        Thread.Sleep(2000);

                        // Load the log at the current index
                        if (_productCommands.GetLog(out var newLog, LogIndex, _device.LogPagesCount[LogIndex]))
                        {
                            _logs.Add(newLog);
                        }
                        else
                        {
                            // A closed port ends the loop before SetLogDisable is sent for this
                            // log. The call after the loop still sends it.
                            if (!_productCommands.IsOpen)
                            {
                                NotificationShowError("Device is Disconnected");
                                break;
                            }
                            // Only CellDF counts as not implemented for logs. A failed BTFreqMeas
                            // log, unlike a snapshot, is reported as an error.
                            if (newLog.Mode == ModeCategoryModule.CellDF.ToString())
                            {
                                NotificationShowInformation($"Log {(LogIndex + 1)} not implemented");
                            }
                            else
                            {
                                NotificationShowError($"Unable to load Log {(LogIndex + 1)}");
                            }

                            // A failed log turns device logging off at once, while a successful
                            // one relies on the five-second wait below.
                            _productCommands.SetLogDisable();
                        }
                        i++;
                        UpdatingProgressBar();
                        // wait sometime until the device log will toggle off
                        Thread.Sleep(5000);
                    }

                    // Logging is disabled once more after the whole loop, including after a
                    // disconnect break.
                    _productCommands.SetLogDisable();
                    NotificationShowInformation("Logs Downloaded");
                    ProgressBarLogPercent = 0;
                }
                catch (Exception ex)
                {
                    // The catch disables logging before reporting. If that call throws, the
                    // exception leaves the task and surfaces at the await.
                    _productCommands.SetLogDisable();
                    MessageBox.Show(ex.ToString());
                    IsDataLoading = false;
                    IsLoadingLogsCompleted = true;
                    ProgressBarLogPercent = 0;
                }

            });
            // Reached once the task completes without an escaping exception. It marks the load
            // finished even when the catch has already done so.
            IsDataLoading = false;
            IsLoadingLogsCompleted = true;
            if (IsLogButtonSelected)
            {
                ExecuteShowLogsViewCommand(null);
            }
        }
        // Sequentially Load Data
        private async void LoadData()
        {
            // Sent before the try block, so the catch below does not cover it.
            _productCommands.SetLogDisable();
            try
            {
                // Snapshots load fully before logs start, and each stage is preceded by a
                // two-second pause. This first pause blocks the caller because it runs before any
                // await.
                Thread.Sleep(2000);
                await LoadSnapData();

                Thread.Sleep(2000);
                await LoadLogData();
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return;
            }

        }

        /// <summary>
        /// Starts a short-lived foreground thread whose only job is to post the toast to the
        /// application dispatcher at Background priority, so the loaders can call this from
        /// thread-pool threads. Notification is read when the posted call runs, not when this
        /// helper is called.
        /// </summary>
        public void NotificationShowError(string message)
        {
            var t = new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = false;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { Notification.ShowError(message); }), null);
            });
            t.Start();
        }
        /// <summary>
        /// Same as NotificationShowError, but shows an information toast.
        /// </summary>
        public void NotificationShowInformation(string message)
        {
            var t = new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = false;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { Notification.ShowInformation(message); }), null);
            });
            t.Start();
        }

        /*
        **********************************************************************
        * Screen shot 
        **********************************************************************
        */

        public void TakeScreenShot(object obj)
        {
            try
            {
                // The default name stamps the current local time as day, month and year, then
                // hours, minutes and seconds. Two captures within the same second get the same
                // name.
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.FileName = "ScreenCapture-" + DateTime.Now.ToString("ddMMyyyy-HHmmss") + ".png"; // Default file name
                dialog.DefaultExt = "png"; // Default file extension
                dialog.Filter = "Png Files|*.png"; // Filter files by extension

                // Show save file dialog box
                bool? result = dialog.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    // Save Document
                    string filename = dialog.FileName;
                    // Only a confirmed dialog saves. The result of ScreenShot is ignored because
                    // ScreenShot shows its own warning on failure.
                    ScreenShot(filename);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Renders the active window into a PNG file at saveAs and reports whether that worked.
        /// Every failure becomes a warning toast and false.
        /// </summary>
        private bool ScreenShot(string saveAs)
        {
            // Single throws when no window or more than one window is active, and that ends in the
            // catch like a file error does.
            try
            {
                //get the current window
                var curWindow = Application.Current.Windows.OfType<Window>().Single(x => x.IsActive);

                //create a render bitmap and push the surface to it
                var renderBmp = new RenderTargetBitmap((int)curWindow.ActualWidth, (int)curWindow.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);

                // Renders at 96 DPI with the window's ActualWidth and ActualHeight truncated to
                // whole pixels. File.Create below replaces any existing file of that name.
                renderBmp.Render(curWindow);

                //use png encoder for our data
                var encoder = new PngBitmapEncoder();

                //push the rendered bitmap to it
                encoder.Frames.Add(BitmapFrame.Create(renderBmp));

                //create a file stream for saving image
                using (Stream outStream = File.Create(saveAs))
                {
                    //save the data to the stream
                    encoder.Save(outStream);
                }

                return true;
            }
            catch (Exception)
            {
                Notification.ShowWarning("Failed to Save ScreenShot");
                return false;
            }
        }

        /*
        **********************************************************************
        * Reloading buttons functions
        **********************************************************************
        */
        public bool ReloadData()
        {
            try
            {
                // Returns false without touching the device while a load runs, so no reload can
                // overlap a download.
                if (IsDataLoading)
                {
                    Notification.ShowWarning("Device is busy LoadingData");
                    return false;
                }

                // With the port open, fresh device info is fetched and copied field by field into
                // the existing Device object, so the next load loops over the new counts.
                if (_productCommands.IsOpen)
                {
                    if (_productCommands.GetDeviceInfo(out var tmpDevice))
                    {
                        Device.SerialNumber = tmpDevice.SerialNumber;
                        Device.FimwareVersion = tmpDevice.FimwareVersion;
                        Device.SnapCount = tmpDevice.SnapCount;
                        Device.LogCount = tmpDevice.LogCount;
                        Device.LogPagesCount = tmpDevice.LogPagesCount;

                        return true;
                    }
                    Notification.ShowError("Error Device Can't be reloaded");
                    return false;
                }

                // With the port closed, the connection is closed, a new copy of the application's
                // own assembly is started and this one shuts down. Returning false tells the
                // caller not to start loading.
                _productCommands.Close();
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }
        }
        /*
        **********************************************************************
        * Reloading SnapShot button
        **********************************************************************
        */
        public async void ReloadSnapData(object obj)
        {
            try
            {

                if (IsDataLoading)
                {
                    Notification.ShowWarning("Device is busy Loading Data");
                    return;
                }
                // A disconnected device only triggers a warning here. ReloadData then closes the
                // connection and restarts the application.
                if (!_productCommands.IsOpen)
                {
                    Notification.ShowWarning("Device is disconnected");
                }
                // The flags are set before loading, so ExecuteShowEntityViewCommand shows the
                // progress bar instead of the old snapshots, and IsDataLoading blocks other
                // reloads at once.
                if (ReloadData())
                {
                    // Update in the View 
                    IsDataLoading = true;
                    IsLoadingSnapShotsCompleted = false;
                    ExecuteShowEntityViewCommand(null);
                    // This sleep runs before the first await and blocks the calling thread for two
                    // seconds.
                    Thread.Sleep(2000);
                    await LoadSnapData();
                }
            }
            catch (Exception ex)
            {
                // On failure the load is marked finished, so later busy checks stop refusing
                // reloads.
                IsDataLoading = false;
                IsLoadingSnapShotsCompleted = true;
                MessageBox.Show(ex.ToString());
            }
        }
        /*
        **********************************************************************
        * Reloading Log button
        **********************************************************************
        */
        public async void ReloadLogData(object obj)
        {
            try
            {

                if (IsDataLoading)
                {
                    Notification.ShowWarning("Device is busy Loading Data");
                    return;
                }
                if (!_productCommands.IsOpen)
                {
                    Notification.ShowWarning("Device is disconnected");
                }
                // Same flow as ReloadSnapData, except the log view is refreshed only when the log
                // button is selected.
                if (ReloadData())
                {
                    // Update in the View 
                    IsDataLoading = true;
                    IsLoadingLogsCompleted = false;

                    if (IsLogButtonSelected)
                    {
                        ExecuteShowLogsViewCommand(null);
                    }
                    Thread.Sleep(2000);
                    await LoadLogData();
                }
            }
            catch (Exception ex)
            {
                IsDataLoading = false;
                IsLoadingLogsCompleted = true;
                MessageBox.Show(ex.ToString());
            }
        }
        /*
        **********************************************************************
        * Window commands
        **********************************************************************
        */

        // Logout -  Disconnect device first
        private void CloseWindow(object obj)
        {
            try
            {
                // Logging on the device is turned off before the connection is closed. A failure
                // here is ignored, and the connection is closed and the program shut down anyway.
                _productCommands.SetLogDisable();
            }
            catch (Exception)
            { }
            _productCommands.Close();
            Application.Current.Shutdown();
        }
    }
}
