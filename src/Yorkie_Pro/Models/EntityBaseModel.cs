/*
 * Extends an entity header with selection state, mode, screen page, capture count, settings and
 * screen data, and can be built by copying an existing header.
 */
using System.Collections.Generic;

namespace Yorkie_Pro.Models
{
    public class EntityBaseModel : EntityHeaderModel
    {
        public bool IsEntitySelected { get; set; }
        public string Mode { get; set; }
        public string ScreenPage { get; set; }
        public int Captured { get; set; }
        public object[] Settings { get; set; }
        public List<BaseScDataModel> ScreenData { get; set; }
        public EntityBaseModel() { }
        /// <summary>
        /// Copies only the five header fields; the others keep their defaults, so Settings and
        /// ScreenData stay null until set.
        /// </summary>
        public EntityBaseModel(EntityHeaderModel entityHeaderModel)
        {
            this.EtityIndex = entityHeaderModel.EtityIndex;
            this.ReportBites = entityHeaderModel.ReportBites;
            this.GpsLat = entityHeaderModel.GpsLat;
            this.GpsLong = entityHeaderModel.GpsLong;
            this.GpsDateTime = entityHeaderModel.GpsDateTime;
        }
    }
}
