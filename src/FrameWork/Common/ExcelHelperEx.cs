/*
 * Loads an Excel workbook from a file path with NPOI and turns sheet contents into DataTables, and
 * separately inserts blank, styled rows into an .xls sheet. The name-based Import scans the sheet
 * for a cell whose text matches the requested name, then hands that cell's row to the index-based
 * Import as the header row. The index-based Import builds one string column per header cell and
 * fills one DataRow per sheet row. The cell-list Import returns one (row, column, value) record
 * per requested position. Every method is static and opens the file itself, and all cell values go
 * through CellValue with a formula evaluator chosen by file extension.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
namespace DotNet.Framework.Common
{
    /// <summary>
    /// NPOI操作Excel公共类
    /// </summary>
    public class ExcelHelperEx
    {
        /// <summary>
        /// 读取Excel的内容，并把内容返回成DataTable
        /// </summary>
        /// <param name="strFileName">文件物理绝对路径</param>
        /// <param name="startColumnName">开始读取的列号</param>
        /// <param name="intervalNum">读取数据的间隔：每隔几行读取一行数据</param>
        /// <returns></returns>
        public static DataTable Import(string strFileName, bool chkEmpty, int sheetIndex, string startColumnName, int intervalNum)
        {
            //文件没有值
            if (string.IsNullOrEmpty(startColumnName))
            {
                // An empty or null column name returns null before the file is opened, so callers
                // must handle null as well as an empty table.
                return null;
            }

            // The file is opened for reading only; the nested Import call below opens the same
            // path again while this stream is still open.
            using (FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
            {
                //加载这个Excel
                IWorkbook wk = WorkbookFactory.Create(fs);

                //获取第几个工作簿
                ISheet st = wk.GetSheetAt(sheetIndex);

                // A null sheet gives null here, while the index-based overload returns an empty
                // table in the same case.
                if (st == null) return null;

                //记录
                IEnumerator rowEnum = st.GetRowEnumerator();

                // Rows are scanned top to bottom and cells left to right, so the first matching
                // cell in reading order wins.
                while (rowEnum.MoveNext())
                {
                    //获取当前Cell的列数
                    int tempcellCounts = (rowEnum.Current as IRow).LastCellNum;

                    //遍历列
                    for (int i = 0; i < tempcellCounts; i++)
                    {
                        //获取Cell
                        ICell tempcell = (rowEnum.Current as IRow).GetCell(i);

                        // The match compares the cell's ToString text case-insensitively. The
                        // found row becomes the header, and intervalNum is added to it to give the
                        // first data row; for example, a match on row 3 with intervalNum 2 reads
                        // data from row 5.
                        if (tempcell == null) continue;

                        //判断是否是对应的开始列
                        if (tempcell.ToString().ToLower() == startColumnName.ToLower())
                        {
                            //读取这个文件
                            return Import(strFileName, chkEmpty, sheetIndex, tempcell.RowIndex, tempcell.RowIndex + intervalNum);
                        }
                    }
                }
            }

            //如果没找到有值的话，则返回null
            return null;
        }

        /// <summary>
        /// 读取一个文件的内容，并把内容返回成DataTable
        /// </summary>
        /// <param name="strFileName">Excel文件物理绝对路径</param>
        /// <param name="sheetIndex">要读取内容的工作簿索引：工作簿的索引从0开始 比如：第一个工作簿为0，第二个是1</param> 
        /// <param name="headRowIndex">以哪个行为标题读取</param>
        /// <param name="dataRowIndex">数据内容开始行0为第一行</param>
        /// <returns></returns>
        public static DataTable Import(string strFileName, bool chkEmpty, int sheetIndex, int headRowIndex, int dataRowIndex)
        {
            // Every column added below has the default string type, so all values end up as
            // trimmed text.
            DataTable dt = new DataTable();

            using (FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
            {
                //加载这个Excel
                IWorkbook wk = WorkbookFactory.Create(fs);

                //获取第几个工作簿
                ISheet st = wk.GetSheetAt(sheetIndex);

                //没索取到，则返回空的datatable
                if (st == null) return dt;

                //取得标题
                // The header row must exist in the sheet, because its LastCellNum sets how many
                // columns every data row reads.
                IRow headerRow = st.GetRow(headRowIndex);

                //记录Excel有多少列
                int cellCounts = headerRow.LastCellNum;

                // The table column of each sheet column; a header cell skipped by chkEmpty has none,
                // and its data is not read.
                DataColumn[] columns = new DataColumn[cellCounts];

                //1.开始给DataTable添加标题名
                for (int j = 0; j < cellCounts; ++j)
                {
                    // Header positions run from 0 to the header row's LastCellNum minus one, so
                    // columns[j] lines up with sheet column j.
                    ICell cell = headerRow.GetCell(j);

                    //防止有空列 给个空列名
                    if (cell == null)
                    {
                        // DataTable gives a column added with an empty name a default generated
                        // name, so missing header cells still get a column.
                        columns[j] = dt.Columns.Add("");
                        continue;
                    }
                    //遇到空列跳过
                    if (chkEmpty)
                    {
                        // Without chkEmpty, an existing header cell with empty text still gets a
                        // column, with an empty or generated name.
                        if (string.IsNullOrEmpty(cell.ToString()))
                        {
                            // With chkEmpty set, a header cell that exists but has no text adds no
                            // column, and the data under it is left out.
                            continue;
                        }
                    }

                    //防止表头有重复字段
                    if (!dt.Columns.Contains(cell.ToString().Trim().Replace("\n", "")))
                        columns[j] = dt.Columns.Add(cell.ToString().Trim().Replace("\n", ""));
                    else
                        columns[j] = dt.Columns.Add(cell.ToString().Trim().Replace("\n", "") + StringHelper.Left(Guid.NewGuid().ToString(), 4));
                }

                //读取数据
                //1.判断是否为空行
                bool keepRow = true;

                //值为.xls 或者.xlsx
                string tempType = Path.GetExtension(strFileName);

                //formula
                IFormulaEvaluator formula = null;


                // Reading runs from dataRowIndex through the sheet's last row inclusive.
                for (int i = dataRowIndex; i <= st.LastRowNum; ++i)
                {
                    // The variable is declared inside the loop, so a value read for one row cannot
                    // be carried into the next row.
                    ICell cell = null;  //防止在遇到空列的时候，导至串行。
                    {
                        // Without chkEmpty, keepRow stays true, so every existing row is added,
                        // even one whose cells are all blank.
                        keepRow = true;

                        IRow row = st.GetRow(i);

                        //声明一个行列表，开始添加值
                        DataRow dataRow = dt.NewRow();

                        // Rows missing from the sheet are skipped whatever chkEmpty is, so the
                        // table can have fewer rows than the sheet span.
                        if (row == null) continue;

                        // Cells to the right of the header's column count are ignored. Reading
                        // starts at the row's first existing cell, so leading empty columns stay
                        // unset; a row with no cells (FirstCellNum -1) starts at 0.
                        int firstCell = Math.Max((int)row.FirstCellNum, 0);
                        for (int j = firstCell; j < cellCounts; ++j)
                        {
                            // With chkEmpty set, the row is kept only when its first existing cell
                            // has text.
                            if (chkEmpty)
                            {
                                //判断的是每行的第一列，有没有数据。
                                if ((j == firstCell))
                                {
                                    if (row.GetCell(j) == null)
                                    {
                                        keepRow = false;
                                        break;
                                    }
                                    if (row.GetCell(j) == null || string.IsNullOrEmpty(row.GetCell(j).ToString()))
                                    {
                                        keepRow = false;
                                        break;
                                    }
                                }
                            }

                            // Cells beyond the header's column count are never read, and
                            // columns[j] is null for header cells skipped by chkEmpty.
                            cell = row.GetCell(j);


                            // 怕出现cell是none的时候,把整个row读没了.
                            if (cell != null && columns[j] != null)
                            {
                                // The extension comparison is exact, so any other extension,
                                // including an upper-case one, leaves the value null and stores an
                                // empty string.
                                object tempCellValue = null;
                                //. xls
                                if(tempType == ".xls")
                                {
                                    // The evaluator is created once, on the first cell that needs
                                    // a value, and is reused for the rest of the sheet.
                                    if (formula == null) formula = new HSSFFormulaEvaluator(wk);
                                    tempCellValue = CellValue(formula, cell);
                                }
                                else if(tempType == ".xlsx")
                                {
                                    if (formula == null) formula = new XSSFFormulaEvaluator(wk);
                                    tempCellValue = CellValue(formula, cell);
                                }
                                // Numeric cells become double text, so 1.0 is stored as "1" and a
                                // date cell as its serial number.
                                dataRow[columns[j]] = (tempCellValue == null ? string.Empty : tempCellValue.ToString().Trim());
                            }
                        }

                        // 判断空行,并不新写行.
                        if (keepRow)
                        {
                            // The row goes into the table only after all its cells are set, and
                            // only when chkEmpty did not reject it.
                            dt.Rows.Add(dataRow);
                        }

                    }
                }
                // Returning inside the using block still closes the stream.
                return dt;
            }
        }

        /// <summary>
        /// 读取Excel的内容，并把内容返回成DataTable
        /// </summary>
        /// <param name="strFileName">文件物理绝对路径</param>
        /// <param name="sheetIndex">工作簿索引</param>
        /// <param name="rowsIndexes">单元格的所在行索引</param>
        /// <param name="columnIndexes">单元格的所在列索引</param>
        /// <returns></returns>
        public static DataTable Import(string strFileName, int sheetIndex, IList<int> rowsIndexes, IList<int> columnIndexes)
        {
            //结果集
            DataTable result = new DataTable();
            // The three columns hold each requested position and its text; positions are
            // zero-based, as NPOI uses them.
            result.Columns.Add("rowindex", typeof(int));
            result.Columns.Add("columnindex", typeof(int));
            result.Columns.Add("value", typeof(string));

            //文件没有值
            if (rowsIndexes == null || rowsIndexes.Count < 1 || columnIndexes == null || columnIndexes.Count < 1)
            {
                // Empty or null index lists return the empty three-column table without touching
                // the file.
                return result;
            }

            // A fresh DataRow is taken for each requested position; this variable only carries it
            // through one loop pass.
            DataRow dr = null;

            using (FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
            {
                //加载这个Excel
                IWorkbook wk = WorkbookFactory.Create(fs);

                //获取工作簿
                ISheet st = wk.GetSheetAt(sheetIndex);

                //如果不存在返回空
                if (st == null) return result;


                // row and cell are reassigned on every pass, so values from one position never
                // leak into the next.
                IRow row = null;
                ICell cell = null;

                // The evaluator is created lazily by extension, as in the header-based Import, and
                // shared by all requested cells.
                IFormulaEvaluator formula = null;
                string ext = Path.GetExtension(strFileName);

                // Positions are paired by list index: rowsIndexes[i] goes with columnIndexes[i].
                // columnIndexes needs at least as many entries as rowsIndexes, and extra column
                // entries are ignored.
                for (int i = 0; i < rowsIndexes.Count; i++)
                {
                    // Each pass adds exactly one result row, so the result has one row per entry
                    // of rowsIndexes, in the same order.
                    dr = result.NewRow();

                    //拿当前的行号
                    row = st.GetRow(rowsIndexes[i]);

                    //如果不为空 才拿单元格
                    if (row != null)
                    {
                        //拿当前单元格
                        cell = row.GetCell(columnIndexes[i]);

                        //如果不为空的时候
                        if (cell != null)
                        {
                            // Only .xls and .xlsx give a value; any other extension leaves null,
                            // which is stored as an empty string.
                            object tempCellValue = null;
                            //. xls
                            if (ext == ".xls")
                            {
                                if (formula == null) formula = new HSSFFormulaEvaluator(wk);
                                tempCellValue = CellValue(formula, cell);
                            }
                            else if (ext == ".xlsx")
                            {
                                if (formula == null) formula = new XSSFFormulaEvaluator(wk);
                                tempCellValue = CellValue(formula, cell);
                            }

                            //获取行
                            dr[0] = rowsIndexes[i];
                            //获取列
                            dr[1] = columnIndexes[i];
                            //获取内容
                            dr[2] = (tempCellValue == null ? string.Empty : tempCellValue.ToString().Trim());
                            //添加
                            result.Rows.Add(dr);
                        }
                        else
                        {
                            //获取行
                            dr[0] = rowsIndexes[i];
                            //获取列
                            dr[1] = columnIndexes[i];
                            //获取内容
                            dr[2] = string.Empty;

                            //添加
                            result.Rows.Add(dr);

                        }

                    }
                    else
                    {
                        //获取行
                        dr[0] = rowsIndexes[i];
                        //获取列
                        dr[1] = columnIndexes[i];
                        //获取内容
                        dr[2] = string.Empty;

                        //添加
                        result.Rows.Add(dr);
                    }
                }
            }

            // A missing row, a missing cell or an empty value all show up as an empty string in
            // the value column.
            return result;
        }
        /// <summary>
        /// Returns a typed value for each cell kind: bool, an error code, a double or a string.
        /// Formula cells are computed with the evaluator passed in, which must be non-null for
        /// them. Any other kind, such as blank, falls back to trimmed text.
        /// </summary>
        private static object CellValue(IFormulaEvaluator e, ICell cell)
        {
            // Null input gives null, which both callers turn into an empty string.
            if (cell == null) return null;

            if (cell.CellType == CellType.Boolean)
            {
                return cell.BooleanCellValue;
            }
            if (cell.CellType == CellType.Error)
            {
                return cell.ErrorCellValue;
            }
            if (cell.CellType == CellType.Numeric)
            {
                return cell.NumericCellValue;
            }
            if (cell.CellType == CellType.String)
            {
                return cell.StringCellValue;
            }
            if (cell.CellType == CellType.Formula)
            {
                // EvaluateInCell computes the formula and returns the cell itself, so callers
                // store its text, which now holds the result in place of the formula.
                return e.EvaluateInCell(cell);
            }

            // Blank cells reach this line and yield an empty string.
            return cell.ToString().Trim();
        }

        /// <summary>
        /// 在Sheet中插入多行，并按源格式行设置样式
        /// </summary>
        /// <param name="sheet">要插入新行的Sheet</param>
        /// <param name="插入行">插入位置的行索引从0开始</param>
        /// <param name="插入行总数">插入的行数</param>
        /// <param name="源格式行">提供样式的行</param>
        public static void MyInsertRow(HSSFSheet sheet, int 插入行, int 插入行总数, HSSFRow 源格式行)
        {
            // Moves every row from the insertion index through the last row down by the insert
            // count, leaving that many empty positions. For example, 插入行 5 with 插入行总数 3 moves the
            // old row 5 to row 8 and frees rows 5 to 7.
            sheet.ShiftRows(插入行, sheet.LastRowNum, 插入行总数, true, false, true);

            ////设置数据
            for (int i = 插入行; i < 插入行 + 插入行总数 - 1; i++)
            {
                // This loop creates the freed rows after the first: with the example values it
                // creates rows 6 and 7. With a count of 1 it does not run.
                HSSFRow row = null;
                HSSFCell newCell = null, sourceCell = null;
                row = (HSSFRow)sheet.CreateRow(i + 1);
                // Only cells that exist in the style row are created, each at the same column
                // index.
                for (int j = 源格式行.FirstCellNum; j < 源格式行.LastCellNum; j++)
                {
                    sourceCell = (HSSFCell)源格式行.GetCell(j);
                    //源格式行的当前列为空则跳过
                    if(sourceCell==null){
                        // A gap in the style row leaves the new row without a cell at that column.
                        continue;
                    }
                    //新行的当前列
                    newCell = (HSSFCell)row.CreateCell(j);

                    //设置cell样式
                    newCell.CellStyle = sourceCell.CellStyle;
                    //设置cell内容的格式
                    newCell.SetCellType(sourceCell.CellType);


                }


            }
            
            ////设置插入位置的行
            // A position that held no row before the shift has none after it, so one is created.
            HSSFRow 被插入的行 = (HSSFRow)(sheet.GetRow(插入行) ?? sheet.CreateRow(插入行));
            // The insertion row itself is styled here, after the loop, so the full count of rows
            // gets the format.
            HSSFCell thisCell = null, insertCell=null ;
            //设置cell的style
            for (int i = 源格式行.FirstCellNum; i < 源格式行.LastCellNum; i++)
            {
                thisCell = (HSSFCell)源格式行.GetCell(i);
                if (thisCell == null)
                {
                    continue;
                }
                // CreateCell gives a new cell at each position. Only the style and the cell type
                // are copied from the style row, not its value.
                insertCell = (HSSFCell)被插入的行.CreateCell(i);

                //设置cell样式
                insertCell.CellStyle = thisCell.CellStyle;
                //设置cell内容的格式
                insertCell.SetCellType(thisCell.CellType);


            }


        }
        
    }
}
