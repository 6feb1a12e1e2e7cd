// Stand-in for Spire.Xls (e-iceblue), which no registry here serves: only the members that
// Admin_ReportController.Export calls. It writes a real .xlsx through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Spire.Xls
{
    public enum FileFormat
    {
        Version2013
    }

    public class Worksheet
    {
        internal Worksheet(string name)
        {
            Name = string.IsNullOrEmpty(name) ? "Sheet1" : name;
            Rows = new List<object[]>();
        }

        internal string Name { get; private set; }

        internal List<object[]> Rows { get; private set; }

        // Puts the table's rows (under its column names when isFieldNameShown) from the given 1-based row.
        public void InsertDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn)
        {
            var rows = new List<object[]>();
            if (isFieldNameShown)
            {
                var header = new object[dataTable.Columns.Count];
                for (int i = 0; i < header.Length; i++)
                    header[i] = dataTable.Columns[i].ColumnName;
                rows.Add(header);
            }
            foreach (DataRow row in dataTable.Rows)
                rows.Add(row.ItemArray);
            // Rows are appended after any already stored, so a firstRow inside existing rows does
            // not overwrite them as in Spire.Xls.
            while (Rows.Count < firstRow - 1)
                Rows.Add(new object[0]);
            foreach (var row in rows)
            {
                var shifted = new object[firstColumn - 1 + row.Length];
                Array.Copy(row, 0, shifted, firstColumn - 1, row.Length);
                Rows.Add(shifted);
            }
        }
    }

    public class WorksheetsCollection : List<Worksheet>
    {
        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(name);
            base.Add(sheet);
            return sheet;
        }
    }

    public class Workbook : IDisposable
    {
        /// <summary>
        /// Starts with no worksheets, whereas a new Spire.Xls workbook holds three default sheets.
        /// </summary>
        public Workbook()
        {
            Worksheets = new WorksheetsCollection();
        }

        public WorksheetsCollection Worksheets { get; private set; }

        /// <summary>
        /// Ignores format and always writes .xlsx, whereas Spire.Xls saves in the format given.
        /// </summary>
        public void SaveToStream(Stream stream, FileFormat format)
        {
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
                var sheets = workbookPart.Workbook.AppendChild(new Sheets());
                uint id = 1;
                foreach (var worksheet in Worksheets)
                {
                    var part = workbookPart.AddNewPart<WorksheetPart>();
                    var data = new SheetData();
                    foreach (var values in worksheet.Rows)
                    {
                        var row = new Row();
                        foreach (var value in values)
                            row.AppendChild(Cell(value));
                        data.AppendChild(row);
                    }
                    part.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(data);
                    // Appends the position number to every sheet name after the first, unlike
                    // Spire.Xls.
                    sheets.AppendChild(new Sheet { Id = workbookPart.GetIdOfPart(part), SheetId = id, Name = worksheet.Name + (id > 1 ? id.ToString() : "") });
                    id++;
                }
                workbookPart.Workbook.Save();
            }
        }

        private static Cell Cell(object value)
        {
            if (value == null || value is DBNull)
                return new Cell();
            if (value is int || value is long || value is double || value is decimal || value is float)
                return new Cell { DataType = CellValues.Number, CellValue = new CellValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)) };
            return new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(value.ToString())) };
        }

        public void Dispose()
        {
        }
    }
}
