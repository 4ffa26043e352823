using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace TView
{
    /// <summary>
    /// Exports a chart to an Excel 97-2003 workbook (.xls, BIFF8). One sheet, named after the
    /// chart, holds two columns a curve: its times and its values, in the units shown. The first
    /// row holds the curve's name, the second "Time" and what the values are, then a point a row.
    /// </summary>
    public static class xls
    {
        // The limits of the BIFF8 format.
        private const int MAX_ROWS = 65536;
        private const int MAX_COLUMNS = 256;
        private const int HEADER_ROWS = 2;

        /// <summary>
        /// Writes the chart's curves; what could not be written (past the format's limits) comes
        /// back as warnings.
        /// </summary>
        public static List<string> write(ChartData chart, string filename)
        {
            List<string> warnings = new List<string>();
            HSSFWorkbook workbook = new HSSFWorkbook();
            string sheet_name = WorkbookUtil.CreateSafeSheetName(string.IsNullOrEmpty(chart.Title) ? "Chart" : chart.Title);
            ISheet sheet = workbook.CreateSheet(sheet_name);

            ICellStyle time_style = workbook.CreateCellStyle();
            time_style.DataFormat = workbook.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");

            List<Curve> curves = chart.GetCurves();
            int num_curves = curves.Count;
            if (num_curves * 2 > MAX_COLUMNS)
            {
                num_curves = MAX_COLUMNS / 2;
                warnings.Add("Only the first " + num_curves + " of " + curves.Count + " curves were written: an .xls sheet has " + MAX_COLUMNS + " columns.");
            }

            for (int c = 0; c < num_curves; c++)
            {
                Curve curve = curves[c];
                int time_column = 2 * c;
                Cell(sheet, 0, time_column).SetCellValue(curve.Name);
                Cell(sheet, 1, time_column).SetCellValue("Time");
                Cell(sheet, 1, time_column + 1).SetCellValue(ChartData.AxisTitle(curve.ChannelType));

                List<(DateTime Time, double Value)> points = curve.GetPoints();
                int num_points = points.Count;
                if (num_points > MAX_ROWS - HEADER_ROWS)
                {
                    num_points = MAX_ROWS - HEADER_ROWS;
                    warnings.Add(curve.Name + ": only the first " + num_points + " of " + points.Count + " points were written: an .xls sheet has " + MAX_ROWS + " rows.");
                }
                for (int p = 0; p < num_points; p++)
                {
                    ICell time_cell = Cell(sheet, HEADER_ROWS + p, time_column);
                    time_cell.SetCellValue(points[p].Time);
                    time_cell.CellStyle = time_style;
                    Cell(sheet, HEADER_ROWS + p, time_column + 1).SetCellValue(ChartData.ToDisplay(curve.ChannelType, points[p].Value));
                }
                sheet.SetColumnWidth(time_column, 20 * 256);
                sheet.SetColumnWidth(time_column + 1, 18 * 256);
            }

            using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
            return warnings;
        }

        private static ICell Cell(ISheet sheet, int row_index, int column)
        {
            IRow row = sheet.GetRow(row_index) ?? sheet.CreateRow(row_index);
            return row.CreateCell(column);
        }
    }
}
