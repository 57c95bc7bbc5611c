/*
 * Builds an Excel workbook over COM from a list of captured entities and then shows it to the
 * user. GenerateReport runs the steps in order: CreateExcelRef, a 218-column header row at row 1,
 * one sheet row per screen data item from row 2 on, then the Excel window is made visible. Each
 * row repeats its entity's seven summary columns. The other cells are read by reflection from the
 * property whose name matches a column key, on the screen model type that the entity's Mode
 * selects. The finally block releases the COM references held in fields, whether the build
 * succeeded or not.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Yorkie_Pro.Models;
using Excel = Microsoft.Office.Interop.Excel;

namespace Yorkie_Pro.Services
{
    public partial class ExportToExcel
    {
        /// <summary>
        /// Entities to export, kept by reference from the constructor; when this is null or empty,
        /// GenerateReport writes nothing.
        /// </summary>
        private List<EntityBaseModel> dataToPrint;
        /// <summary>
        /// COM objects used by the report; GenerateReport's finally block releases each one, and
        /// ReleaseObject skips any that are still null.
        /// </summary>
        private Excel.Application _excelApp = null;
        private Excel.Workbooks _books = null;
        private Excel._Workbook _book = null;
        private Excel.Sheets _sheets = null;
        private Excel._Worksheet _sheet = null;
        private Excel.Range _range = null;
        private Excel.Font _font = null;
        private object _optionalValue = Missing.Value;

        #region constructors
        public ExportToExcel(List<EntityBaseModel> entityList)
        {
            dataToPrint = entityList;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Any exception from the build steps is caught here and shown in a message box, so callers
        /// never see it.
        /// </summary>
        public void GenerateReport()
        {
            try
            {
                if (dataToPrint != null)
                {
                    if (dataToPrint.Count > 0)
                    {
                        Mouse.SetCursor(Cursors.Wait);
                        CreateExcelRef();
                        FillHeader();
                        FillSheetEntities();
                        OpenReport();
                        Mouse.SetCursor(Cursors.Arrow);
                    }
                }

            }
            catch (Exception)
            {
                MessageBox.Show("Error while generating Excel report");
            }
            finally
            {
                // Released from the innermost object outward, with the Application last.
                ReleaseObject(_font);
                ReleaseObject(_range);
                ReleaseObject(_sheet);
                ReleaseObject(_sheets);
                ReleaseObject(_book);
                ReleaseObject(_books);
                ReleaseObject(_excelApp);
            }
        }

        #endregion

        #region Private methods


        /// <summary>
        /// Showing the Excel window hands the finished workbook to the user; nothing here saves it
        /// to disk.
        /// </summary>
        private void OpenReport()
        {
            _excelApp.Visible = true;
        }

        /// <summary>
        /// Display header: 18 labelled columns followed by RSSI 0 to RSSI 199, 218 in all. Their
        /// order must match the property keys used in FillSheetEntities.
        /// </summary>
        private void FillHeader()
        {
            List<object> headers = new List<object>
            {
                "Entity Index",
                "Screen",
                "DateTime",
                "Page",
                "Captured",
                "GPS Latitude",
                "GPS Longitude",
                "Data Index",
                "Threshold (dBm)",
                "Watermark (dBm)",
                "Frequency (MHz)",
                "Channel",
                "SSID/ID",
                "Mac Address" ,
                "Type" ,
                "WatermarkTimer (s)" ,
                "Band Number" ,
                "Domain Scan Time (ms)" ,
            };


            for (int i = 0; i < 200; i++)
            {
                headers.Add($"RSSI {i} (dBm)");
            }
            object[] header = headers.ToArray();

            CreateHeader(header);

            FillSheetEntities();
        }

        /// <summary>
        /// Writes the data rows; errors are logged to the console and rethrown so that
        /// GenerateReport's catch reports them.
        /// </summary>
        private void FillSheetEntities()
        {
            try
            {
                // Column keys, not display text: from index 7 on, each key is looked up as a
                // property name on the screen model, so renaming a model property empties its
                // column. Key 18 is RSSI, then RSSI1 to RSSI199, which gives the same 218 columns
                // as the display header.
                var headers = new List<object> {
                "Entity Index",
                "Screen",
                "DateTime",
                "Page",
                "Captured",
                "GPS Latitude",
                "GPS Longitude",
                "Index",
                "Threshold",
                "Watermark",
                "Frequency",
                "Channel",
                "Mac_ID",
                "Mac_Add",
                "Type" ,
                "WatermarkTimer" ,
                "BandNumber" ,
                "DomainScanTime" ,
                "RSSI"
            };
                for (int i = 1; i < 200; i++)
                {
                    headers.Add($"RSSI{i}");
                }
                var header = headers.ToArray();

                // Row 1 holds the header, so data starts at row 2. Each entity then moves the row
                // on by its screen item count: an entity with 3 items fills rows 2 to 4, and the
                // next entity starts at row 5.
                var position = 2;
                foreach (var item in dataToPrint)
                {
                    // The seven summary columns, repeated on every row of this entity; WriteData
                    // and WriteDataFA place them in columns 0 to 6.
                    var entityData = new List<string>() {
                    item.EtityIndex.ToString(),
                    item.Mode,
                    item.GpsDateTime.ToString("MM/dd/yyyy HH:mm:ss"),
                    item.ScreenPage.ToString() ,
                    item.Captured.ToString() ,
                    item.GpsLat.ToString() ,
                    item.GpsLong.ToString()
                };

                    // Mode picks the model type whose properties are read. A Mode that matches no
                    // case writes nothing, yet the row still moves on by ScreenData.Count.
                    switch (item.Mode)
                    {
                        case "WiFi":
                        case "BT":
                        case "BTLE":
                            WriteData<WiFiBluScreenModel>(header, item.ScreenData, position, entityData);
                            break;
                        case "Cell":
                            WriteData<CellScreenModel>(header, item.ScreenData, position, entityData);
                            break;
                        case "Main":
                            WriteData<MainScreenModel>(header, item.ScreenData, position, entityData);
                            break;
                        case "FA":
                            // FA rows need the typed RSSI list, so the items are converted to
                            // FreqAnaScreenModel first.
                            List<FreqAnaScreenModel> FAdata = new List<FreqAnaScreenModel>();
                            // The cast throws if any item is not a FreqAnaScreenModel, which fails
                            // the whole report.
                            item.ScreenData.ForEach(faData => { FAdata.Add((FreqAnaScreenModel)faData); });
                            WriteDataFA<FreqAnaScreenModel>(header, FAdata, position, entityData);
                            break;
                    }
                    position += item.ScreenData.Count;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Builds a rows-by-columns block of values and writes it with one AddExcelRows call,
        /// starting at column A of positionRow.
        /// </summary>
        private void WriteData<T>(object[] header, List<BaseScDataModel> data, int positionRow, List<string> entityData)
        {
            var values = new object[data.Count, header.Length];

            for (int i = 0; i < data.Count; i++)
            {
                var currentData = data[i];
                for (int j = 0; j < header.Length; j++)
                {
                    // Columns 0 to 6 come from the entity; the rest come from the property of T
                    // named by the header key, and a key with no such property leaves the cell
                    // null. For a MainScreenModel, key RSSI (column 18) takes its single RSSI
                    // value, while keys such as Channel stay empty.
                    if (j >= 0 && j <= 6)
                        values[i, j] = entityData[j];
                    else
                    {
                        if (typeof(T).GetProperty(header[j].ToString()) != null)
                        {
                            var prop = typeof(T).InvokeMember(header[j].ToString(), BindingFlags.GetProperty, null, currentData, null);
                            values[i, j] = prop == null ? "" : prop.ToString();
                        }
                    }
                }
            }
            var range = "A" + positionRow.ToString();
            AddExcelRows(range, data.Count, header.Length, values);
        }

        /// <summary>
        /// Works like WriteData, except that from column 18 on, column j takes RSSI[j - 18].
        /// Filling all 218 columns therefore needs at least 200 RSSI values; a shorter list throws
        /// and fails the report.
        /// </summary>
        private void WriteDataFA<T>(object[] header, List<FreqAnaScreenModel> data, int positionRow, List<string> entityData)
        {
            var values = new object[data.Count, header.Length];

            for (int i = 0; i < data.Count; i++)
            {
                var currentData = data[i];
                for (int j = 0; j < header.Length; j++)
                {
                    if (j >= 0 && j <= 6)
                        values[i, j] = entityData[j];
                    else if(j >= 18)
                    {
                        values[i, j] = currentData.RSSI[j - 18];
                    }
                    else
                    {
                        if (typeof(T).GetProperty(header[j].ToString()) != null)
                        {
                            var prop = typeof(T).InvokeMember(header[j].ToString(), BindingFlags.GetProperty, null, currentData, null);
                            values[i, j] = prop == null ? "" : prop.ToString();
                        }
                    }
                }
            }
            var range = "A" + positionRow.ToString();
            AddExcelRows(range, data.Count, header.Length, values);
        }

        /// <summary>
        /// Writes one header row of T's public property names at the given row, bolds it and
        /// returns the names.
        /// </summary>
        private object[] CreateHeader<T>(int position)
        {
            var propertyInfos = typeof(T).GetProperties();
            List<object> headers = new List<object>();
            for (int i = 0; i < propertyInfos.Length; i++)
            {
                headers.Add(propertyInfos[i].Name);
            }
            object[] header = headers.ToArray();

            AddExcelRows("A" + position.ToString(), 1, header.Length, header);
            SetHeaderStyle();
            return header;
        }

        /// <summary>
        /// Writes the header at A1, sizes the columns to fit, then bolds it.
        /// </summary>
        private void CreateHeader(object[] header)
        {
            AddExcelRows("A1", 1, header.Length, header);
            AutoFitColumns("A1", 1, header.Length);
            SetHeaderStyle();
        }

        private void CreateEntityHeader(string position, object[] header)
        {
            AddExcelRows(position, 1, header.Length, header);
            SetHeaderStyle();
        }


        /// <summary>
        /// Bolds the font of whatever range _range refers to at the moment of the call.
        /// </summary>
        private void SetHeaderStyle()
        {
            _font = _range.Font;
            _font.Bold = true;
        }


        /// <summary>
        /// Releases one COM reference. A failure is shown in a message box instead of being thrown,
        /// and a full garbage collection runs after every call.
        /// </summary>
        private void ReleaseObject(object obj)
        {
            if (obj == null) return;

            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                MessageBox.Show(ex.Message);
            }
            finally
            {
                GC.Collect();
            }
        }

        #endregion

    }
}
