using System;
using System.Data;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelHelper
{
    public static class ShowExcelObj
    {
        /// <summary>
        /// Sends the table as an .xls attachment, a header row of the column names and then one row
        /// per DataRow, and ends the response. Cookies already appended are kept.
        /// </summary>
        public static void ShowExcel(DataTable dt, string fileName)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Sheet1");
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < dt.Columns.Count; c++)
                header.CreateCell(c).SetCellValue(dt.Columns[c].ColumnName);
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < dt.Columns.Count; c++)
                    row.CreateCell(c).SetCellValue(dt.Rows[r][c].ToString());
            }

            HttpResponse response = HttpContext.Current.Response;
            response.ClearContent();
            response.ContentType = "application/vnd.ms-excel";
            response.AddHeader("Content-Disposition", "attachment; filename=" + Uri.EscapeDataString(fileName));
            workbook.Write(response.OutputStream);
            response.End();
        }
    }
}
