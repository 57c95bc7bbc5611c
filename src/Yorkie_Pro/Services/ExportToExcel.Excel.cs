using Excel = Microsoft.Office.Interop.Excel;

namespace Yorkie_Pro.Services
{
    /// <summary>
    /// The part of the export that talks to Excel's COM objects.
    /// </summary>
    public partial class ExportToExcel
    {
        /// <summary>
        /// Starts Excel hidden with one new workbook and takes its first worksheet.
        /// </summary>
        private void CreateExcelRef()
        {
            _excelApp = new Excel.Application();
            _books = _excelApp.Workbooks;
            _book = _books.Add(_optionalValue);
            _sheets = _book.Worksheets;
            _sheet = (Excel._Worksheet)_sheets[1];
        }

        /// <summary>
        /// Writes values, a rows x columns block, from cell on; the block stays in _range.
        /// </summary>
        private void AddExcelRows(string cell, int rows, int columns, object values)
        {
            _range = _sheet[cell, _optionalValue][rows, columns];
            _range.set_Value(_optionalValue, values);
        }

        private void AutoFitColumns(string cell, int rows, int columns)
        {
            _sheet[cell, _optionalValue][rows, columns].Columns.AutoFit();
        }
    }
}
