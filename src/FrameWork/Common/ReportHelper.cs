/*
 * Fills .xls report templates through NPOI with values from a DataSet, following a named Report
 * setting whose header and body sections map placeholder names to table columns. ExportReport
 * first clones every template sheet as an untouched copy, then scans each sheet: #sum(...)#,
 * #count#, #date# and #name# placeholders are replaced in place, and the rows holding $column$
 * placeholders form a block that is copied once per body data row, filled by GetBodyValue, typed
 * by SetICellValue and then removed. When a page size is set, the rows beyond it go to a new sheet
 * cloned from the untouched copy, and the page index carries into the sum and count placeholders.
 * Cells whose text puts an arithmetic operator next to a placeholder are evaluated by Compute. The
 * untouched copies are deleted before each workbook is saved as its own file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using System.IO;
using System.Runtime.CompilerServices;
using System.Web;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.Text.RegularExpressions;
using NPOI.HSSF.Util;
namespace DotNet.Framework.Common
{
    /// <summary>
    /// 报表自动生成帮助类
    /// </summary>
    public class ReportHelper
    {
        /// <summary>
        /// Header placeholder: the shortest text between two hash signs, such as #customer#; it is
        /// applied after #sum, #count# and #date# are replaced, so it only meets the names that
        /// remain.
        /// </summary>
        private static string head_item_reg = @"#.+?#";

        /// <summary>
        /// Body placeholder between dollar signs; rows holding one form the repeated block, and
        /// $rowindex$ matches it too.
        /// </summary>
        private static string body_column_reg = @"\$.+?\$";

        /// <summary>
        /// Marks a cell for arithmetic: an operator with a placeholder delimiter on both sides, or
        /// between a number and a delimiter, so "$price$*$qty$" and "#sum(x)#/2" match but plain
        /// text such as "a-b" does not.
        /// </summary>
        private static string cal_flag_reg = @"((\$|#)(\+|\-|\*|/)(\$|#))|([0-9]+\.?[0-9]*(\+|\-|\*|/)(\$|#))|((\$|#)(\+|\-|\*|/)[0-9]+\.?[0-9]*)";

        private static string count_flag_reg = @"#count#";

        //#date#
        private static string date_flag_reg = @"#date#";

        /// <summary>
        /// The parentheses form a regex group rather than literal brackets, so this matches #sum
        /// followed by the shortest text up to the next hash; the literal brackets are stripped by
        /// string replacement later.
        /// </summary>
        private static string sum_flag_reg = @"#sum(.+?)#";

        /// <summary>
        /// Row numbers are written only into copied body rows that carry data.
        /// </summary>
        private static string row_index_reg = "\\$rowindex\\$";

        /// <summary>
        /// Fills each template with its DataConfigOfReport and saves it under forderPath +
        /// forderName; success returns "|" followed by the path relative to forderPath for each
        /// template, failure returns a message.
        /// </summary>
        public static string ExportReport(DataSet dataSource, string reportName, Dictionary<string, DataConfigOfReport> templeteFilles, string forderName, string forderPath)
        {
            // The Report setting names the header and body tables in dataSource and maps each
            // placeholder name to a column through its Data.
            Report report = ReportSettingUtil.GetReport(reportName);

            DataConfigOfReport dataconfig;
            string newForderName = forderPath + forderName;
            newForderName = newForderName.Replace(@"\", @"\\");
            try
            {
                if (!Directory.Exists(newForderName))
                {
                    Directory.CreateDirectory(newForderName);
                }
            }
            catch
            {
                // A folder that cannot be created ends the export with a message instead of an
                // exception; callers tell the outcomes apart because a success starts with "|".
                return "系统繁忙，单证生成失败！";
            }

            // Ensures a trailing separator so the file name can be appended directly when saving.
            if (!newForderName.EndsWith("\\"))
            {
                newForderName += "\\";
            }
            string filePaths = string.Empty;
            // Each key is a template path opened read-only; its value gives the output file name,
            // the data rows per sheet (SheetSize, 0 for no limit) and the data rows between blank
            // separators (RangeSize).
            foreach (string templeteFile in templeteFilles.Keys)
            {
                dataconfig = templeteFilles[templeteFile];
                using (System.IO.FileStream fs = new System.IO.FileStream(templeteFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    HSSFWorkbook workbook = new HSSFWorkbook(fs);

                    // isNewPage and currPageIndex carry across iterations of the sheet loop: the
                    // body fill sets them when a page overflows, and the next iteration reads
                    // them.
                    bool isNewPage = false;
                    int currPageIndex = 0;

                    ISheet currSheet = null;

                    // Taken before cloning; the untouched copies then occupy indices sheetNo to
                    // 2*sheetNo-1, and extra pages are appended after them.
                    int sheetNo = workbook.NumberOfSheets;

                    //复制sheet页,添加标识(0)
                    for (int i = 0; i < sheetNo; i++)
                    {
                        // Each original sheet is filled in place, so this copy keeps the
                        // placeholders for later pages; with sheets A and B the workbook becomes
                        // A, B, A(0), B(0).
                        workbook.CloneSheet(i);
                        workbook.SetSheetName(sheetNo + i, workbook.GetSheetAt(i).SheetName + "(0)");//流程
                    }
                    
                    //分页取出ds内容，拼装excel sheet
                    for (int num = 0; num < sheetNo + currPageIndex; num++)
                    {
                        // After a page fills up, num is stepped back so the same template sheet
                        // runs again, and currPageIndex keeps the page number instead of resetting.
                        if (num != 0 && isNewPage)
                        {
                            num--;
                        }
                        else
                        {
                            currSheet = workbook.GetSheetAt(num);
                            // A fresh template sheet starts its paging at page 0.
                            currPageIndex = 0;
                        }

                        ISheet newSheet;
                        if (isNewPage)
                        {
                            // The new page is cloned from the untouched copy of the same template,
                            // so its placeholders are intact; it is appended at the end of the
                            // workbook.
                            newSheet = workbook.CloneSheet(num + sheetNo);
                        }
                        else
                        {
                            newSheet = workbook.GetSheetAt(num);
                        }

                        // cutStart and cutEnd become the first and last rows holding a $...$
                        // placeholder, and everything between them is the body block; both stay -1
                        // when the sheet has none, and the body fill is then skipped.
                        int cutStart = -1;
                        int cutEnd = -1;
                        for (int rowindex = 0; rowindex <= newSheet.LastRowNum; rowindex++)
                        {
                            IRow sheetRow = newSheet.GetRow(rowindex);
                            if (sheetRow == null)
                            { continue; }
                            // LastCellNum is one past the last cell index, and missing cells in
                            // between come back as null.
                            for (int i = 0; i < sheetRow.LastCellNum; i++)
                            {
                                // Only text cells can hold placeholders; numbers, formulas and
                                // other cells are left as they are.
                                if(sheetRow.GetCell(i) == null || sheetRow.GetCell(i).CellType != CellType.String)
                                { continue; }
                                string cellStr = sheetRow.GetCell(i).StringCellValue;
                                if (string.IsNullOrWhiteSpace(cellStr))
                                { continue; }

                                string sourceStr = cellStr;
                                // Decided on the text as written in the template, before
                                // substitution removes the delimiters.
                                bool isCal = Regex.IsMatch(cellStr, cal_flag_reg);
                                #region sum参数设置
                                MatchCollection mcsum = Regex.Matches(sourceStr, sum_flag_reg);
                                if (mcsum.Count > 0)
                                {
                                    foreach (Match m in mcsum)
                                    {
                                        string temp = m.Value;

                                        // The column name is looked up as written, like a $column$
                                        // placeholder.
                                        string bodyColumn = temp.Replace("#sum(", string.Empty).Replace(")#", string.Empty);
                                        // Only the rows of the current page are summed, matching
                                        // what GetCount counts for #count#.
                                        string value = GetSumValue(dataSource, report, bodyColumn, currPageIndex, dataconfig.SheetSize);

                                        sourceStr = sourceStr.Replace(temp, value);
                                    }
                                    // The cell becomes numeric here, but sourceStr keeps going
                                    // through the later stages, so a later placeholder in the same
                                    // text overwrites this value with its own result.
                                    newSheet.GetRow(rowindex).GetCell(i).SetCellValue(ConvertUtil.ToType<double>(Compute(isCal, sourceStr), 0));
                                } 
                                #endregion

                                #region #count#
                                MatchCollection mc = Regex.Matches(sourceStr, count_flag_reg);
                                if (mc.Count > 0)
                                {
                                    foreach (Match m in mc)
                                    {
                                        // Every #count# in the cell gets the same page row count.
                                        string value = GetCount(dataSource, report, currPageIndex, dataconfig.SheetSize);

                                        sourceStr = sourceStr.Replace("#count#", value);
                                    }
                                    // Unlike the sum, the count is written back as text.
                                    newSheet.GetRow(rowindex).GetCell(i).SetCellValue(Compute(isCal, sourceStr));
                                }
                                #endregion

                                #region #date#
                                MatchCollection mdate = Regex.Matches(sourceStr, date_flag_reg);
                                if (mdate.Count > 0)
                                {
                                    foreach (Match m in mdate)
                                    {
                                        // The export date in local time, without a time of day.
                                        string value = DateTime.Now.ToString("yyyy-MM-dd");
                                        sourceStr = sourceStr.Replace("#date#", value);
                                    }
                                    newSheet.GetRow(rowindex).GetCell(i).SetCellValue(sourceStr);
                                } 
                                #endregion

                                #region head item
                                // Any #...# left at this point is taken as a header item name.
                                MatchCollection mcHeadItem = Regex.Matches(sourceStr, head_item_reg);

                                if (mcHeadItem.Count > 0)
                                {
                                    foreach (Match m in mcHeadItem)
                                    {
                                        string temp = m.Value;
                                        string headName = temp.Replace("#", string.Empty);

                                        string headValue = GetHeadValue(report, dataSource, headName);

                                        sourceStr = sourceStr.Replace(temp, headValue);
                                    }
                                    //如果 = - * / 后是字符串，不执行计算，直接返回字符串

                                    newSheet.GetRow(rowindex).GetCell(i).SetCellValue(Compute(isCal, sourceStr));
                                } 
                                #endregion

                                //$列明$
                                MatchCollection mr = Regex.Matches(sourceStr, body_column_reg);
                                // Rows are only recorded here; the body placeholders stay in the
                                // sheet and are filled on the copies made below.
                                if (mr.Count > 0)
                                {
                                    cutStart = cutStart == -1 ? rowindex : cutStart;
                                    cutEnd = cutEnd < rowindex ? rowindex : cutEnd;
                                }
                            }
                        }
                        // rowNum counts rows appended below the block on this sheet, and
                        // rowIndexNo is the next number for $rowindex$; both start again on every
                        // sheet and page.
                        isNewPage = false;
                        int rowNum = 0;
                        int rowIndexNo = 1;

                        if (cutEnd > -1)
                        {
                            bool isBlankRow = false;
                            // rowCount grows by one for each blank separator so the loop still
                            // reaches every data row; tempCount keeps the original count.
                            int rowCount = dataSource.Tables[report.Body.Name].Rows.Count;
                            int tempCount = rowCount;
                            int sizeNum = 0;
                            // i only bounds the number of passes; the data row actually read is
                            // computed from currPageIndex and sizeNum when the body values are
                            // looked up.
                            for (int i = currPageIndex * dataconfig.SheetSize; i < rowCount; i++)
                            {
                                isNewPage = false;
                                if (dataconfig.SheetSize > 0)
                                {
                                    // sizeNum counts data rows on this page, not blank rows, so a
                                    // page holds exactly SheetSize data rows; the next row starts
                                    // a new page at the top of the outer loop.
                                    if (sizeNum >= dataconfig.SheetSize)
                                    {
                                        currPageIndex++;
                                        isNewPage = true;
                                        break;
                                    }
                                }

                                // With RangeSize 2 and five rows the passes yield data 0, data 1,
                                // blank, data 2, data 3, blank, data 4: a pass where sizeNum is a
                                // non-zero multiple of RangeSize becomes a blank row without
                                // advancing sizeNum, and the pass after a blank always reads data.
                                if (dataconfig.RangeSize > 0 && isBlankRow == false)
                                {
                                    if (sizeNum != 0 && sizeNum % dataconfig.RangeSize == 0 && sizeNum != tempCount)
                                    {
                                        isBlankRow = true;
                                        rowCount++;
                                    }
                                    else
                                    {
                                        sizeNum++;
                                    }
                                }
                                else
                                {
                                    isBlankRow = false;
                                    sizeNum++;
                                }

                                // Each pass copies every template row of the block; with the block
                                // on rows 5 to 6, the first data row lands on rows 7 and 8 and the
                                // second on 9 and 10.
                                int startRow = cutStart;
                                while (startRow <= cutEnd)
                                {
                                    rowNum++;
                                    // Copies are appended below the block, and rowNum keeps
                                    // growing across data rows, so each copy lands under the
                                    // previous one; rows below the block (a footer) move down
                                    // to make room.
                                    if (cutEnd + rowNum <= newSheet.LastRowNum)
                                    {
                                        newSheet.ShiftRows(cutEnd + rowNum, newSheet.LastRowNum, 1);
                                    }
                                    IRow row = newSheet.CreateRow(cutEnd + rowNum);
                                    for (int n = 0; n < newSheet.GetRow(startRow).Cells.Count; n++)
                                    {
                                        // Template cells are copied as plain text into their own
                                        // columns; their number formats and styles are not carried
                                        // over.
                                        row.CreateCell(newSheet.GetRow(startRow).Cells[n].ColumnIndex).SetCellValue(newSheet.GetRow(startRow).Cells[n].ToString());
                                    }

                                    if (row == null) { startRow++; continue; }
                                    bool hasFlag = false;
                                    // All copied cells hold text, so StringCellValue can be read
                                    // directly.
                                    for (int j = 0; j < row.LastCellNum; j++)
                                    {
                                        hasFlag = false;
                                        if(row.GetCell(j) == null)
                                        { continue; }
                                        string cellStr = row.GetCell(j).StringCellValue;
                                        if (string.IsNullOrWhiteSpace(cellStr))
                                        { continue; }

                                        string sourceStr = cellStr;
                                        bool isCal = Regex.IsMatch(cellStr, cal_flag_reg);
                                        // Blank separator rows neither receive nor advance a row
                                        // number; their $rowindex$ falls through to the body stage
                                        // below and is cleared there.
                                        if (!isBlankRow)
                                        {
                                            #region $行号$
                                            MatchCollection mr = Regex.Matches(sourceStr, row_index_reg);

                                            if (mr.Count > 0)
                                            {
                                                hasFlag = true;
                                                foreach (Match m in mr)
                                                {
            
                                                    sourceStr = sourceStr.Replace("$rowindex$", rowIndexNo.ToString());
                                                    rowIndexNo++;
                                                }
                                                if (hasFlag)
                                                {
                                                    // A cell carrying $rowindex$ is finished here; any
                                                    // $column$ in the same cell is left as written.
                                                    row.GetCell(j).SetCellValue(Compute(isCal, sourceStr));
                                                    continue;
                                                }

                                            }
                                            #endregion
              
                                        }

                                        // Set by GetBodyValue only when a value is actually read;
                                        // if it stays empty, SetICellValue writes an empty cell.
                                        string columnType = string.Empty;


                                        #region #列名#
                                        MatchCollection mBodyColumn = Regex.Matches(sourceStr, body_column_reg);
                                        if (mBodyColumn.Count > 0)
                                        {
                                            hasFlag = true;
                                            foreach (Match m in mBodyColumn)
                                            {
                                                string temp = m.Value;
                                                string bodyColumn = temp.Replace("$", string.Empty);

                                                // With SheetSize 10, page 1 and sizeNum 3, row 12 is
                                                // read; sizeNum already counts this pass, hence the
                                                // minus one.
                                                string bodyValue = GetBodyValue(dataSource, report, bodyColumn, currPageIndex * dataconfig.SheetSize + sizeNum - 1, ref columnType, isBlankRow);

                                                sourceStr = sourceStr.Replace(temp, bodyValue);
                                            }
                                        }
                                        #endregion
                                        if (hasFlag)
                                        {
                                            // Arithmetic runs before typing, so "$price$*$qty$"
                                            // over decimal columns becomes a number string that
                                            // SetICellValue stores as a double; the type used is
                                            // that of the last column looked up in the cell.
                                            SetICellValue(row.GetCell(j), Compute(isCal, sourceStr), columnType, workbook);
                                            continue;
                                        }
                                        // Leftover text on a blank separator row is cleared so the
                                        // whole row is empty; on data rows it keeps the template
                                        // text.
                                        if (isBlankRow)
                                        {
                                            row.GetCell(j).SetCellValue(string.Empty);
                                            continue;
                                        }

                                    }

                                    startRow++;
                                }
                            }

                            // The template block rows are removed and the rows below move up by
                            // the block height so the copies take their place; with the block on
                            // rows 5 to 6, row 7 moves to row 5.
                            for (int m = cutStart; m <= cutEnd; m++)
                            {
                                if (newSheet.GetRow(m) != null)
                                    newSheet.RemoveRow(newSheet.GetRow(m));
                            }
                            newSheet.ShiftRows(cutEnd + 1, newSheet.LastRowNum, -(cutEnd - cutStart + 1));


                        }

                    }

                    // Removing at index sheetNo each time deletes every untouched copy as later
                    // sheets slide down, while the extra pages appended after them stay.
                    for (int i = sheetNo; i < sheetNo * 2; i++)
                    {
                        workbook.RemoveSheetAt(sheetNo);//流程
                    }
            
                    using (MemoryStream ms = new MemoryStream())
                    {


                        workbook.Write(ms);
                        ms.Flush();
                        ms.Position = 0;


                        // FileMode.Create replaces an existing file of the same name.
                        string fileName = newForderName + dataconfig.FileName + ".xls";
                        // The returned path is relative to forderPath and starts with a backslash,
                        // such as \out\a.xls.
                        string filePath = @"\" + forderName + @"\" + dataconfig.FileName + ".xls";
                        using (FileStream fileStream = new FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            byte[] data = ms.ToArray();
                            fileStream.Write(data, 0, data.Length);

                            fileStream.Flush();
                        }


                        // Every template adds "|" plus its path, so the result begins with a
                        // separator and splitting it on '|' gives an empty first element.
                        filePaths += "|" + filePath;
                    }
                }
            }

            // The result is empty only when no templates were given.
            return filePaths.Length > 0 ? filePaths : "系统繁忙，单证生成错误！";
        }

        #region 从配置报表中获取要导出的数据
        /// <summary>
        /// Reads item.Data from the first row of the header table; a missing table, item, row or
        /// column gives an empty string, and SingleOrDefault throws if two header items share the
        /// name.
        /// </summary>
        private static string GetHeadValue(Report report, DataSet ds, string itemName)
        {
            if (!ds.Tables.Contains(report.Header.Name))
                return string.Empty;

            HeaderItem item = report.Header.Items.SingleOrDefault(o => o.Name == itemName);

            if (item == null)
                return string.Empty;

            DataTable dt = ds.Tables[report.Header.Name];

            if (dt.Rows.Count == 0)
                return string.Empty;

            if (!dt.Columns.Contains(item.Data))
                return string.Empty;

            return dt.Rows[0][item.Data].ToString();
        }

        /// <summary>
        /// Reads one body value and reports the column's CLR type name, such as System.Decimal,
        /// through ColumnType so the caller can type the cell; every early return, blank rows
        /// included, leaves ColumnType unchanged.
        /// </summary>
        private static string GetBodyValue(DataSet ds, Report report, string columnName, int rowIndex, ref string ColumnType, bool isBlankRow = false)
        {
            if (isBlankRow)
            {
                return string.Empty;
            }

            if (!ds.Tables.Contains(report.Body.Name))
                return string.Empty;

            BodyColumn item = report.Body.Items.SingleOrDefault(o => o.Name == columnName);

            if (item == null)
                return string.Empty;

            DataTable dt = ds.Tables[report.Body.Name];

            if (dt.Rows.Count == 0)
                return string.Empty;

            if (!dt.Columns.Contains(item.Data))
                return string.Empty;

            if (dt.Rows.Count < rowIndex)
                return string.Empty;

            DataColumn dc = dt.Columns[item.Data];
            ColumnType = dc.DataType.ToString();

            return dt.Rows[rowIndex][item.Data].ToString();
        }

        /// <summary>
        /// Returns the page's data row count as text: with 25 rows and page size 10, page 0 gives
        /// 10 and page 2 gives 5; page size 0 gives all 25, and a page starting past the end gives
        /// 0.
        /// </summary>
        private static string GetCount(DataSet ds, Report report, int pageindex, int pagesize)
        {
            if (!ds.Tables.Contains(report.Body.Name))
                return "0";

            int rowCount = ds.Tables[report.Body.Name].Rows.Count;
            //如果index大于数据总行数，直接返回 rowColunt = 0
            if ((pageindex * pagesize) > rowCount)
            {
                return "0";
            }
            //如果页数大于数据总行数 rowCount-=已导出的数据行数，否则返回每页的行数
            if ((pageindex + 1) * pagesize > rowCount || (pageindex + 1) * pagesize == 0)
            {
                rowCount -= pageindex * pagesize;
            }
            else
            {
                rowCount = pagesize;
            }
            return rowCount.ToString();
        }

        /// <summary>
        /// Sums the column from row pageindex*pagesize up to the next page start or the end of the
        /// table; page size 0 sums the whole table, and each value goes through ConvertUtil with
        /// Decimal.Zero as the default.
        /// </summary>
        private static string GetSumValue(DataSet ds, Report report, string columnName, int pageindex, int pagesize)
        {

            if (!ds.Tables.Contains(report.Body.Name))
                return string.Empty;

            BodyColumn item = report.Body.Items.SingleOrDefault(o => o.Name == columnName);

            if (item == null)
                return string.Empty;

            DataTable dt = ds.Tables[report.Body.Name];

            if (dt.Rows.Count == 0)
                return string.Empty;

            if (!dt.Columns.Contains(item.Data))
                return string.Empty;

            if (dt.Rows.Count < 0)
                return string.Empty;

            decimal sum = 0;
            int nextIndex = (pageindex + 1) * pagesize;

            // With 25 rows, page 2 of size 10 stops at 25 instead of 30.
            if (nextIndex > ds.Tables[report.Body.Name].Rows.Count || nextIndex == 0)
            {
                nextIndex = ds.Tables[report.Body.Name].Rows.Count;
            }

            for (int i = (pageindex * pagesize); i < nextIndex; i++)
            {
                sum += ConvertUtil.ToType<decimal>(ds.Tables[report.Body.Name].Rows[i][item.Data], Decimal.Zero);
            }

            // Two decimals, so 1234.5 becomes "1234.50"; the current culture chooses the decimal
            // separator.
            return sum.ToString("F2");
        }

        /// <summary>
        /// Evaluates the substituted text as a DataTable expression when isCal is set, so "12.5*4"
        /// gives "50"; text the expression parser rejects is returned unchanged.
        /// </summary>
        public static string Compute(bool isCal, string computeStr)
        {
            //不包含加减乘除直接返回
            
            if (!isCal)
            {
                return computeStr;
            }

            string result = string.Empty;

            if (string.IsNullOrWhiteSpace(computeStr))
            {
                return result;
            }

            try
            {
                DataTable dt = new DataTable();//DataTable的Compute方法可以基于数据列的值执行计算，而且还可以对数据进行筛选，是它功能强大之处
                // The result passes through float, so values keep only about seven significant
                // digits; the filter selects every row of the empty table, and the expression uses
                // literals only.
                result = ConvertUtil.ToType<float>(dt.Compute(computeStr, "1=1"), 0).ToString();//计算并赋值
            }
            catch
            {
                return computeStr;
            }

            return result;
        }

        /// <summary>
        /// The date style made for each workbook, so every date cell shares one style.
        /// </summary>
        private static ConditionalWeakTable<HSSFWorkbook, ICellStyle> dateStyles = new ConditionalWeakTable<HSSFWorkbook, ICellStyle>();

        /// <summary>
        /// 设置Date类型显示格式
        /// </summary>
        /// <param name="workbook"></param>
        private static ICellStyle SetDateStyle(HSSFWorkbook workbook)
        {
            ICellStyle dateStyle;
            // A cell style belongs to the workbook that created it, and each new style takes a
            // slot in the workbook's limited style table, hence one per workbook; the weak table
            // drops the entry once the workbook is collected.
            if (dateStyles.TryGetValue(workbook, out dateStyle))
            {
                return dateStyle;
            }
            dateStyle = workbook.CreateCellStyle();
            IDataFormat dataFormat = workbook.CreateDataFormat();
            dateStyle.DataFormat = dataFormat.GetFormat("yyyy-MM-dd");
            dateStyles.Add(workbook, dateStyle);

            return dateStyle;
         }
        /// <summary>
        /// Writes strValue according to the CLR type name from GetBodyValue; failed parses give 0
        /// or false because TryParse resets its output, an unparsable date gives an empty cell, and
        /// any unlisted type name, an empty one included, gives an empty string.
        /// </summary>
        private static void SetICellValue(ICell cell, string strValue, string strColumnType, HSSFWorkbook workBook)
        {
            switch (strColumnType)
            {
                case "System.String": //字符串类型 
                    cell.SetCellValue(strValue);
                    break;

                case "System.DateTime": //日期类型 
                    ICellStyle dateStyle = SetDateStyle(workBook);
                    DateTime? dateV = ConvertUtil.ToType<DateTime?>(strValue, null);
                    if (dateV != null)
                    {
                        cell.SetCellValue(dateV.Value);
                        cell.CellStyle = dateStyle;
                    }
                    else
                    {
                        cell.SetCellValue(string.Empty);
                    }
                    break;

                case "System.Boolean": //布尔型
                    bool boolV = false;
                    bool.TryParse(strValue, out boolV);
                    cell.SetCellValue(boolV);
                    break;

                case "System.Int16": //整型
                case "System.Int32":
                case "System.Int64":
                case "System.Byte":
                    // Whole numbers are parsed as long but stored as Excel numbers, which are
                    // doubles.
                    long intV = 0;
                    long.TryParse(strValue, out intV);
                    cell.SetCellValue(intV);
                    break;

                case "System.Decimal": //浮点型
                case "System.Double":
                    double doubV = 0;
                    double.TryParse(strValue, out doubV);
                    cell.SetCellValue(doubV);
                    break;

                case "System.DBNull": //空值处理   
                    cell.SetCellValue("");
                    break;

                default:
                    cell.SetCellValue("");
                    break;
            }
        }
        #endregion

    }
}
