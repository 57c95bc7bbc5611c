/*
 * Screen record with channel, frequency, scan time, AttenuationMinMax and an RSSI list; the export
 * writes RSSI[0] to RSSI[199] into consecutive columns.
 */
using System.Collections.Generic;

namespace Yorkie_Pro.Models
{
    public class FreqAnaScreenModel : BaseScDataModel
    {
        public string Type { get; set; }
        public int Channel { get; set; }
        public int Frequency { get; set; }
        public int DomainScanTime { get; set; }
        public int[] AttenuationMinMax { get; set; }
        public List<int> RSSI { get; set; }
    }
}
