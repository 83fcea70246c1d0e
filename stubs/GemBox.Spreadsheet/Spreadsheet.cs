// Stand-in for the GemBox spreadsheet component, which can't be had here. It holds only the
// members ExcelListFile calls and hands the work on to EPPlus. Rows and columns count from 0 as
// in GemBox; EPPlus counts from 1.
using System;
using System.Drawing;
using System.IO;
using OfficeOpenXml;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// The component's licence. The first key set stands and later ones are ignored. The free key
    /// gives the free mode with its limits; any other key can't be verified by this stand-in and is
    /// refused.
    /// </summary>
    public static class SpreadsheetInfo
    {
        private const string FreeLimitedKey = "FREE-LIMITED-KEY";
        internal const int FreeMaxWorksheets = 5;
        internal const int FreeMaxRows = 150;

        private static string licenseKey;

        public static void SetLicense(string serialKey)
        {
            if (licenseKey != null)
            {
                return;
            }
            if (serialKey != FreeLimitedKey)
            {
                throw new InvalidOperationException("License key '" + serialKey + "' can't be verified.");
            }
            licenseKey = serialKey;
        }

        internal static void CheckLicense()
        {
            if (licenseKey == null)
            {
                throw new InvalidOperationException("No license key is set: call SpreadsheetInfo.SetLicense first.");
            }
        }
    }

    public class ExcelFile
    {
        private readonly ExcelPackage package;

        public ExcelFile()
        {
            SpreadsheetInfo.CheckLicense();
            package = new ExcelPackage();
            Worksheets = new ExcelWorksheetCollection(package.Workbook.Worksheets);
        }

        public ExcelWorksheetCollection Worksheets { get; private set; }

        public void SaveXlsx(string path)
        {
            // Free mode limits
            if (package.Workbook.Worksheets.Count > SpreadsheetInfo.FreeMaxWorksheets)
            {
                // Exceeding the free limits throws InvalidOperationException in this stub, whereas
                // GemBox raises its FreeLimitReached event, which by default throws
                // FreeLimitReachedException.
                throw new InvalidOperationException("Free mode allows at most " + SpreadsheetInfo.FreeMaxWorksheets + " worksheets.");
            }
            foreach (OfficeOpenXml.ExcelWorksheet sheet in package.Workbook.Worksheets)
            {
                if (sheet.Dimension != null && sheet.Dimension.End.Row > SpreadsheetInfo.FreeMaxRows)
                {
                    throw new InvalidOperationException("Free mode allows at most " + SpreadsheetInfo.FreeMaxRows + " rows a worksheet.");
                }
            }
            package.SaveAs(new FileInfo(path));
        }
    }

    public class ExcelWorksheetCollection
    {
        private readonly ExcelWorksheets sheets;

        internal ExcelWorksheetCollection(ExcelWorksheets sheets)
        {
            this.sheets = sheets;
        }

        public ExcelWorksheet Add(string name)
        {
            return new ExcelWorksheet(sheets.Add(name));
        }
    }

    public class ExcelWorksheet
    {
        internal ExcelWorksheet(OfficeOpenXml.ExcelWorksheet sheet)
        {
            Cells = new CellRange(sheet);
            Columns = new ExcelColumnCollection(sheet);
        }

        public CellRange Cells { get; private set; }

        public ExcelColumnCollection Columns { get; private set; }
    }

    public class CellRange
    {
        private readonly OfficeOpenXml.ExcelWorksheet sheet;

        internal CellRange(OfficeOpenXml.ExcelWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public ExcelCell this[int row, int column]
        {
            get { return new ExcelCell(sheet.Cells[row + 1, column + 1]); }
        }
    }

    public class ExcelCell
    {
        private readonly ExcelRange range;

        internal ExcelCell(ExcelRange range)
        {
            this.range = range;
            Style = new CellStyle(range.Style);
        }

        public object Value
        {
            get { return range.Value; }
            set { range.Value = value; }
        }

        public CellStyle Style { get; private set; }
    }

    public class CellStyle
    {
        private readonly OfficeOpenXml.Style.ExcelStyle style;

        internal CellStyle(OfficeOpenXml.Style.ExcelStyle style)
        {
            this.style = style;
            Font = new ExcelFont(style.Font);
        }

        public string NumberFormat
        {
            get { return style.Numberformat.Format; }
            set { style.Numberformat.Format = value; }
        }

        public ExcelFont Font { get; private set; }
    }

    public class ExcelFont
    {
        public const int BoldWeight = 700;

        private readonly OfficeOpenXml.Style.ExcelFont font;

        internal ExcelFont(OfficeOpenXml.Style.ExcelFont font)
        {
            this.font = font;
        }

        public int Weight
        {
            set { font.Bold = value >= BoldWeight; }
        }

        public Color Color
        {
            set { font.Color.SetColor(value); }
        }
    }

    public class ExcelColumnCollection
    {
        private readonly OfficeOpenXml.ExcelWorksheet sheet;

        internal ExcelColumnCollection(OfficeOpenXml.ExcelWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public ExcelColumn this[int index]
        {
            get { return new ExcelColumn(sheet.Column(index + 1)); }
        }
    }

    public class ExcelColumn
    {
        private readonly OfficeOpenXml.ExcelColumn column;

        internal ExcelColumn(OfficeOpenXml.ExcelColumn column)
        {
            this.column = column;
        }

        public void AutoFit()
        {
            column.AutoFit();
        }
    }
}
