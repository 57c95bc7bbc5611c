/*
 * Turns binary records from a scanning device into LogModel and EntityBaseModel objects for the
 * app's main, cell, Wi-Fi, Bluetooth and frequency-analysis screens. Two entry paths exist:
 * ParsePage walks a multi-record log page and appends one entity per record to a LogModel, while
 * ParseEntity decodes a single snapshot into one entity. Both read a fixed 19-byte header (size,
 * GPS position, GPS time) and switch on a screen-mode byte, then pass the rest to per-screen loops
 * that cut fixed-size device blocks and hand each to a single-device parser. Raw pixel values are
 * mapped to dBm ranges through CalculateScaling using the range fields held on the instance.
 * Nearly every parser catches exceptions and reports failure as false rather than throwing.
 */
namespace Yorkie_Pro.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Yorkie_Pro.Models;

    /// <summary>
    /// Holds no per-call state beyond the fixed scaling ranges and a zeroed comparison buffer, so
    /// one instance can be reused across pages and snapshots; the ref and out parameters carry all
    /// results back to the caller.
    /// </summary>
    public class DataParser
    {
        /// <summary>
        /// Pixel range for cell-screen values; a single byte or 16-bit pixel from 0 to 255 is
        /// scaled onto the attenuation-dependent dBm window chosen by GetAttenuationAndMinMax.
        /// </summary>
        private int _screenCellMinPixRange;
        private int _screenCellMaxPixRange = 255;

        /// <summary>
        /// Main-screen pixel ranges: cell bars run 0 to 120 pixels and Wi-Fi and Bluetooth bars 0
        /// to 74; the Bluetooth threshold reuses the Wi-Fi pair.
        /// </summary>
        private int _mainScreenCellMinPixRange;
        private int _mainScreenCellMaxPixRange = 120;
        private int _mainScreenWifiMinPixRange;
        private int _mainScreenWifiMaxPixRange = 74;

        /// <summary>
        /// dBm windows that the main-screen pixel ranges above map onto, e.g. a cell pixel of 60
        /// becomes -85 + 60/120 × 60 = -55.
        /// </summary>
        private int _mainScreenCellMinRSSIRange = -85;
        private int _mainScreenCellMaxRSSIRange = -25;
        private int _mainScreenWifiMinRSSIRange = -90;
        private int _mainScreenWifiMaxRSSIRange = -20;

        /// <summary>
        /// Twenty zero bytes (the language default for a new array) that GetID compares a 20-byte
        /// name field against.
        /// </summary>
        private byte[] emptyHex = new byte[20];

        /// <summary>
        /// Byte values of the screen-mode field. The thirteen numbered Wi-Fi and Bluetooth entries
        /// select a page number; the WiFi and Blue entries carry the mode without a page.
        /// </summary>
        private enum ScreenModeIDs : int
        {
            None = 0,
            ScMain = 1,
            ScCellPhone = 7,
            ScCellDF = 8,
            WiFi = 170,
            ScWifiP1 = 5,
            ScWifiP2 = 15,
            ScWifiP3 = 16,
            ScWifiP4 = 20,
            ScWifiP5 = 21,
            ScWifiP6 = 24,
            ScWifiP7 = 25,
            ScWifiP8 = 26,
            ScWifiP9 = 27,
            ScWifiP10 = 28,
            ScWifiP11 = 29,
            ScWifiP12 = 30,
            ScWifiP13 = 31,
            Blue = 171,
            ScBTP1 = 6,
            ScBTP2 = 17,
            ScBTP3 = 18,
            ScBTP4 = 22,
            ScBTP5 = 23,
            ScBTP6 = 32,
            ScBTP7 = 33,
            ScBTP8 = 34,
            ScBTP9 = 35,
            ScBTP10 = 36,
            ScBTP11 = 37,
            ScBTP12 = 38,
            ScBTP13 = 39,
            ScBTFreqMeas = 51,
            ScFreqAna = 14,
        }

        /// <summary>
        /// Parses one log page and adds its records to logModel as entities.
        /// </summary>
        public bool ParsePage(ref LogModel logModel, ref byte[] pageData, ref int entryIndex)
        {
            // Any exception from slicing, conversion or the per-screen loops lands in the catch at
            // the end and is reported as false, so a short or corrupt page never throws to the
            // caller.
            try
            {
                // Bytes 0 to 18 form the common header; GetEntityInformationHeader reads the
                // record size from the first two of them.
                byte[] headerData = new byte[19];

                // Getting Header Info
                Buffer.BlockCopy(pageData, 0, headerData, 0, 19);
                EntityHeaderModel header = new EntityHeaderModel();

                // A header whose date fields do not form a valid DateTime makes the header parse
                // fail and the page is rejected before any entity is added.
                if (!GetEntityInformationHeader(ref header, ref headerData)) { return false; }

                // "ReportBites";
                if (entryIndex > 1)
                {
                    // Cannot do as inspecting if it ingest bite size properly.
                    logModel.ReportBites.Add(header.ReportBites);
                    // Reading the last entity needs logModel.Entities to hold at least one item;
                    // with an empty list the indexer throws and the catch returns false.
                    var Date = logModel.Entities[logModel.Entities.Count - 1].GpsDateTime;
                }

                // header.ReportBites is the page length including the 22 leading bytes, so a size
                // of 100 leaves a 78-byte body copied from offset 22; a size under 22 gives a
                // negative length and the page fails through the catch.
                byte[] dataWithoutHeader = new byte[header.ReportBites - 22];
                Buffer.BlockCopy(pageData, 22, dataWithoutHeader, 0, header.ReportBites - 22);

                // Gets the Screen DateType being sent
                var screenMode = pageData[20];
                // Defaults to page "1", which is what the cell, main and page-less WiFi/Blue modes
                // keep.
                var screenPage = "1";
                string wifiBluMode = null;
                // Paged Wi-Fi and Bluetooth modes only record the page and mode here and are
                // parsed after the switch; cell and main pages are parsed inside their case.
                switch (screenMode)
                {
                    case (int)ScreenModeIDs.ScWifiP1: screenPage = "1"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP2: screenPage = "2"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP3: screenPage = "3"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP4: screenPage = "4"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP5: screenPage = "5"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP6: screenPage = "6"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP7: screenPage = "7"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP8: screenPage = "8"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP9: screenPage = "9"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP10: screenPage = "10"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP11: screenPage = "11"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP12: screenPage = "12"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScWifiP13: screenPage = "13"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    // The page-less WiFi mode value still routes to the Wi-Fi loop, with the
                    // default page "1".
                    case (int)ScreenModeIDs.WiFi: wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP1: screenPage = "1"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP2: screenPage = "2"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP3: screenPage = "3"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP4: screenPage = "4"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP5: screenPage = "5"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP6: screenPage = "6"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP7: screenPage = "7"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP8: screenPage = "8"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP9: screenPage = "9"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP10: screenPage = "10"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP11: screenPage = "11"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP12: screenPage = "12"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.ScBTP13: screenPage = "13"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    case (int)ScreenModeIDs.Blue: wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                    // Cell and main loops advance entryIndex through the ref parameter, so
                    // numbering continues across consecutive pages.
                    case (int)ScreenModeIDs.ScCellPhone:
                        LoopCellPageContents(ref logModel, ref dataWithoutHeader, header, ref entryIndex, screenPage, ModeCategoryModule.Cell.ToString());
                        break;
                    case (int)ScreenModeIDs.ScMain:
                        LoopMainPageContents(ref logModel, ref dataWithoutHeader, header, ref entryIndex, screenPage, ModeCategoryModule.Main.ToString());
                        break;
                    // Because logModel is passed by ref, this case replaces the caller's model
                    // with a fresh one marked CellDF and returns false, discarding any entities
                    // collected before.
                    case (int)ScreenModeIDs.ScCellDF:
                        logModel = new LogModel();
                        logModel.Mode = ModeCategoryModule.CellDF.ToString();
                        return false;
                    default:
                        return false;
                }

                // Only set by the Wi-Fi and Bluetooth cases above, so cell and main pages skip
                // this call.
                if (wifiBluMode != null)
                {
                    LoopWifiBluPageContents(ref logModel, ref dataWithoutHeader, header, ref entryIndex, screenPage, wifiBluMode);
                }
                return true;
            }
            catch (Exception)
            {
                // Failures inside the loops also land here; entities already added to logModel
                // before the exception stay in it.
                return false;
            }
        }


        /// <summary>
        /// LoopWifiBluPageContents
        /// </summary>
        public void LoopWifiBluPageContents(ref LogModel logModel, ref byte[] pageData, EntityHeaderModel header, ref int entityIndex, string screenPage, string Mode)
        {
            // The body is a run of records, each a 2-byte device count followed by that many
            // 38-byte device blocks; e.g. a count of 3 spans 2 + 114 = 116 bytes. A count of 0
            // still yields an entity with an empty device list.
            int LoopIndex = 0;
            var Size = pageData.Length;
            byte[] entityCount = new byte[2];
            var screenEntityIndex = entityIndex;

            // Ends once the offset reaches the body length; a count that reaches past the end
            // makes BlockCopy throw, which ParsePage catches.
            while (LoopIndex < Size)
            {
                header.EtityIndex = screenEntityIndex;
                EntityBaseModel entity = new EntityBaseModel(header);
                Buffer.BlockCopy(pageData, LoopIndex, entityCount, 0, 2);
                // The count is read as a signed 16-bit value in machine byte order; a negative
                // count gives a negative block size and the copy throws.
                int CapturedDevices = BitConverter.ToInt16(entityCount, 0);
                int WifiBluDataSize = 38 * CapturedDevices;
                entity.Captured = CapturedDevices;
                entity.Mode = Mode;
                entity.ScreenPage = screenPage;
                byte[] devicesData = new byte[WifiBluDataSize];
                Buffer.BlockCopy(pageData, LoopIndex + 2, devicesData, 0, WifiBluDataSize);
                // The success flag is not checked here, so a record whose devices fail to parse
                // still gets whatever list was produced.
                LoopWiFiBTDevicesData(out List<BaseScDataModel> wifiData, devicesData, entity.Captured, Mode);
                entity.ScreenData = wifiData;

                logModel.Entities.Add(entity);
                // Move the loop index
                LoopIndex = LoopIndex + WifiBluDataSize + 2;
                // The shared header's time moves 5 seconds forward between records, so consecutive
                // Wi-Fi/Bluetooth entities on a page are 5 s apart.
                header.IncrementSeconds(5);
                screenEntityIndex = screenEntityIndex + 1;
            }
            // Set the new index based on the read data
            entityIndex = screenEntityIndex;
        }

        /// <summary>
        /// LoopMainPageContents
        /// </summary>
        public void LoopMainPageContents(ref LogModel logModel, ref byte[] pageData, EntityHeaderModel header, ref int entityIndex, string screenPage, string Mode)
        {
            // The body starts with three threshold pixels (cell, Wi-Fi, Bluetooth) at offsets 0 to
            // 2; offset 3 is not read, and device pairs begin at offset 4.
            int LoopIndex = 4;
            var Size = pageData.Length;
            var screenEntityIndex = entityIndex;
            int DataSize = 2;

            // CalculateScaling maps linearly and rounds with decimal.Round's default to-even rule;
            // e.g. a Wi-Fi pixel of 37 in 0..74 gives -90 + 0.5 × 70 = -55. Equal old_min and
            // old_max would divide by zero and throw.
            var cellMin = CalculateScaling(pageData[0], _mainScreenCellMinPixRange, _mainScreenCellMaxPixRange,
                                            _mainScreenCellMinRSSIRange, _mainScreenCellMaxRSSIRange);
            var wifiMin = CalculateScaling(pageData[1], _mainScreenWifiMinPixRange, _mainScreenWifiMaxPixRange,
                                            _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange);
            // The Bluetooth threshold uses the Wi-Fi pixel and dBm ranges.
            var bluMin = CalculateScaling(pageData[2], _mainScreenWifiMinPixRange, _mainScreenWifiMaxPixRange,
                                            _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange);

            // Each pass collects one entity of 49 devices; the inner loop shares LoopIndex with
            // this loop, so parsing resumes exactly where the previous entity stopped.
            while (LoopIndex < Size)
            {
                header.EtityIndex = screenEntityIndex;
                EntityBaseModel entity = new EntityBaseModel(header);
                var capturedCount = 0;

                var DevicesCount = 0;
                // Settings order is cell, Wi-Fi and Bluetooth thresholds in dBm, then cell min/max
                // and Wi-Fi min/max dBm; consumers read it by position.
                entity.Settings = new object[] { cellMin, wifiMin, bluMin,
                                                 _mainScreenCellMinRSSIRange, _mainScreenCellMaxRSSIRange,
                                                 _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange };
                entity.Mode = Mode;
                entity.ScreenPage = screenPage;
                var thresholds = new int[] { cellMin, wifiMin, bluMin };

                var screenDataList = new List<BaseScDataModel>();
                // Reads until this entity's 49 devices are in; the next record starts after them.
                while (LoopIndex < Size && DevicesCount < 49)
                {
                    // 1. Find if this data block is within the same device index
                    if (pageData[LoopIndex] != DevicesCount) { LoopIndex += DataSize; continue; }

                    // Each main-page device is two bytes: the device index (0 to 48) and its pixel
                    // value.
                    byte[] pageDevData = new byte[DataSize];
                    Buffer.BlockCopy(pageData, LoopIndex, pageDevData, 0, DataSize);

                    // 2. Parse and store the Device as a Model
                    if (!ParseMainScreenPageData(out MainScreenModel model, pageDevData, ref capturedCount, thresholds)) { LoopIndex += DataSize; continue; }
                    screenDataList.Add(model);

                    // Pairs whose first byte does not match the next expected index are skipped in
                    // 2-byte steps, so stray pairs are dropped and devices must appear in order 0,
                    // 1, 2 and so on.
                    DevicesCount++;

                    // 3. Move the loop index
                    LoopIndex += DataSize;
                }

                // 4. Patch up the data
                if(screenDataList.Count == 49)
                {
                    // Only a complete set of 49 devices becomes an entity; a partial set at the
                    // end of the body is dropped, and entries are 200 ms apart.
                    entity.Captured = capturedCount;
                    entity.ScreenData = screenDataList;
                    DevicesCount = 0;
                    logModel.Entities.Add(entity);
                    screenEntityIndex += 1;
                    // Increment Time
                    header.IncrementMillSeconds(200);
                }
            }
            // Set the new index based on the read data
            entityIndex = screenEntityIndex;
        }

        /// <summary>
        /// Classifies a 2-byte main-page pair by its index: 0 to 5 are cell, 6 to 19 are 2.4 GHz
        /// Wi-Fi and 20 to 48 are 5 GHz Wi-Fi, giving 6 + 14 + 29 = 49 devices.
        /// </summary>
        private bool ParseMainScreenPageData(out MainScreenModel devData, byte[] hexDevData, ref int captured, int[] thresholds)
        {
            devData = null;
            try
            {
                devData = new MainScreenModel();
                // The index is a single unsigned byte here, unlike the 16-bit index of the
                // snapshot format.
                devData.Index = hexDevData[0];

                // A device counts as captured when its scaled RSSI is at or above the matching
                // threshold; equality counts.
                if(devData.Index <= 5)
                {
                    devData.RSSI = CalculateScaling(hexDevData[1], _mainScreenCellMinPixRange, _mainScreenCellMaxPixRange,
                                                    _mainScreenCellMinRSSIRange, _mainScreenCellMaxRSSIRange);
                    // For cell devices the stored Frequency is just the index, not a frequency in
                    // MHz.
                    devData.Type = ModeCategoryModule.Cell.ToString();
                    devData.Threshold = thresholds[0];
                    if(devData.RSSI >= thresholds[0])
                        captured++;
                    devData.Frequency = devData.Index;
                }
                else
                {
                    devData.RSSI = CalculateScaling(hexDevData[1],
                                                            _mainScreenWifiMinPixRange, _mainScreenWifiMaxPixRange,
                                                            _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange);
                    if (devData.Index > 5 && devData.Index <= 19)
                    {
                        devData.Type = ModeCategoryModule.WiFi_2_4.ToString();
                        devData.Threshold = thresholds[1];
                        if (devData.RSSI >= thresholds[1])
                            captured++;
                        // Index 6 becomes channel 1 (2412 MHz) and index 19 channel 14 (2484 MHz);
                        // e.g. index 10 gives channel 5 and 2412 + 4 × 5 = 2432.
                        devData.Frequency = GetFrequencyOfWifi_2_4_Band(devData.Index - 5);
                    }
                    else
                    {
                        devData.Type = ModeCategoryModule.WiFi_5.ToString();
                        devData.Threshold = thresholds[2];
                        if (devData.RSSI >= thresholds[2])
                            captured++;
                        // Index 20 becomes 5 GHz slot 1 and index 48 slot 29, matching the 1 to 29
                        // range GetFrequencyOfWifi_5_Band handles; e.g. index 25 gives slot 6 =
                        // 5220.
                        devData.Frequency = GetFrequencyOfWifi_5_Band(devData.Index - 19);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The cell-page body begins with a 2-byte threshold pixel, a 2-byte attenuation code and a
        /// watermark-timer flag at offset 4; offset 5 is not read and records start at 6.
        /// </summary>
        public void LoopCellPageContents(ref LogModel logModel, ref byte[] pageData, EntityHeaderModel header, ref int entityIndex, string screenPage, string Mode)
        {
            // Each record holds three devices of three bytes each, so the loop advances 9 bytes
            // per entity.
            int LoopIndex = 6;
            var Size = pageData.Length;
            var screenEntityIndex = entityIndex;
            int DataSize = 3;
            int DevicesCount = 3;
            byte[] initThreshold = new byte[2];
            Buffer.BlockCopy(pageData, 0, initThreshold, 0, 2);

            byte[] attenuationData = new byte[2];
            Buffer.BlockCopy(pageData, 2, attenuationData, 0, 2);
            int[] attMinMax = GetAttenuationAndMinMax(attenuationData);
            // A flag of 0 selects a 5 s watermark timer; any other value selects 30 s.
            int watermarkTimer = pageData[4] == 0 ? 5 : 30;
            var thresholdPixel = BitConverter.ToInt16(initThreshold, 0);
            // The threshold pixel is scaled onto the attenuation window; e.g. code 0 gives -50..0,
            // so pixel 128 becomes 128/255 × 50 - 50 ≈ -24.9, rounded to -25.
            var initialThreshold = CalculateScaling(thresholdPixel, _screenCellMinPixRange, _screenCellMaxPixRange, attMinMax[1], attMinMax[2]);

            while (LoopIndex < Size)
            {
                header.EtityIndex = screenEntityIndex;
                EntityBaseModel entity = new EntityBaseModel(header);
                // recordSize is 3 × 3 = 9; a trailing remainder shorter than 9 bytes makes
                // BlockCopy throw, which ParsePage catches.
                int recordSize = DataSize * DevicesCount;

                entity.Settings = new object[] { initialThreshold, attMinMax, watermarkTimer };
                entity.Mode = Mode;
                

                entity.ScreenPage = screenPage;

                // Only the dBm bounds are passed on; the attenuation value at index 0 of attMinMax
                // is kept in Settings alone.
                int[] minMax = { attMinMax[1], attMinMax[2] };

                byte[] entityDevicesData = new byte[recordSize];
                Buffer.BlockCopy(pageData, LoopIndex, entityDevicesData, 0, recordSize);

                // Passing DataSize 3 selects the compact per-device parser inside
                // LoopCellScreenData instead of the 12-byte snapshot parser.
                LoopCellScreenData(out List<BaseScDataModel> cellData, entityDevicesData, out int Captured, initialThreshold, watermarkTimer, DevicesCount, minMax, DataSize);

                entity.Captured = Captured;
                entity.ScreenData = cellData;

                logModel.Entities.Add(entity);
                // Move the loop index
                LoopIndex = LoopIndex + recordSize;
                // Cell entries on a page are 200 ms apart on the shared header.
                header.IncrementMillSeconds(200);
                screenEntityIndex = screenEntityIndex + 1;
            }
            // Set the new index based on the read data
            entityIndex = screenEntityIndex;
        }

        /// <summary>
        /// Snapshot entry point: returns false for unknown modes and for modes it only labels, and
        /// on success sets EtityIndex to snapIndex + 1.
        /// </summary>
        public bool ParseEntity(out EntityBaseModel snapModel, byte[] snapData, int snapIndex)
        {
            snapModel = null;
            // In a snapshot the mode byte sits at offset 19, directly after the 19-byte header.
            var screenMode = snapData[19];
            var screenPage = "1";
            string wifiBluMode = null;
            switch (screenMode)
            {
                // The paged Wi-Fi and Bluetooth cases mirror ParsePage's switch; parsing happens
                // after the switch through ParseEntityWifiBTData.
                case (int)ScreenModeIDs.ScWifiP1: screenPage = "1"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP2: screenPage = "2"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP3: screenPage = "3"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP4: screenPage = "4"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP5: screenPage = "5"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP6: screenPage = "6"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP7: screenPage = "7"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP8: screenPage = "8"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP9: screenPage = "9"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP10: screenPage = "10"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP11: screenPage = "11"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP12: screenPage = "12"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScWifiP13: screenPage = "13"; wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.WiFi: wifiBluMode = ModeCategoryModule.WiFi.ToString(); break;
                case (int)ScreenModeIDs.ScBTP1: screenPage = "1"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP2: screenPage = "2"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP3: screenPage = "3"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP4: screenPage = "4"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP5: screenPage = "5"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP6: screenPage = "6"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP7: screenPage = "7"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP8: screenPage = "8"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP9: screenPage = "9"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP10: screenPage = "10"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP11: screenPage = "11"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP12: screenPage = "12"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScBTP13: screenPage = "13"; wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.Blue: wifiBluMode = ModeCategoryModule.BT.ToString(); break;
                case (int)ScreenModeIDs.ScCellPhone:
                    // Each per-screen parser re-reads the header from the same snapData, so the
                    // whole buffer is passed rather than a slice.
                    if (!ParseEntityCellData(out snapModel, snapData, ModeCategoryModule.Cell.ToString(), screenPage))
                        return false;
                    break;
                case (int)ScreenModeIDs.ScMain:
                    if (!ParseEntityMainScreenData(out snapModel, snapData, ModeCategoryModule.Main.ToString(), screenPage))
                        return false;
                    break;
                case (int)ScreenModeIDs.ScFreqAna:
                    if (!ParseEntityFreqScreenData(out snapModel, snapData, ModeCategoryModule.FA.ToString(), screenPage))
                        return false;
                    break;
                // CellDF and BTFreqMeas snapshots return false but still hand back a model whose
                // Mode names the screen, letting the caller tell them apart from parse failures,
                // which leave snapModel null.
                case (int)ScreenModeIDs.ScCellDF:
                    snapModel = new EntityBaseModel();
                    snapModel.Mode = ModeCategoryModule.CellDF.ToString();
                    return false;
                case (int)ScreenModeIDs.ScBTFreqMeas:
                    snapModel = new EntityBaseModel();
                    snapModel.Mode = ModeCategoryModule.BTFreqMeas.ToString();
                    return false;
                default:
                    return false;
            }

            // Only reached for Wi-Fi and Bluetooth modes; other successful cases have already set
            // snapModel.
            if (wifiBluMode != null)
            {
                if (!ParseEntityWifiBTData(out snapModel, snapData, wifiBluMode, screenPage))
                    return false;
            }

            // The stored index is one-based relative to snapIndex, e.g. snapIndex 0 gives entity
            // index 1.
            snapModel.EtityIndex = snapIndex + 1;

            return true;
        }

        /// <summary>
        /// Frequency-analysis snapshot layout: header, then a channel byte at 20, a scan-time code
        /// at 21, two attenuation codes at 22 and 23, and from 24 three traces of 200 bytes each.
        /// </summary>
        public bool ParseEntityFreqScreenData(out EntityBaseModel entity, byte[] data, string Mode, string screenPage)
        {
            entity = null;
            int deviceCount = 3;
            try
            {
                // Headder Information
                byte[] entityHeaderDataArray = new byte[19];
                Buffer.BlockCopy(data, 0, entityHeaderDataArray, 0, 19);
                EntityHeaderModel header = new EntityHeaderModel();
                if (!GetEntityInformationHeader(ref header, ref entityHeaderDataArray)) { return false; }

                // Additional Settings
                entity = new EntityBaseModel(header);
                // The channel is treated as a 2.4 GHz channel; a value outside 1 to 14 gives
                // frequency 0.
                int channel = data[20];
                int frequency = GetFrequencyOfWifi_2_4_Band(channel);
                // Codes 2, 3 and 4 give 100, 1000 and 10000 ms; anything else gives 0.
                int domainScanTime = GetMilliSecMeasurementFreqScreen(data[21]);
                int[] attenuationAndMinMax1 = GetAttenuationAndMinMaxFreqScreen(data[22]);
                int[] attenuationAndMinMax2 = GetAttenuationAndMinMaxFreqScreen(data[23]);

                // Entity Data
                object[] settings = new object[] { channel, frequency, domainScanTime, attenuationAndMinMax1, attenuationAndMinMax2 };
                entity.Settings = settings;
                entity.ScreenPage = screenPage;
                entity.Mode = Mode;

                // Everything after offset 24 is passed on; fewer than 600 bytes there makes the
                // trace copy throw and the parse return false.
                byte[] deviceData = new byte[data.Length - 24];
                Buffer.BlockCopy(data, 24, deviceData, 0, data.Length - 24);

                // Settings positions matter: LoopFreqScreenData reads the channel, frequency and
                // scan time from 0 to 2 and the two attenuation arrays from 3 and 4.
                if (!LoopFreqScreenData(out List<BaseScDataModel> loopData, deviceData, out int captured, deviceCount, settings, 200)) { return false; }

                entity.ScreenData = loopData;
                entity.Captured = captured;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits the trace bytes into deviceCount blocks of dataSize bytes and turns each into a
        /// FreqAnaScreenModel.
        /// </summary>
        private bool LoopFreqScreenData(out List<BaseScDataModel> freqList, byte[] hexDevicesData, out int captured, int deviceCount, object[] settings, int dataSize)
        {
            freqList = null;
            // captured is set to 2 here and the loop does not change it.
            captured = 2;

            try
            {
                freqList = new List<BaseScDataModel>();
                byte[] singleDevData = new byte[dataSize];
                int currentIndex = 0;

                // Traces 0 and 1 use the first attenuation window and trace 2 the second; the
                // switch below reassigns per trace.
                int[] attenuationAndMinMax = (int[])settings[3];
                string dataTypeName = "No type Assigned";
                for (int i = 0; i < deviceCount; i++)
                {
                    FreqAnaScreenModel model = null;
                    Buffer.BlockCopy(hexDevicesData, currentIndex, singleDevData, 0, dataSize);
                    // Trace 0 is labelled as the spectrum watermark, trace 1 as the spectrum and
                    // trace 2 as RSSI over time.
                    switch (i)
                    {
                        case 0:
                            dataTypeName = ModeCategoryModule.FA_RSSI_SpectrumWatermark.ToString();
                            attenuationAndMinMax = (int[])settings[3];
                            break;
                        case 1:
                            dataTypeName = ModeCategoryModule.FA_RSSI_Spectrum.ToString();
                            attenuationAndMinMax = (int[])settings[3];
                            break;
                        case 2:
                            dataTypeName = ModeCategoryModule.FA_RSSI_Time.ToString();
                            attenuationAndMinMax = (int[])settings[4];
                            break;
                        default:
                            break;
                    }

                    // The first failing trace stops the loop and returns false, leaving the traces
                    // gathered so far in freqList.
                    if (!ParseFreqPageScreenData(out model, i, singleDevData, dataSize, attenuationAndMinMax, dataTypeName, (int)settings[0], (int)settings[1], (int)settings[2]))
                    {
                        return false;
                    }

                    // 3. Collect the data
                    freqList.Add(model);
                    // 4. Move to the next index
                    currentIndex = currentIndex + dataSize;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the trace settings onto the model and scales every byte of the trace; with
        /// dataSize 200 the RSSI list holds 200 values.
        /// </summary>
        private bool ParseFreqPageScreenData(out FreqAnaScreenModel devData, int index, byte[] hexDevData, int dataSize,
                                             int[] attenuationAndMinMax, string type, int channel, int frequency, int domainScanTime)
        {
            // If the Parser fails set to null - safety
            devData = null;
            try
            {
                // Model - Single Device
                devData = new FreqAnaScreenModel();

                // Current
                devData.Index = index;
                devData.Type = type;
                devData.Channel = channel;
                devData.Frequency = frequency;
                devData.DomainScanTime = domainScanTime;
                devData.AttenuationMinMax = attenuationAndMinMax;

                // Converted
                devData.RSSI = new List<int>();
                for (int i = 0; i < dataSize; i++)
                {
                    // Each byte maps from 0..255 onto min..max of the chosen window, e.g. with
                    // code 1 (-90..-10) byte 0 gives -90 and byte 255 gives -10.
                    devData.RSSI.Add(CalculateScaling(hexDevData[i], 0, 255, attenuationAndMinMax[1], attenuationAndMinMax[2]));
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Main-screen snapshot layout: header, 49 six-byte device blocks from offset 20, then
        /// three 16-bit threshold pixels; 20 + 49 × 6 = 314 is where the thresholds start.
        /// </summary>
        public bool ParseEntityMainScreenData(out EntityBaseModel entity, byte[] data, string Mode, string screenPage)
        {
            entity = null;
            int deviceCount = 49;
            try
            {
                // Headder Information
                byte[] entityHeaderDataArray = new byte[19];
                Buffer.BlockCopy(data, 0, entityHeaderDataArray, 0, 19);
                EntityHeaderModel header = new EntityHeaderModel();
                if (!GetEntityInformationHeader(ref header, ref entityHeaderDataArray)) { return false; }

                // Additional Settings
                entity = new EntityBaseModel(header);
                byte[] cellAttenuationData = new byte[2];
                // Thresholds are 16-bit values in machine byte order at 314, 316 and 318 for cell,
                // Wi-Fi and Bluetooth.
                Buffer.BlockCopy(data, 314, cellAttenuationData, 0, 2);
                int cellMin = CalculateScaling(BitConverter.ToInt16(cellAttenuationData, 0), _mainScreenCellMinPixRange, _mainScreenCellMaxPixRange,
                                                _mainScreenCellMinRSSIRange, _mainScreenCellMaxRSSIRange);

                byte[] WifiAttenuationData = new byte[2];
                Buffer.BlockCopy(data, 316, WifiAttenuationData, 0, 2);
                int wifiMin = CalculateScaling(BitConverter.ToInt16(WifiAttenuationData, 0), _mainScreenWifiMinPixRange, _mainScreenWifiMaxPixRange,
                                                _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange);

                byte[] BluAttenuationData = new byte[2];
                Buffer.BlockCopy(data, 318, BluAttenuationData, 0, 2);
                int bluMin = CalculateScaling(BitConverter.ToInt16(BluAttenuationData, 0), _mainScreenWifiMinPixRange, _mainScreenWifiMaxPixRange,
                                                _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange);

                entity.Settings = new object[] { cellMin, wifiMin, bluMin,
                                                 _mainScreenCellMinRSSIRange, _mainScreenCellMaxRSSIRange,
                                                 _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange };
                entity.ScreenPage = screenPage;
                entity.Mode = Mode;

                // The device block keeps the trailing threshold bytes as well; LoopMainScreenData
                // reads only the first 294 of them.
                byte[] deviceData = new byte[data.Length - 20];
                Buffer.BlockCopy(data, 20, deviceData, 0, data.Length - 20);

                // Threshold order must match what LoopMainScreenData indexes: 0 cell, 1 Wi-Fi 2.4
                // GHz, 2 the 5 GHz band.
                int[] thresholds = new int[] { cellMin, wifiMin, bluMin };
                if (!LoopMainScreenData(out List<BaseScDataModel> loopData, deviceData, out int captured, thresholds, deviceCount)) { return false; }

                entity.ScreenData = loopData;
                entity.Captured = captured;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads deviceCount six-byte blocks in order and types them by position: blocks 0 to 5
        /// cell, 6 to 19 Wi-Fi 2.4 GHz and 20 onward Wi-Fi 5 GHz, counting each at or above its
        /// threshold.
        /// </summary>
        private bool LoopMainScreenData(out List<BaseScDataModel> mainList, byte[] hexDevicesData, out int captured, int[] thresholds, int deviceCount)
        {
            mainList = null;
            // Six bytes per device: 16-bit index, 16-bit RSSI pixel and 16-bit frequency.
            int dataSize = 6;
            captured = 0;

            try
            {
                mainList = new List<BaseScDataModel>();
                byte[] singleDevData = new byte[dataSize];
                int currentIndex = 0;

                for (int i = 0; i < deviceCount; i++)
                {
                    MainScreenModel model = null;
                    Buffer.BlockCopy(hexDevicesData, currentIndex, singleDevData, 0, dataSize);
                    // The type comes from the loop position i, not from the index stored in the
                    // block.
                    if (i <= 5)
                    {
                        // 1. Parse the Data
                        if (!ParseMainScreenData(out model, singleDevData, _mainScreenCellMinRSSIRange, _mainScreenCellMaxRSSIRange, _mainScreenCellMinPixRange, _mainScreenCellMaxPixRange))
                        {
                            return false;
                        }
                        model.Type = ModeCategoryModule.Cell.ToString();
                        model.Threshold = thresholds[0];
                        if (model.RSSI >= thresholds[0])
                            captured++;
                    }
                    else
                    {
                        // 1. Parse the Data
                        if (!ParseMainScreenData(out model, singleDevData, _mainScreenWifiMinRSSIRange, _mainScreenWifiMaxRSSIRange, _mainScreenWifiMinPixRange, _mainScreenWifiMaxPixRange))
                        {
                            return false;
                        }
                        // Blocks past 19 use the third threshold, the one
                        // ParseEntityMainScreenData scales from the Bluetooth pixel.
                        if (i > 5 && i <= 19)
                        {
                            model.Type = ModeCategoryModule.WiFi_2_4.ToString();
                            model.Threshold = thresholds[1];
                            if (model.RSSI >= thresholds[1])
                                captured++;
                        }
                        else
                        {
                            model.Type = ModeCategoryModule.WiFi_5.ToString();
                            model.Threshold = thresholds[2];
                            if (model.RSSI >= thresholds[2])
                                captured++;
                        }
                    }
                    // 3. Collect the data
                    mainList.Add(model);
                    // 4. Move to the next index
                    currentIndex = currentIndex + dataSize;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decodes one six-byte block; the RSSI is scaled with the given ranges while index and
        /// frequency are taken as raw 16-bit values.
        /// </summary>
        private bool ParseMainScreenData(out MainScreenModel devData, byte[] hexDevData, int minRSSIRange, int maxRSSIRange, int minPixRange, int maxPixRange)
        {
            // If the Parser fails set to null - safety
            devData = null;
            try
            {
                // Model - Single Device
                devData = new MainScreenModel();

                // --- Data Slices from Device datablock for Data ---
                // Device Index
                byte[] indexData = new byte[2];
                Buffer.BlockCopy(hexDevData, 0, indexData, 0, 2);
                devData.Index = BitConverter.ToInt16(indexData, 0);


                // RSSI
                byte[] rssiData = new byte[2];
                Buffer.BlockCopy(hexDevData, 2, rssiData, 0, 2);
                // A pixel outside the pixel range scales outside the dBm window rather than being
                // clamped; e.g. 130 on the cell range gives -85 + 130/120 × 60 = -20.
                devData.RSSI = CalculateScaling(BitConverter.ToInt16(rssiData, 0), minPixRange, maxPixRange, minRSSIRange, maxRSSIRange);



                // Frequency
                byte[] freqData = new byte[2];
                Buffer.BlockCopy(hexDevData, 4, freqData, 0, 2);
                // The frequency is stored as sent, with no conversion from a channel number.
                devData.Frequency = BitConverter.ToInt16(freqData, 0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Cell snapshot layout: header, three 12-byte device blocks from offset 20, then the
        /// threshold pixel at 56, the attenuation code at 58 and the watermark flag at 60; 20 + 3 ×
        /// 12 = 56.
        /// </summary>
        public bool ParseEntityCellData(out EntityBaseModel entity, byte[] data, string Mode, string screenPage)
        {
            entity = null;
            int deviceCount = 3;
            try
            {
                // Headder Information
                byte[] entityHeaderDataArray = new byte[19];
                Buffer.BlockCopy(data, 0, entityHeaderDataArray, 0, 19);
                EntityHeaderModel header = new EntityHeaderModel();
                if (!GetEntityInformationHeader(ref header, ref entityHeaderDataArray)) { return false; }

                // Additional Settings
                entity = new EntityBaseModel(header);
                byte[] thresholdData = new byte[2];
                // Threshold and attenuation are 16-bit values in machine byte order.
                Buffer.BlockCopy(data, 56, thresholdData, 0, 2);
                byte[] attenuationData = new byte[2];
                Buffer.BlockCopy(data, 58, attenuationData, 0, 2);
                int[] attMinMax = GetAttenuationAndMinMax(attenuationData);
                // Same rule as the page path: 0 gives 5 s, anything else 30 s.
                int watermarkTimer = data[60] == 0 ? 5 : 30;
                var thresholdPixel = BitConverter.ToInt16(thresholdData, 0);
                // The threshold pixel is scaled onto the window chosen by the attenuation code, so
                // the same pixel yields a different dBm under a different code.
                var initialThreshold = CalculateScaling(thresholdPixel, _screenCellMinPixRange, _screenCellMaxPixRange, attMinMax[1], attMinMax[2]);

                entity.Settings = new object[] { initialThreshold, attMinMax, watermarkTimer };
                entity.ScreenPage = screenPage;
                entity.Mode = Mode;

                // The copied block runs to the end of the buffer; only the first 36 bytes are read
                // as devices.
                byte[] deviceData = new byte[data.Length - 20];
                Buffer.BlockCopy(data, 20, deviceData, 0, data.Length - 20);

                int[] cellMinMax = { attMinMax[1], attMinMax[2] };
                // No dataSize is passed, so the default of 12 selects ParseCellScreenData.
                if (!LoopCellScreenData(out List<BaseScDataModel> cellData, deviceData, out int captured, initialThreshold, watermarkTimer, deviceCount, cellMinMax)) { return false; }

                entity.ScreenData = cellData;
                entity.Captured = captured;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Shared by both cell formats: dataSize 12 parses snapshot blocks and any other size
        /// parses compact page blocks; every device gets the same threshold and watermark timer.
        /// </summary>
        private bool LoopCellScreenData(out List<BaseScDataModel> cellList, byte[] hexDevicesData, out int captured, int threshold, int watermarkTimer, int deviceCount, int[] minMax, int dataSize = 12)
        {
            cellList = null;
            captured = 0;

            try
            {
                cellList = new List<BaseScDataModel>();
                byte[] singleDevData = new byte[dataSize];
                int currentIndex = 0;

                for (int i = 0; i < deviceCount; i++)
                {
                    CellScreenModel model = null;
                    Buffer.BlockCopy(hexDevicesData, currentIndex, singleDevData, 0, dataSize);
                    // The branch relies on 12 being the snapshot size; the page path passes 3.
                    if (dataSize == 12)
                    {
                        // 1. Parse the Data
                        if (!ParseCellScreenData(out model, singleDevData, minMax)) { return false; }
                    }
                    else
                    {
                        // 1. Parse the Data
                        if (!ParseCellPageScreenData(out model, i, singleDevData, minMax)) { return false; }
                    }
                    // A device counts as captured when its RSSI is at or above the threshold; in
                    // the 12-byte format the RSSI compared is the raw 16-bit value, not a scaled
                    // one.
                    if (model.RSSI >= threshold)
                        captured++;

                    model.Threshold = threshold;
                    model.WatermarkTimer = watermarkTimer;
                    // 3. Collect the data
                    cellList.Add(model);
                    // 4. Move to the next index
                    currentIndex = currentIndex + dataSize;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decodes one three-byte page device: byte 0 is the RSSI pixel, byte 1 the watermark
        /// pixel, byte 2 the band number; the index is the position within the record.
        /// </summary>
        private bool ParseCellPageScreenData(out CellScreenModel devData, int index, byte[] hexDevData, int[] minMax)
        {
            // If the Parser fails set to null - safety
            devData = null;

            try
            {
                // Model - Single Device
                devData = new CellScreenModel();
                // --- Data Slices from Device datablock for Data ---
                // Device Index
                devData.Index = index;

                // RSSI
                devData.RSSI = CalculateScaling(hexDevData[0], _screenCellMinPixRange, _screenCellMaxPixRange, minMax[0], minMax[1]);

                // Watermark Level
                devData.Watermark = CalculateScaling(hexDevData[1], _screenCellMinPixRange, _screenCellMaxPixRange, minMax[0], minMax[1]);

                // Band Number
                devData.BandNumber = hexDevData[2];

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Twelve-byte snapshot device: index at 0, band at 2, watermark pixel at 6, RSSI at 8 and
        /// frequency at 10, each 16-bit; bytes 4 and 5 are not read.
        /// </summary>
        private bool ParseCellScreenData(out CellScreenModel devData, byte[] hexDevData, int[] minMax)
        {
            // If the Parser fails set to null - safety
            devData = null;

            try
            {
                // Model - Single Device
                devData = new CellScreenModel();
                // --- Data Slices from Device datablock for Data ---
                // Device Index
                byte[] indexData = new byte[2];
                Buffer.BlockCopy(hexDevData, 0, indexData, 0, 2);
                devData.Index = BitConverter.ToInt16(indexData, 0);

                // Band Number
                byte[] bandNumberData = new byte[2];
                Buffer.BlockCopy(hexDevData, 2, bandNumberData, 0, 2);
                devData.BandNumber = BitConverter.ToInt16(bandNumberData, 0);

                // Watermark Level
                byte[] watermarkData = new byte[2];
                Buffer.BlockCopy(hexDevData, 6, watermarkData, 0, 2);
                devData.Watermark = CalculateScaling(BitConverter.ToInt16(watermarkData, 0), _screenCellMinPixRange, _screenCellMaxPixRange, minMax[0], minMax[1]);

                // RSSI
                byte[] rssiData = new byte[2];
                Buffer.BlockCopy(hexDevData, 8, rssiData, 0, 2);
                // The RSSI is stored without scaling, while the watermark above is scaled onto
                // minMax.
                devData.RSSI = BitConverter.ToInt16(rssiData, 0);

                // Frequency
                byte[] freqData = new byte[2];
                Buffer.BlockCopy(hexDevData, 10, freqData, 0, 2);
                devData.Frequency = BitConverter.ToInt16(freqData, 0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Wi-Fi/Bluetooth snapshot layout: header, a 16-bit device count at offset 20, then count
        /// × 38 bytes of devices from offset 22.
        /// </summary>
        public bool ParseEntityWifiBTData(out EntityBaseModel entity, byte[] data, string Mode, string screenPage)
        {
            entity = null;
            try
            {
                byte[] entityHeaderDataArray = new byte[19];
                // Getting Header Info
                Buffer.BlockCopy(data, 0, entityHeaderDataArray, 0, 19);
                EntityHeaderModel header = new EntityHeaderModel();

                if (!GetEntityInformationHeader(ref header, ref entityHeaderDataArray)) { return false; }

                entity = new EntityBaseModel(header);

                byte[] deviceCount = new byte[2];
                // The count doubles as the entity's Captured value and as the number of blocks to
                // read.
                Buffer.BlockCopy(data, 20, deviceCount, 0, 2);
                entity.Captured = BitConverter.ToInt16(deviceCount, 0);
                entity.ScreenPage = screenPage;
                entity.Mode = Mode;

                // A count larger than the remaining bytes allow makes the device copy throw, and
                // the whole snapshot returns false.
                byte[] deviceDataArray = new byte[data.Length - 22];
                Buffer.BlockCopy(data, 22, deviceDataArray, 0, data.Length - 22);

                if (!LoopWiFiBTDevicesData(out List<BaseScDataModel> wifiData, deviceDataArray, entity.Captured, Mode)) { return false; }

                entity.ScreenData = wifiData;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Cuts deviceCount blocks of 38 bytes and parses each as Wi-Fi or Bluetooth according to
        /// Mode.
        /// </summary>
        private bool LoopWiFiBTDevicesData(out List<BaseScDataModel> wifiList, byte[] hexDevicesData, int deviceCount, string Mode)
        {
            wifiList = null;

            try
            {
                wifiList = new List<BaseScDataModel>();
                byte[] singleDevData = new byte[38];
                var currentIndex = 0;

                for (int i = 0; i < deviceCount; i++)
                {
                    WiFiBluScreenModel wifiData = null;
                    // The same 38-byte buffer is reused for each device, so parsers must copy what
                    // they need out of it, as they do.
                    Buffer.BlockCopy(hexDevicesData, currentIndex, singleDevData, 0, 38);
                    // Mode must equal "WiFi" or "BT" exactly; any other string parses nothing and
                    // a null entry is added for each device.
                    switch (Mode)
                    {
                        case "WiFi": if (!ParseWiFiDeviceData(out wifiData, singleDevData)) return false; break;
                        case "BT": if (!ParseBTDeviceData(out wifiData, singleDevData)) return false; break;
                    }
                    // Add to the list of wifi devices captured during the scan
                    wifiList.Add(wifiData);
                    // Move the pointer the beginning of base item data in hex array
                    currentIndex = currentIndex + 38;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 38-byte layout: 16-bit index at 0, 16-bit RSSI at 2, 16-bit channel at 4, 12 ASCII hex
        /// characters of MAC at 6 and a 20-byte name field at 18.
        /// </summary>
        private bool ParseWiFiDeviceData(out WiFiBluScreenModel devData, byte[] hexDevData)
        {
            try
            {
                // Model - Single Device
                devData = new WiFiBluScreenModel();
                // --- Data Slices from Device datablock for Data ---
                // Device Index
                byte[] indexData = new byte[2];
                Buffer.BlockCopy(hexDevData, 0, indexData, 0, 2);
                devData.Index = BitConverter.ToInt16(indexData, 0);
                devData.ID = devData.Index;

                // RSSI
                byte[] rssiData = new byte[2];
                Buffer.BlockCopy(hexDevData, 2, rssiData, 0, 2);
                devData.RSSI = BitConverter.ToInt16(rssiData, 0);

                // Channel
                byte[] chanData = new byte[2];
                Buffer.BlockCopy(hexDevData, 4, chanData, 0, 2);
                devData.Channel = BitConverter.ToInt16(chanData, 0).ToString();

                // MAC
                var macAdd = System.Text.RegularExpressions.Regex.Replace(new System.Text.ASCIIEncoding().GetString(hexDevData, 6, 12), ".{2}", "$0:");
                // The regex puts a colon after every two characters and the last one is cut, so
                // "A1B2C3D4E5F6" becomes "A1:B2:C3:D4:E5:F6"; ASCII decoding always yields 12
                // characters here, so the cut is never on an empty string.
                devData.Mac_Add = macAdd.Substring(0, macAdd.Length - 1);

                byte[] macIDData = new byte[20];
                Buffer.BlockCopy(hexDevData, 18, macIDData, 0, 20);
                // The 20 bytes after the MAC are decoded as the network name, or "Hidden" when all
                // are zero.
                devData.Mac_ID = GetID(macIDData);

                return true;
            }
            catch (Exception)
            {
                devData = null;
                return false;
            }
        }

        /// <summary>
        /// Same 38-byte layout as the Wi-Fi parser; only the channel field is interpreted
        /// differently.
        /// </summary>
        private bool ParseBTDeviceData(out WiFiBluScreenModel devData, byte[] hexDevData)
        {
            // The model is created before the try, so after a failure devData holds a partly
            // filled model while the method returns false.
            devData = new WiFiBluScreenModel();
            try
            {
                // Device Index
                byte[] indexData = new byte[2];
                Buffer.BlockCopy(hexDevData, 0, indexData, 0, 2);
                devData.Index = BitConverter.ToInt16(indexData, 0);
                devData.ID = devData.Index;

                // RSSI
                byte[] rssiData = new byte[2];
                Buffer.BlockCopy(hexDevData, 2, rssiData, 0, 2);
                devData.RSSI = BitConverter.ToInt16(rssiData, 0);

                // Channel
                byte[] chanData = new byte[2];
                Buffer.BlockCopy(hexDevData, 4, chanData, 0, 2);
                // A channel field of 0 marks classic Bluetooth; any other value marks Bluetooth
                // LE.
                devData.Channel = BitConverter.ToInt16(chanData, 0) == 0 ? ModeCategoryModule.BT.ToString() : ModeCategoryModule.BTLE.ToString();

                // MAC
                var macAdd = System.Text.RegularExpressions.Regex.Replace(new System.Text.ASCIIEncoding().GetString(hexDevData, 6, 12), ".{2}", "$0:");
                devData.Mac_Add = macAdd.Substring(0, macAdd.Length - 1);

                byte[] macIDData = new byte[20];
                Buffer.BlockCopy(hexDevData, 18, macIDData, 0, 20);
                devData.Mac_ID = GetID(macIDData);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills header from the 19-byte header: 16-bit size at 0, bytes 2 and 3 unread, longitude
        /// at 4, latitude at 8 and a 7-byte GPS time at 12.
        /// </summary>
        private bool GetEntityInformationHeader(ref EntityHeaderModel header, ref byte[] hexHeaderData)
        {
            try
            {
                // GET REPORT SIZE
                byte[] sizeData = new byte[2];
                // The size is read as a signed 16-bit value, so values above 32767 come out
                // negative.
                Buffer.BlockCopy(hexHeaderData, 0, sizeData, 0, 2);
                header.ReportBites = BitConverter.ToInt16(sizeData, 0);

                // GET GPS POSITION
                byte[] gpsPos = new byte[4];

                // Long
                Buffer.BlockCopy(hexHeaderData, 4, gpsPos, 0, 4);
                // The same four-byte buffer is reused for longitude and latitude; each is
                // converted before the next copy overwrites it.
                header.GpsLong = GetLongLat(gpsPos);

                // Lat
                Buffer.BlockCopy(hexHeaderData, 8, gpsPos, 0, 4);
                header.GpsLat = GetLongLat(gpsPos);

                // GET GPS DateTime
                byte[] gpsDateTime = new byte[7];
                Buffer.BlockCopy(hexHeaderData, 12, gpsDateTime, 0, 7);
                // An impossible date such as month 0 makes the DateTime constructor throw, and the
                // header is reported as failed.
                header.GpsDateTime = GetGPSDateTime(gpsDateTime);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same layout as GetEntityInformationHeader, but the values go onto the log itself and the
        /// size is appended to ReportBites instead of replacing a field.
        /// </summary>
        public bool GetLogInformationHeader(ref LogModel logModel, ref byte[] hexHeaderData)
        {
            try
            {
                // GET REPORT SIZE
                byte[] sizeData = new byte[2];
                Buffer.BlockCopy(hexHeaderData, 0, sizeData, 0, 2);
                // Appends rather than sets, so each call adds one more size to the list.
                logModel.ReportBites.Add(BitConverter.ToInt16(sizeData, 0));

                // GET GPS POSITION
                byte[] gpsPos = new byte[4];

                // Long
                Buffer.BlockCopy(hexHeaderData, 4, gpsPos, 0, 4);
                logModel.GpsLong = GetLongLat(gpsPos);

                // Lat
                Buffer.BlockCopy(hexHeaderData, 8, gpsPos, 0, 4);
                logModel.GpsLat = GetLongLat(gpsPos);

                // GET GPS DateTime
                byte[] gpsDateTime = new byte[7];
                Buffer.BlockCopy(hexHeaderData, 12, gpsDateTime, 0, 7);
                logModel.GpsDateTime = GetGPSDateTime(gpsDateTime);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// CalculateScaling
        /// </summary>
        private int CalculateScaling(int old_value, int old_min, int old_max, int new_min, int new_max)
        {
            //(value-input_start)/(input_end-input_start) * (output_end-output_start) + output_start
            return Convert.ToInt32(decimal.Round((Convert.ToDecimal(old_value) - Convert.ToDecimal(old_min)) / (Convert.ToDecimal(old_max) - Convert.ToDecimal(old_min)) * (Convert.ToDecimal(new_max) - Convert.ToDecimal(new_min)) + Convert.ToDecimal(new_min)));
        }

        /// <summary>
        /// GetFrequencyOfWifi_5_Band
        /// </summary>
        private int GetFrequencyOfWifi_5_Band(int channel)
        {
            // Slots 1 to 6 come from the table, 7 to 25 step 20 MHz up from 5220 and 26 to 29 step
            // 20 MHz up from 5745; anything else returns 0.
            int value = 0;
            // The table entries are not evenly spaced: slots 2 to 6 step by 10 MHz from 5180.
            int[] channels = { 5160, 5180, 5190, 5200, 5210, 5220 };
            if (channel > 0 && channel < 7)
            {
                value = channels[channel - 1];
            }
            else if (channel >= 7 && channel <= 25)
            {
                // Slot 7 gives 5220 again, the same as slot 6; slot 25 gives 5220 + 18 × 20 =
                // 5580.
                value = ((channel - 7) * 20) + 5220;
            }
            else if (channel > 25 && channel <= 29)
            {
                // Slot 26 gives 5765 and slot 29 gives 5825.
                value = ((channel - 25) * 20) + 5745;
            }
            return value;
        }

        /// <summary>
        /// Channel 0, negative values and channels above 14 all return 0.
        /// </summary>
        private int GetFrequencyOfWifi_2_4_Band(int channel)
        {
            // Ch 1 - Ch 13: 2412 + 5 per channel, Ch 14: 2484
            int value = 0;
            if (channel > 0 && channel <= 13)
            {
                // E.g. channel 6 gives 2412 + 5 × 5 = 2437.
                value = ((channel - 1) * 5) + 2412;
            }
            else if (channel == 14)
            {
                value = 2484;
            }
            return value;
        }

        /// <summary>
        /// Maps the frequency-screen scan-time code to milliseconds; codes 0, 1 and any value above
        /// 4 give 0.
        /// </summary>
        private int GetMilliSecMeasurementFreqScreen(byte data)
        {
            int milliseconds;

            switch (data)
            {
                case 2: milliseconds = 100; break;
                case 3: milliseconds = 1000; break;
                case 4: milliseconds = 10000; break;
                default: milliseconds = 0; break;
            }

            return milliseconds;
        }

        /// <summary>
        /// Returns {attenuation, min, max}; callers scale with elements 1 and 2.
        /// </summary>
        private int[] GetAttenuationAndMinMaxFreqScreen(byte data)
        {
            // Min and Max are flipped on the system
            // 0 : -80   - 0
            // 1 : -90   - -10
            // 2 : -100  - -20
            // 3 : -110  - -30

            int min = -110;
            // These defaults and att -1 are what an unknown code returns, so a code of 7 gives
            // {-1, -110, -30}.
            int max = -30;
            int att = -1;

            // Each step of the code lowers both bounds by 10 dBm and raises the attenuation by 10.
            switch (data)
            {
                case 0: min = -80; max = 0; att = 0; break;
                case 1: min = -90; max = -10; att = 10; break;
                case 2: min = -100; max = -20; att = 20; break;
                case 3: min = -110; max = -30; att = 30; break;
                default:
                    break;
            }

            // Returning the Attenuation since this is also the topper for the scaling
            return new int[] { att, min, max };
        }

        /// <summary>
        /// GetAttenuationAndMinMax
        /// </summary>
        private int[] GetAttenuationAndMinMax(byte[] data)
        {
            // Min and Max are flipped on the system
            // 0  : -50  - 0
            // 1  : -55  - -5
            // 2  : -60  - -10
            // 3  : -65  - -15
            // 4  : -70  - -20
            // 5  : -75  - -25
            // 6  : -80  - -30
            // 7  : -85  - -35
            // 8  : AUTO - Device
            // 90 : AUTO - Watermark

            int att = BitConverter.ToInt16(data, 0);
            // An unlisted code keeps these defaults with attenuation -1, e.g. code 9 gives {-1,
            // -90, -40}.
            var min = -90;
            var max = -40;
            var outAtt = -1;

            // The code is compared as a 16-bit number, so 90 arrives as a two-byte value, not a
            // single byte.
            switch (att)
            {
                case 0: min = -50; max = 0; outAtt = 30; break;
                case 1: min = -55; max = -5; outAtt = 25; break;
                case 2: min = -60; max = -10; outAtt = 20; break;
                case 3: min = -65; max = -15; outAtt = 15; break;
                case 4: min = -70; max = -20; outAtt = 10; break;
                case 5: min = -75; max = -25; outAtt = 5; break;
                case 6: min = -80; max = -30; outAtt = 0; break;
                case 7: min = -85; max = -35; outAtt = 0; break;
                case 8: min = -90; max = -40; outAtt = 0; break;
                case 90: min = -90; max = -40; outAtt = 0; break;
                default:
                    break;
            }

            // Element 0 is the attenuation and elements 1 and 2 the dBm window that cell pixels
            // are scaled onto.
            return new int[] { outAtt, min, max };
        }

        /// <summary>
        /// GetID
        /// </summary>
        private string GetID(byte[] data)
        {
            // Checking if its a null since I don't hard code a byte so it does not contain null if fine of the ID wasn't empty
            if (data == null || data.Length == 0) return string.Empty;

            // A null or empty array has already returned an empty string, so decoding starts with
            // at least one byte.
            ASCIIEncoding ascii = new ASCIIEncoding();
            string clean = ascii.GetString(data, 0, data.Length);
            // Decodes the first data.Length bytes of the zeroed buffer, giving a string of NUL
            // characters of the same length for the comparison.
            string empty = ascii.GetString(emptyHex, 0, data.Length);
            // A field of all zero bytes returns "Hidden"; otherwise embedded NULs are removed, so
            // "Net" padded with zeros becomes "Net".
            if (string.Equals(clean, empty))
                return "Hidden";
            else
                return clean.Replace("\0", "");
        }

        /// <summary>
        /// GetGPSDateTime
        /// </summary>
        private DateTime GetGPSDateTime(byte[] gpsDT)
        {
            // Seven bytes: 16-bit year in machine byte order, then one byte each for month, day,
            // hour, minute and second; the result has DateTimeKind.Unspecified.
            byte[] yearData = new byte[2];
            Buffer.BlockCopy(gpsDT, 0, yearData, 0, 2);
            int year = BitConverter.ToInt16(yearData, 0);
            int month = gpsDT[2];
            int day = gpsDT[3];

            int hour = gpsDT[4];
            int minute = gpsDT[5];
            int sec = gpsDT[6];

            // Values outside DateTime's ranges throw ArgumentOutOfRangeException; the header
            // readers catch it and return false.
            return new DateTime(year, month, day, hour, minute, sec);
        }

        /// <summary>
        /// IsDateTimeIncreasing
        /// </summary>
        private bool IsDateTimeIncreasing(DateTime Start, DateTime End)
        {
            // Returns true only when Start is strictly earlier; equal times return false.
            int result = DateTime.Compare(Start, End);
            if (result < 0)
            {
                return true;

            }
            return false;
        }

        /// <summary>
        /// GetBandNumberFromFreq
        /// </summary>
        private int GetBandNumberFromFreq(int freq)
        {
            // Bounds are exclusive, so 1950 gives 1, 1750 gives 3, and an edge value such as 1920
            // or 1900 gives 0.
            if (freq > 1920 && freq < 1980)
            {
                return 1;
            }
            else if (freq > 1895 && freq < 1900)
            {
                return 2;
            }
            else if (freq > 1710 && freq < 1785)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// GetLongLat
        /// </summary>
        private string GetLongLat(byte[] gpsLongLat)
        {
            // Recovers a coordinate from a signed 32-bit value at machine byte order. Because ~x +
            // 1 equals -x, multiplying by -1e-7 gives x / 10^7. For example, x = 515000049 gives
            // 51.5000049, which rounds to "51.50000" at five places. ToString uses the current
            // culture, so the decimal separator depends on the machine locale.
            decimal resolution = -1m / 10000000m;
            return decimal.Round((~BitConverter.ToInt32(gpsLongLat, 0) + 1) * resolution, 5).ToString();
        }
    }
}
