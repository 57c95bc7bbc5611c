/*
 * Holds one shared record of a device's serial number, firmware version, and snap and log counts.
 */
using System;

namespace Yorkie_Pro.Models
{
    public class DeviceModel
    {
        /// <summary>
        /// Lazy builds the instance on first read of Instance, thread-safely by default; the public
        /// setters let any caller overwrite it.
        /// </summary>
        private static readonly Lazy<DeviceModel> lazy = new Lazy<DeviceModel>(() => new DeviceModel());
        public static DeviceModel Instance { get { return lazy.Value; } }
        public string SerialNumber { get; set; }
        public string FimwareVersion { get; set; }
        public int SnapCount { get; set; }
        public int LogCount { get; set; }
        public int[] LogPagesCount { get; set; }

    }
}
