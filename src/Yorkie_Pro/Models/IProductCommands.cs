/*
 * Defines the commands a product driver offers for reading device info, version, serial number,
 * snaps and logs, and for erasing stored data; each reports its outcome as a bool and hands
 * results back through out parameters.
 */
using System.Collections.Generic;

namespace Yorkie_Pro.Models
{
    public interface IProductCommands
    {
        bool GetDeviceInfo(out DeviceModel deviceModel);
        bool GetVersion(out string version);
        bool GetSerialNumber(out string serialNumber);
        bool SetLogDisable();
        bool GetSnapCount(out int snapCount);
        bool GetLogCount(out int logCount);
        bool GetLogPageCount(out int[] logPages);
        bool GetSnap(out EntityBaseModel snapModel, int snapIndex);
        bool GetSnaps(out List<EntityBaseModel> Snaps, int snapCount);
        bool GetLog(out LogModel snapModel, int snapIndex, int logPageCount);
        /// <summary>
        /// logPages takes the same int array shape that GetLogPageCount yields.
        /// </summary>
        bool GetLogs(out List<LogModel> Logs, int logCount, int[] logPages);
        bool EraseDeviceSnapData();
        bool EraseDeviceLogData();
    }
}
