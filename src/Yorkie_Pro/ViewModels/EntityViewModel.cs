/*
 * Shows one list of entities with selection ticks, Excel export of the ticked ones and a detail
 * pane for the selected one. The entity name given to the constructor decides which MainViewModel
 * reload command is used, the plural label and whether the log button shows. Choosing an entity
 * builds a child view model for the detail pane from that entity's mode, screen data and settings.
 * Screenshots, the log view and reloads are handed to the MainViewModel given at construction.
 */
using Yorkie_Pro.Models;
using Yorkie_Pro.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ToastNotifications.Messages;

namespace Yorkie_Pro.ViewModels
{
    public class EntityViewModel : ViewModelBase
    {
        /// <summary>
        /// The list handed in; Entities is a separate ObservableCollection filled from it, so
        /// adding to or removing from one leaves the other unchanged, though both hold the same
        /// entity objects.
        /// </summary>
        private readonly List<EntityBaseModel> _entities;
        private string _availableEntity;
        private string _entityName;
        private string _entityNamePlr;
        private MainViewModel _mainViewModel;
        private EntityBaseModel _selectedEntity;
        private ViewModelBase _currentChildDataView;
        private ObservableCollection<EntityBaseModel> _entityObservable;
        /// <summary>
        /// Read by OnCheckAllEntities to decide whether to tick or clear every entity.
        /// </summary>
        private bool isAllSelected;
        private bool isLogButtonVisable;

        public bool IsLogButtonVisable
        {
            get
            {
                return isLogButtonVisable;
            }
            set
            {
                isLogButtonVisable = value;
                OnPropertyChanged(nameof(IsLogButtonVisable));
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

        public bool IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                isAllSelected = value;
                OnPropertyChanged(nameof(IsAllSelected));
            }
        }
        public string AvailableEntity
        {
            set
            {
                _availableEntity = value;
                OnPropertyChanged(nameof(AvailableEntity));
            }
            get
            {
                return _availableEntity;
            }
        }
        public ObservableCollection<EntityBaseModel> Entities
        {
            get
            {
                return _entityObservable;
            }
            set
            {
                _entityObservable = value;
                OnPropertyChanged(nameof(Entities));
            }
        }
        public string EntityName
        {
            get
            {
                return _entityName;
            }
            set
            {
                _entityName = value;
                OnPropertyChanged(nameof(EntityName));
            }
        }

        public string EntityNamePlr
        {
            get
            {
                return _entityNamePlr;
            }
            set
            {
                _entityNamePlr = value;
                OnPropertyChanged(nameof(EntityNamePlr));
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
        public EntityBaseModel SelectedEntity
        {
            get
            {
                return _selectedEntity;
            }
            set
            {
                // A different entity rebuilds the child view before the change is announced;
                // setting the same entity again does nothing.
                if (_selectedEntity != value)
                {
                    _selectedEntity = value;
                    SelectCommandHandler();
                    OnPropertyChanged(nameof(SelectedEntity));
                }

            }
        }

        public ICommand RefreshViewCommand
        {
            get;
        }
        public ICommand TakeScreenShotViewCommand
        {
            get;
        }
        public ICommand ExportObjectsViewCommand
        {
            get;
        }
        public ICommand CaptureScreenShot
        {
            get;
        }
        public ICommand CheckAllEntitiesCommand
        {
            get;
        }
        public ICommand ExportCommand
        {
            get;
        }
        public ICommand ShowLogsViewCommand
        {
            get;
        }
        public ICommand ReloadData
        {
            get;
        }

        public EntityViewModel(MainViewModel main, List<EntityBaseModel> entities, string entityName)
        {
            MainViewModel = main;
            // MainViewModel is set first because this command and the ones below take their
            // handlers from it.
            CaptureScreenShot = new ViewModelCommand(_mainViewModel.TakeScreenShot);
            ExportCommand = new ViewModelCommand(ExportData);
            ShowLogsViewCommand = new ViewModelCommand(MainViewModel.ExecuteShowLogsViewCommand);
            EntityName = entityName;

            // Only the exact name "Entry" takes this branch: reload uses ReloadLogData, the plural
            // is "Entries" and the log button shows. Any other name uses ReloadSnapData and gets
            // an "s" added, e.g. "Scan" becomes "Scans", and the log button stays hidden.
            if (entityName == "Entry")
            {
                ReloadData = new ViewModelCommand(MainViewModel.ReloadLogData);
                EntityNamePlr = "Entries";
                IsLogButtonVisable = true;
            }
            else
            {
                ReloadData = new ViewModelCommand(MainViewModel.ReloadSnapData);
                EntityNamePlr = entityName + "s";
            }
            _entities = entities;
            // The backing field is set directly, so no Entities change is raised during
            // construction.
            _entityObservable = new ObservableCollection<EntityBaseModel>(_entities);
            // The count is shown as text and is taken once here; it does not follow later changes
            // to Entities.
            AvailableEntity = entities.Count.ToString();
            CheckAllEntitiesCommand = new ViewModelCommand(OnCheckAllEntities);
            IsAllSelected = false;
        }
        private void ExportData(object obj)
        {
            // Only ticked entities are exported; with none ticked the warning uses the plural
            // label, e.g. "Please select Entries to Export".
            List<EntityBaseModel> selectedEntities = Entities.Where(p => p.IsEntitySelected).ToList();
            if (selectedEntities.Count > 0)
            {
                ExportToExcel export = new ExportToExcel(selectedEntities);
                export.GenerateReport();
            }
            else
            {
                MainViewModel.Notification.ShowWarning("Please select " + EntityNamePlr + " to Export");
            }
        }

        private void OnCheckAllEntities(object obj)
        {
            // The current IsAllSelected value is copied onto every entity, so ticking one row
            // afterwards leaves IsAllSelected as it was.
            if (IsAllSelected)
            {
                foreach (var entity in Entities)
                {
                    entity.IsEntitySelected = true;
                }
            }
            else
            {
                foreach (var entity in Entities)
                {
                    entity.IsEntitySelected = false;
                }
            }
            // Refreshing the default view makes the list re-read every row, so the flags set in
            // the loops above show up.
            CollectionViewSource.GetDefaultView(Entities).Refresh();
        }
        private void SelectCommandHandler()
        {
            // WiFi, BT and BTLE share one child view that is given the mode. Cell, Main and FA
            // each get their own view along with the entity's Settings. Any other mode, or a
            // cleared selection, leaves the previous child view showing.
            string currMode = SelectedEntity?.Mode;
            switch (currMode)
            {
                case "WiFi":
                    CurrentChildDataView = new WiFiBlueChildDataViewModel(SelectedEntity.ScreenData, SelectedEntity.Mode);
                    break;
                case "BT":
                    CurrentChildDataView = new WiFiBlueChildDataViewModel(SelectedEntity.ScreenData, SelectedEntity.Mode);
                    break;
                case "BTLE":
                    CurrentChildDataView = new WiFiBlueChildDataViewModel(SelectedEntity.ScreenData, SelectedEntity.Mode);
                    break;
                case "Cell":
                    CurrentChildDataView = new CellChildDataViewModel(SelectedEntity.ScreenData, SelectedEntity.Settings);
                    break;
                case "Main":
                    CurrentChildDataView = new MainScreenChildDataViewModel(SelectedEntity.ScreenData, SelectedEntity.Settings);
                    break;
                case "FA":
                    CurrentChildDataView = new FreqAnaChildDataViewModel(SelectedEntity.ScreenData, SelectedEntity.Settings);
                    break;
                default:
                    break;
            }
        }
    }
}
