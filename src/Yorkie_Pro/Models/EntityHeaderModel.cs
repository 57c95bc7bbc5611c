/*
 * Holds ReportBites, an entity index, GPS coordinates as strings and a GPS timestamp. The two
 * increment methods move the timestamp forward by a number of seconds or milliseconds, but leave
 * an unset DateTime.MinValue timestamp unchanged.
 */
using System;

namespace Yorkie_Pro.Models
{
    public class EntityHeaderModel
    {
        public int ReportBites { get; set; }
        public int EtityIndex { get; set; }
        public string GpsLat { get; set; }
        public string GpsLong { get; set; }
        public DateTime GpsDateTime { get; set; }

        public void IncrementSeconds(double sec)
        {
            if (GpsDateTime != DateTime.MinValue)
                GpsDateTime = GpsDateTime.AddSeconds(sec);
        }
        public void IncrementMillSeconds(double milSec)
        {
            if (GpsDateTime != DateTime.MinValue)
                GpsDateTime = GpsDateTime.AddMilliseconds(milSec);
        }
    }
}
