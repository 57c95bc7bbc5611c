/*
 * Screen record with single RSSI, Frequency, Type and Threshold values, each exported by matching
 * property name.
 */
namespace Yorkie_Pro.Models
{
    public class MainScreenModel : BaseScDataModel
    {
        public int RSSI { get; set; }
        public int Frequency { get; set; }
        public string Type { get; set; }
        public int Threshold { get; set; }
    }
}
