/*
 * Holds the rows and column header texts for a table of WiFi or Bluetooth entries. The constructor
 * picks the header labels from the mode string and wraps the given list in an ObservableCollection
 * for binding. Each property setter raises a change notification so the bound headers and grid
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Yorkie_Pro.ViewModels
{
    public class WiFiBlueChildDataViewModel : ViewModelBase
    {
        private string _idHeader;
        private string _channelHeader;

        public string IDHeader
        {
            get => _idHeader;
            set
            {
                _idHeader = value;
                OnPropertyChanged(nameof(IDHeader));
            }
        }

        public string ChannelHeader
        {
            get => _channelHeader;
            set
            {
                _channelHeader = value;
                OnPropertyChanged(nameof(ChannelHeader));
            }
        }

        private readonly List<Models.BaseScDataModel> _wifiBlueScreenData;
        private ObservableCollection<Models.BaseScDataModel> _wifiBlueScreenDataObservable;

        public ObservableCollection<Models.BaseScDataModel> WifiBlueScreenDataObservable
        {
            get => _wifiBlueScreenDataObservable;
            set
            {
                _wifiBlueScreenDataObservable = value;
                OnPropertyChanged(nameof(WifiBlueScreenDataObservable));
            }
        }

        public WiFiBlueChildDataViewModel(List<Models.BaseScDataModel> wifiBlueScreenData, string Mode)
        {
            // Only the exact strings "WiFi" and "BT" are matched, and the match is case-sensitive.
            // Any other mode leaves both headers null, so the bound column headers show blank.
            switch (Mode)
            {
                case "WiFi":
                    IDHeader = "SSID";
                    ChannelHeader = "Channel";
                    break;
                case "BT":
                    IDHeader = "ID";
                    ChannelHeader = "Type";
                    break;
            }

            _wifiBlueScreenData = wifiBlueScreenData;
            // The ObservableCollection constructor copies the list's items, so later additions to
            // or removals from the passed list do not reach the bound view.
            WifiBlueScreenDataObservable = new ObservableCollection<Models.BaseScDataModel>(_wifiBlueScreenData);
        }
    }
}
