/*
 * Describes one log: its index, page and entry counts, mode, GPS position and time, report bits
 * and the entities it contains.
 */
using System;
using System.Collections.Generic;

namespace Yorkie_Pro.Models
{
    public class LogModel
    {
        public bool IsLogSelected { get; set; }
        public int ID { get; set; }
        public int LogIndex { get; set; }
        public List<int> ReportBites { get; set; }
        public int PageCount { get; set; }
        public string Mode { get; set; }
        public string GpsLat { get; set; }
        public string GpsLong { get; set; }
        public DateTime GpsDateTime { get; set; }
        public int EntriesCount { get; set; }
        public List<EntityBaseModel> Entities { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so callers can add to ReportBites and Entities
        /// at once.
        /// </summary>
        public LogModel()
        {
            ReportBites = new List<int>();
            Entities = new List<EntityBaseModel>();
        }
    }
}
