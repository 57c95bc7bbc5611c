/*
 * Lists logs and lets the user open one, export one to Excel or reload the list through the
 * MainViewModel. Opening a log replaces MainViewModel's current child view with an EntityViewModel
 * over that log's entries. That view is named "Entry" so that it gets the log reload command and
 * the log button. Screenshots and reloads are handled by MainViewModel.
 */
using Yorkie_Pro.Models;
using Yorkie_Pro.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ToastNotifications.Messages;

namespace Yorkie_Pro.ViewModels
{
    public class LogViewModel : ViewModelBase
    {
        private readonly List<LogModel> _logs;
        private string _logsCount;
        private LogModel _selectedLog;
        private MainViewModel _mainViewModel;
        private ViewModelBase _currentChildDataView;
        private ObservableCollection<LogModel> _logsObservable;

        public string LogsCount
        {
            get
            {
                return _logsCount;
            }
            set
            {
                _logsCount = value;
                OnPropertyChanged(nameof(LogsCount));
            }
        }
        public ObservableCollection<LogModel> Logs
        {
            get
            {
                return _logsObservable;
            }
            set
            {
                _logsObservable = value;
                OnPropertyChanged(nameof(Logs));
            }
        }

        public MainViewModel MainViewModel
        {
            get
            {
                return _mainViewModel;
            }
            set
            {
                _mainViewModel = value;
                OnPropertyChanged(nameof(MainViewModel));
            }
        }
        public ViewModelBase CurrentChildDataView
        {
            get
            {
                return _currentChildDataView;
            }
            set
            {
                _currentChildDataView = value;
                OnPropertyChanged(nameof(CurrentChildDataView));
            }
        }

        public LogModel SelectedLog
        {
            get
            {
                return _selectedLog;
            }
            set
            {
                _selectedLog = value;
                OnPropertyChanged(nameof(SelectedLog));
            }
        }
        public ICommand ExportCommand
        {
            get;
        }
        public ICommand CaptureScreenShot
        {
            get;
        }
        public ICommand RowActionCommnad
        {
            get;
        }
        public ICommand ReloadData
        {
            get;
        }
        private void SelectCommandHandler()
        {
            _mainViewModel.CurrentChildView = new EntityViewModel(_mainViewModel, SelectedLog.Entities, "Entries");
        }
        private void OpenView(object obj)
        {
            // The command parameter must be a LogModel; anything else, including null, is ignored.
            if (obj is LogModel log)
            {
                _mainViewModel.CurrentChildView = new EntityViewModel(_mainViewModel, log.Entities, "Entry");
            }
        }

        private void ExportData(object obj)
        {
            // Export needs a selected log with at least one entry, and then all of that log's
            // entries are exported, with no per-entry selection.
            if (SelectedLog != null && SelectedLog.Entities.Count > 0)
            {
                ExportToExcel export = new ExportToExcel(SelectedLog.Entities);
                export.GenerateReport();
            }
            else
            {
                _mainViewModel.Notification.ShowWarning("Please select Log to Export");
            }
        }

        public LogViewModel(MainViewModel main, List<LogModel> logs)
        {
            MainViewModel = main;
            // MainViewModel is assigned first because this command and the reload command take
            // their handlers from it.
            CaptureScreenShot = new ViewModelCommand(_mainViewModel.TakeScreenShot);
            RowActionCommnad = new ViewModelCommand(OpenView);
            ExportCommand = new ViewModelCommand(ExportData);
            _logs = logs;
            // A new collection filled from the list; LogsCount is counted once from the list here
            // and does not follow later changes.
            _logsObservable = new ObservableCollection<LogModel>(_logs);
            ReloadData = new ViewModelCommand(MainViewModel.ReloadLogData);
            LogsCount = logs.Count.ToString();
        }
    }
}
