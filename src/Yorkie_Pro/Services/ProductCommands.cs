/*
 * Carries out the device command set on top of SerialPortManager's framed serial link. Every
 * command follows the same order: register a waiter with SetWaitForEvent, send the command bytes
 * with SendPacket, then block in WaitForResponse until a matching reply frame arrives or the
 * timeout passes. A snapshot comes back as one pushed frame after an index command and a flag
 * command. A log download instead switches the base class into streaming mode. Each frame then
 * reaches ProcessLogData through OnDataReceived and is parsed page by page into _logModel, until
 * every page has arrived, parsing fails or the timeout timer ends the wait.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Yorkie_Pro.Models;
using Timer = System.Timers.Timer;

namespace Yorkie_Pro.Services
{
    public class ProductCommands : SerialPortManager, IProductCommands
    {
        #region Properties

        /// <summary>
        /// _locker serialises whole GetLog calls; _logPageLocker serialises the frames handled by
        /// ProcessLogData.
        /// </summary>
        private readonly object _locker = new object();
        private readonly object _logPageLocker = new object();
        /// <summary>
        /// Frames of this length or shorter are ignored as log pages.
        /// </summary>
        private readonly int _minEntityDataLength = 61;
        private DataParser _dataParser;
        private LogModel _logModel = new LogModel();
        /// <summary>
        /// Download state shared by three methods: GetLog resets it, while ProcessLogData and
        /// TimeoutElapsed set _isLogDownloaded to end GetLog's wait loop.
        /// </summary>
        private bool _isLogDownloaded = true;
        private bool _isLogHeaderSet = false;
        private int _logPageIndex = 0;
        private int _logEntryIndex = 0;
        /// <summary>
        /// Lazily created shared instance; the constructor stays public, so other instances with
        /// their own handlers can also exist.
        /// </summary>
        private static Lazy<ProductCommands> lazy = new Lazy<ProductCommands>(() => new ProductCommands());
        public static ProductCommands Instance { get { return lazy.Value; } }
        #endregion

        #region Enums
        /// <summary>
        /// Command bytes, sent as the first payload byte and matched against reply byte 0; each
        /// member's value is the computed result, e.g. GetTotalNumOfSnaps is 44. True and False are
        /// the flag payloads 1 and 0. ReadSnapData and ReadLogPageData equal the 0xFF and 0xFB
        /// codes that SerialPortManager matches in a special way.
        /// </summary>
        private enum CommandsIDs
        {
            GetVersion = 0x00 + 1,
            GetSerialNumber = 0x00 + 2,
            GetTotalNumOfSnaps = 22 * 2,
            GetTotalNumOfLogs = 23 * 2,
            GetTotalNumOfLogPgs = 43,
            SetSnapReportIndex = 39,
            SetSnapReportFlag = 19 * 2,
            GetNextLogReportIndex = 40,
            SetLogReportIndex = 21 * 2,
            SetLogReportFlag = 41,
            ClearDeviceSnaps = 22 + 23,
            ClearDeviceLogs = 47,
            SetToCallibrationScreen = 77,
            SetBatteryMin = 76,
            SetBatteryMax = 22 * 3 + 3,
            SetSomeMinAgian = 23 * 3 + 2,
            SetBatteryColumnCounter = 24 * 3,
            True = 1,
            False = 0,
            ReadSnapData = 255,
            ReadLogPageData = 251
        }
        #endregion

        #region constructor

        /// <summary>
        /// Frames raised while StartReading is on go to ProcessLogData.
        /// </summary>
        public ProductCommands()
        {
            _dataParser = new DataParser();
            OnDataReceived += ProcessLogData;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Handles one streamed frame under _logPageLocker. Frames are dropped until one whose
        /// leading 19 bytes parse as a log header sets the header. Each frame that ParsePage
        /// accepts refreshes lastDataReceivedTime and counts as one page, and ParsePage advances
        /// _logEntryIndex through ref. Any exception ends the download and leaves streaming mode,
        /// so GetLog stops waiting.
        /// </summary>
        private void ProcessLogData(object sender, ReceivedDataEventModel e)
        {

            try
            {
                lock (_logPageLocker)
                {
                    if (e.Data == null || e.Data.Length <= _minEntityDataLength) return;

                    var entityData = new byte[e.Data.Length];

                    e.Data.CopyTo(entityData, 0);

                    // The 20-byte buffer receives only 19 bytes, so its last byte stays zero.
                    byte[] header = new byte[20];

                    Buffer.BlockCopy(entityData, 0, header, 0, 19);

                    if (!_isLogHeaderSet)
                    {
                        if (_dataParser.GetLogInformationHeader(ref _logModel, ref header))
                        {
                            _isLogHeaderSet = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    if (!_dataParser.ParsePage(ref _logModel, ref entityData, ref _logEntryIndex))
                    {
                        return;
                    }
                    lastDataReceivedTime = DateTime.Now;
                    _logPageIndex += 1;
                    // Done once all PageCount pages have parsed.
                    if (_logModel.PageCount == _logPageIndex)
                    {
                        _isLogDownloaded = true;
                    }
                }
            }
            catch
            {
                _isLogDownloaded = true;
                StopReading();
            }
        }
        /// <summary>
        /// Timeout state for log downloads: the timer ticks every 15000 ms and compares the current
        /// time with the time of the last parsed page.
        /// </summary>
        private Timer timeoutTimer;
        private DateTime lastDataReceivedTime;
        private int timeoutMilliseconds = 15000;

        /// <summary>
        /// Ends the download once no page has parsed for at least timeoutMilliseconds; for example,
        /// a tick 16 s after the last parsed page stops it.
        /// </summary>
        private void TimeoutElapsed(object sender, ElapsedEventArgs e)
        {
            if ((DateTime.Now - lastDataReceivedTime).TotalMilliseconds >= timeoutMilliseconds)
            {
                _isLogDownloaded = true;
                timeoutTimer.Stop();
            }
        }


        #endregion

        #region public methods


        /// <summary>
        /// Reply byte 0 is the echoed command id. The version text is bytes 1 to Length - 3, which
        /// drops the last two bytes: a 10-byte reply gives 7 characters. A reply of one byte or
        /// less returns false.
        /// </summary>
        public bool GetVersion(out string version)
        {
            byte[] getDeviceVersionPacket = new byte[] { Convert.ToByte((int)CommandsIDs.GetVersion) };
            version = "";
            var response = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.GetVersion));

            SendPacket(getDeviceVersionPacket);

            if (!WaitForResponse(response, 1000))
            {
                return false;
            }

            if (response.Data.Length <= 1)
                return false;

            else
            {
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                version = encoding.GetString(response.Data, 1, response.Data.Length - 3);
                return true;
            }
        }

        /// <summary>
        /// The serial number is always the 6 ASCII bytes after the command byte, so the reply must
        /// have at least 7 bytes.
        /// </summary>
        public bool GetSerialNumber(out string serialNumber)
        {
            byte[] getSerialNumber = new byte[] { Convert.ToByte((int)CommandsIDs.GetSerialNumber) };

            var dataObject = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.GetSerialNumber));

            SendPacket(getSerialNumber);
            serialNumber = "";
            if (!WaitForResponse(dataObject, 1000))
            {
                return false;
            }

            var ascii = new System.Text.ASCIIEncoding();

            serialNumber = ascii.GetString(dataObject.Data, 1, 6);


            return true;
        }

        /// <summary>
        /// The count is a signed 16-bit value at reply bytes 1 and 2, in BitConverter's byte order;
        /// bytes 05 00 give 5 on a little-endian machine. snapCount stays -1 on timeout.
        /// </summary>
        public bool GetSnapCount(out int snapCount)
        {
            byte[] getSnapCount = new byte[] { Convert.ToByte((int)CommandsIDs.GetTotalNumOfSnaps) };

            var response = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.GetTotalNumOfSnaps));

            SendPacket(getSnapCount);

            snapCount = -1;

            if (!WaitForResponse(response, 1000))
                return false;

            byte[] dataCount = new byte[2];

            Buffer.BlockCopy(response.Data, 1, dataCount, 0, 2);

            snapCount = BitConverter.ToInt16(dataCount, 0);

            return true;
        }

        /// <summary>
        /// Same layout as GetSnapCount: a 16-bit count at reply bytes 1 and 2, with -1 on timeout.
        /// </summary>
        public bool GetLogCount(out int logCount)
        {
            byte[] getLogCount = new byte[] { Convert.ToByte((int)CommandsIDs.GetTotalNumOfLogs) };

            var response = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.GetTotalNumOfLogs));

            SendPacket(getLogCount);

            logCount = -1;
            if (!WaitForResponse(response, 1000))
            {
                return false;
            }

            byte[] logCnt = new byte[2];

            Buffer.BlockCopy(response.Data, 1, logCnt, 0, 2);

            logCount = BitConverter.ToInt16(logCnt, 0);

            return true;
        }

        /// <summary>
        /// Reads five 16-bit page counts from reply bytes 1 to 10, with count i at offset 2i + 1,
        /// so the reply needs 11 bytes. On timeout the caller gets five zeros.
        /// </summary>
        public bool GetLogPageCount(out int[] logPages)
        {
            byte[] getLogPageCount = new byte[] { Convert.ToByte((int)CommandsIDs.GetTotalNumOfLogPgs) };

            var response = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.GetTotalNumOfLogPgs));

            SendPacket(getLogPageCount);

            logPages = new int[5];

            if (!WaitForResponse(response, 1000))
            {
                return false;
            }

            for (int i = 0; i < logPages.Length; i++)
            {
                int offset = 2 * i;
                byte[] logPage = new byte[2];
                Buffer.BlockCopy(response.Data, offset + 1, logPage, 0, 2);
                logPages[i] = BitConverter.ToInt16(logPage, 0);
            }

            return true;
        }

        /// <summary>
        /// Sends the log report flag with payload 0; success means only that an echo arrived within
        /// 1 s.
        /// </summary>
        public bool SetLogDisable()
        {
            byte[] stopLogTransfer = new byte[] { Convert.ToByte((int)CommandsIDs.SetLogReportFlag), 0x00 };
            var response = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.SetLogReportFlag));
            SendPacket(stopLogTransfer);
            if (!WaitForResponse(response, 1000))
            {
                return false;

            }
            return true;
        }

        /// <summary>
        /// Runs the five queries in order and stops at the first failure. deviceModel stays null
        /// unless all five succeed, and an exception also returns false.
        /// </summary>
        public bool GetDeviceInfo(out DeviceModel deviceModel)
        {
            deviceModel = null;
            try
            {
                if (!GetVersion(out string firmwareVersion))
                {
                    return false;
                }
                if (!GetSerialNumber(out string serialNumber))
                {
                    return false;
                }
                if (!GetSnapCount(out int snapCount))
                {
                    return false;
                }
                if (!GetLogCount(out int logCount))
                {
                    return false;
                }
                if (!GetLogPageCount(out var logPageCount))
                {
                    return false;
                }
                deviceModel = new DeviceModel
                {
                    FimwareVersion = firmwareVersion,
                    SerialNumber = serialNumber,
                    SnapCount = snapCount,
                    LogCount = logCount,
                    LogPagesCount = logPageCount
                };


                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Works in three steps: set the report index and require the device to echo it in reply
        /// byte 1, set the report flag to True, then wait for the pushed snapshot frame without
        /// sending anything. An index above 255 makes Convert.ToByte throw, which returns false.
        /// </summary>
        public bool GetSnap(out EntityBaseModel snapModel, int snapIndex)
        {
            snapModel = new EntityBaseModel();

            try
            {
                if (snapIndex < 0) return false;

                byte reportIndex = Convert.ToByte(snapIndex);

                byte[] setSnapIndex = new byte[] { Convert.ToByte((int)CommandsIDs.SetSnapReportIndex), reportIndex };

                var responseToSnapIndex = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.SetSnapReportIndex));

                SendPacket(setSnapIndex);

                if (!WaitForResponse(responseToSnapIndex, 1000) || responseToSnapIndex.Data[1] != reportIndex)
                    return false;

                byte[] setSnapFlag = new byte[] { Convert.ToByte((int)CommandsIDs.SetSnapReportFlag), Convert.ToByte((int)CommandsIDs.True) };

                var setSnapFlagResponse = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.SetSnapReportFlag));

                SendPacket(setSnapFlag);
                if (!WaitForResponse(setSnapFlagResponse, 1000))
                    return false;

                // A ReadSnapData waiter with Index 0 accepts any frame that DispatchPacket sees,
                // so the next frame after the flag reply is taken as the snapshot.
                var getSnapResponse = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.ReadSnapData));
                if (!WaitForResponse(getSnapResponse, 1000))
                    return false;

                return _dataParser.ParseEntity(out snapModel, getSnapResponse.Data, snapIndex);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads snapshots from the highest index down to 0 and skips any that fail. Snaps is never
        /// null, so a completed loop returns true even when no snapshot was read.
        /// </summary>
        public bool GetSnaps(out List<EntityBaseModel> Snaps, int snapCount)
        {
            Snaps = new List<EntityBaseModel>();
            try
            {
                if (snapCount <= 0) return false;

                for (int i = snapCount - 1; i >= 0; i--)
                {
                    if (GetSnap(out EntityBaseModel snapModel, i))
                    {
                        Snaps.Add(snapModel);
                    }
                }
                if (Snaps != null)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Resets the shared download state, then under _locker sets the log index (allowing 10 s
        /// for the echo) and the report flag. It then switches to streaming mode and waits for
        /// ProcessLogData or the timer to finish. LogIndex is stored one-based: logIndex 0 becomes
        /// 1.
        /// </summary>
        public bool GetLog(out LogModel logModel, int logIndex, int logPageCount)
        {
            StopReading();
            _isLogHeaderSet = false;
            _logModel = new LogModel();
            _logModel.LogIndex = logIndex + 1;
            _logModel.PageCount = logPageCount;
            _logPageIndex = 0;
            _logEntryIndex = 1;
            _isLogDownloaded = false;

            // The caller receives this model even on an early failure, with whatever it holds at
            // that point.
            logModel = _logModel;

            try
            {
                lock (_locker)
                {
                    if (logIndex < 0)
                    {
                        return false;
                    }

                    byte reportIndex = Convert.ToByte(logIndex);
                    byte[] setLogIndex = new byte[] { Convert.ToByte((int)CommandsIDs.SetLogReportIndex), reportIndex };

                    var responseToLogIndex = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.SetLogReportIndex));

                    SendPacket(setLogIndex);
                    if (!WaitForResponse(responseToLogIndex, 10000) || responseToLogIndex.Data[1] != reportIndex)
                    {
                        return false;
                    }

                    byte[] setLogFlag = new byte[] { Convert.ToByte((int)CommandsIDs.SetLogReportFlag), Convert.ToByte((int)CommandsIDs.True) };

                    var setLogFlagResponse = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.SetLogReportFlag));

                    SendPacket(setLogFlag);
                    if (!WaitForResponse(setLogFlagResponse, 1000))
                    {
                        return false;
                    }
                    // From here on, each frame goes to OnDataReceived and ProcessLogData instead
                    // of to waiters, so no WaitForResponse call can succeed until StopReading.
                    StartReading();
                    // Start the timeout timer
                    timeoutTimer = new Timer(timeoutMilliseconds);
                    timeoutTimer.Elapsed += TimeoutElapsed;
                    timeoutTimer.Start();

                    // The flag is polled every 5 s, so GetLog can return up to 5 s after the
                    // download has finished.
                    while (!_isLogDownloaded)
                    {
                        Thread.Sleep(5000);
                    }

                    timeoutTimer.Stop();
                    StopReading();
                    logModel = _logModel;
                    // A log with no parsed entities counts as failed; otherwise its Mode is taken
                    // from the first entity.
                    if (_logModel.Entities.Count == 0) return false;

                    logModel.Mode = logModel.Entities[0].Mode;
                    logModel.EntriesCount = logModel.Entities.Count;

                    return true;
                }
            }
            catch (Exception)
            {
                _isLogDownloaded = true;
                StopReading();
                return false;
            }
        }

        /// <summary>
        /// Downloads logs from index logCount - 1 down to 0, pausing 2.5 s after each one. logPages
        /// must hold a page count for every index below logCount; otherwise the out-of-range access
        /// is caught and returns false, with the logs read so far left in Logs.
        /// </summary>
        public bool GetLogs(out List<LogModel> Logs, int logCount, int[] logPages)
        {
            Logs = new List<LogModel>();
            try
            {
                if (logCount <= 0)
                {
                    return false;
                }
                for (int i = logCount - 1; i >= 0; i--)
                {
                    if (GetLog(out LogModel log, i, logPages[i]))
                    {
                        Logs.Add(log);
                    }

                    Thread.Sleep(2500);
                }
                if (Logs != null)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Both erase commands send one byte and report only whether a reply with the same id
        /// arrived within 1 s.
        /// </summary>
        public bool EraseDeviceLogData()
        {
            byte[] clearLogs = new byte[] { Convert.ToByte((int)CommandsIDs.ClearDeviceLogs) };
            var response = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.ClearDeviceLogs));
            SendPacket(clearLogs);
            return WaitForResponse(response, 1000);
        }

        public bool EraseDeviceSnapData()
        {
            byte[] clearSnaps = new byte[] { Convert.ToByte((int)CommandsIDs.ClearDeviceSnaps) };
            var response = SetWaitForEvent(Convert.ToByte((int)CommandsIDs.ClearDeviceSnaps));
            SendPacket(clearSnaps);
            return WaitForResponse(response, 1000);
        }
        #endregion
    }
}
