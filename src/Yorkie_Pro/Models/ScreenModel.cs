/*
 * Defines two screen-data records extending BaseScDataModel: WiFiBluScreenModel with RSSI, MAC
 * fields and channel, and CellScreenModel with band, frequency, RSSI, threshold and watermark
 * readings.
 */
namespace Yorkie_Pro.Models
{
    public class WiFiBluScreenModel : BaseScDataModel
    {
        public int RSSI { get; set; }
        public string Mac_Add { get; set; }
        public string Mac_ID { get; set; }
        public string Channel { get; set; }
    }

    public class CellScreenModel : BaseScDataModel
    {
        public int BandNumber { get; set; }
        public int Watermark { get; set; }
        public int RSSI { get; set; }
        public int Frequency { get; set; }
        public int Threshold { get; set; }
        public int WatermarkTimer { get; set; }
    }
}
