/*
 * Static helpers shared by the import: reading Shift_JIS text, picking a folder, mapping data-type
 * codes to tables and file patterns, writing error rows to a log table, reading per-file states
 * from a settings table, building a column-to-group map, exporting a DataTable as CSV, and posting
 * work to the UI thread. getDataType folds TKAB052 and TKAB062 into TKAB051 and TKAB061, and
 * getDataTypeTable and the validator factory both rely on that mapping. Database work goes through
 * the clsDataBase singleton, and SQL text is built by replacing {table}-style placeholders with
 * constants before it runs, with values passed as named parameters in the log inserts.
 */
using Microsoft.VisualBasic;
using Microsoft.WindowsAPICodePack.Dialogs;
using mm50simple;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace mm60PlgSv連合会取り込み
{
    /// <summary>
    /// 共通関数クラス
    /// </summary>
    class clsFunc
    {
        /// <summary>
        /// ファイルの内容を取得します
        /// </summary>
        /// <param name="ppath"></param>
        /// <returns></returns>
        public static string getFileContent(string ppath)
        {
            // Reads the whole file into memory in one call, decoded as Shift_JIS.
            return File.ReadAllText(ppath, Encoding.GetEncoding("Shift_JIS"));
        }

        /// <summary>
        /// フォルダ選択ダイアログを表示しパスを返します
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="prePath"></param>
        /// <returns></returns>
        public static string showFolderDialog(IntPtr parent, string prePath)
        {
            // The using block disposes the dialog; an empty string is returned when the user
            // cancels.
            using (CommonOpenFileDialog dlg = new CommonOpenFileDialog(clsConst.MSG_FOLDER_DIALOG))
            {
                string folder = "";
                dlg.IsFolderPicker = true;
                // Restricts the choice to file-system folders, so FileName holds a usable folder
                // path.
                dlg.AllowNonFileSystemItems = false; // important
                dlg.AddToMostRecentlyUsedList = true;

                // prePath sets the folder the dialog opens in.
                dlg.InitialDirectory = prePath;
                dlg.ShowPlacesList = true;

                if (dlg.ShowDialog(parent) == CommonFileDialogResult.Ok)
                {
                    folder = dlg.FileName;
                }
                return folder;
            }
        }

        /// <summary>
        /// テーブル名を取得
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static string getDataTypeTable(string dataType)
        {
            string table = "";

            // Normalizes first, so TKAB052 maps to the TKAB051 table and TKAB062 to the TKAB061
            // table; an unknown type leaves the table empty.
            switch (getDataType(dataType))
            {
                case clsConst.CSV_TYPE_FKAC131:
                    table = clsConst.TABLE_FKAC131;
                    break;
                case clsConst.CSV_TYPE_FKAC163:
                    table = clsConst.TABLE_FKAC163;
                    break;
                case clsConst.CSV_TYPE_FKAC167:
                    table = clsConst.TABLE_FKAC167;
                    break;
                case clsConst.CSV_TYPE_FKAC164:
                    table = clsConst.TABLE_FKAC164;
                    break;
                case clsConst.CSV_TYPE_TKAB051:
                case clsConst.CSV_TYPE_TKAB052:
                    table = clsConst.TABLE_TKAB051;
                    break;
                case clsConst.CSV_TYPE_TKAB061:
                case clsConst.CSV_TYPE_TKAB062:
                    table = clsConst.TABLE_TKAB061;
                    break;
                default:
                    break;
            }

            return table;
        }

        /// <summary>
        /// データ種別
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static string getDataType(string dataType)
        {
            string ret = dataType;
            // For example, TKAB052 returns TKAB051; any code not listed here is returned
            // unchanged.
            if (dataType.Equals(clsConst.CSV_TYPE_TKAB051) || dataType.Equals(clsConst.CSV_TYPE_TKAB052))
            {
                ret = clsConst.CSV_TYPE_TKAB051;
            }
            else if (dataType.Equals(clsConst.CSV_TYPE_TKAB061) || dataType.Equals(clsConst.CSV_TYPE_TKAB062))
            {
                ret = clsConst.CSV_TYPE_TKAB061;
            }

            return ret;
        }

        /// <summary>
        /// 取り込み対象のファイル名
        /// </summary>
        /// <returns></returns>
        public static List<string> getDataTypes()
        {
            // Six normalized types, one per table; the validator factory builds one validator for
            // each.
            return new List<string>(new string[] { clsConst.CSV_TYPE_FKAC131, clsConst.CSV_TYPE_FKAC163, clsConst.CSV_TYPE_FKAC164, clsConst.CSV_TYPE_FKAC167, clsConst.CSV_TYPE_TKAB051, clsConst.CSV_TYPE_TKAB061 });
        }

        /// <summary>
        /// 対象ファイルのみ取得
        /// </summary>
        /// <returns></returns>
        public static List<string> getAllDataTypes()
        {
            // Eight types including the TKAB052 and TKAB062 variants, used to search for files.
            return new List<string>(new string[] { clsConst.CSV_TYPE_FKAC131, clsConst.CSV_TYPE_FKAC163, clsConst.CSV_TYPE_FKAC164, clsConst.CSV_TYPE_FKAC167, clsConst.CSV_TYPE_TKAB051, clsConst.CSV_TYPE_TKAB052, clsConst.CSV_TYPE_TKAB061, clsConst.CSV_TYPE_TKAB062 });
        }

        public static FileInfo[] getFileInfos(string folder)
        {
            List<FileInfo> fileInfos = new List<FileInfo>();

            DirectoryInfo di = new DirectoryInfo(folder);
            // A missing folder yields an empty array rather than an exception.
            if (di.Exists)
            {
                string pattern = "";
                foreach (string dataType in getAllDataTypes())
                {
                    // CSV_FILE_TYPE is a format string with {0} for the type; each type runs its
                    // own top-level search, and the results are appended in the type order above.
                    pattern = string.Format(clsConst.CSV_FILE_TYPE, dataType);
                    fileInfos.AddRange(di.GetFiles(pattern, SearchOption.TopDirectoryOnly));

                }
            }
            return fileInfos.ToArray();
        }

        /// <summary>
        /// 改行を削除
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static string TrimCrLf(string target)
        {
            // Removes only the run of CR and LF at the end: "a\r\nb\r\n" becomes "a\r\nb".
            return Regex.Replace(target, "[\r\n]+$", "");
        }


        /// <summary>
        /// 重複チェック判定
        /// </summary>
        /// <returns></returns>
        public static Duplicate getDuplicateProperty()
        {
            Duplicate duplicate = Duplicate.Default;

            // SettingMode 1 gives KojinNo, 2 gives KojinInfo, and any other value gives Default.
            switch (mm60PlgSv連合会取り込み.Properties.Settings.Default.SettingMode)
            {
                case 1:
                    duplicate = Duplicate.KojinNo;
                    break;
                case 2:
                    duplicate = Duplicate.KojinInfo;
                    break;
                default:
                    duplicate = Duplicate.Default;
                    break;
            }
            return duplicate;
        }

        public static string getMonshinTableName(int dantaiId)
        {
            // D3 pads to at least three digits: 7 gives "mm40_d007_問診", while 1234 stays
            // "mm40_d1234_問診".
            return string.Format("mm40_d{0:D3}_問診", dantaiId);
        }

        /// <summary>
        /// 横並びのSQLを取得
        /// </summary>
        /// <returns></returns>
        public static string getSqlYokonarabiV_data(bool where = false)
        {
            string sql = @"select * from {table} {where} ORDER BY [個人_整理用番号２], [実施年月日]";
            // With where true, the text becomes "where {where}", so the caller must still replace
            // both {table} and {where}; with false, both are left to the caller except {where},
            // which is removed.
            return sql.Replace("{where}", where ? "where {where}" : "");
        }

        public static string getSqlYokonarabi_data()
        {
            // The caller replaces {table} before running this query.
            return @"select * from {table} ORDER BY [データ管理番号１], [健診実施年月日]";
        }

        /// <summary>
        /// Inserts one log row per validation error, numbering 連番 from 1 within the call; 列番号 is
        /// the error's 1-based ColumnIdx and サイズ is the length of the value.
        /// </summary>
        public static void saveLogErrorMessage(string fileKey, int line, List<clsValidationError> list)
        {
            string sql = @"insert into [{table}] (
                    [fileKey],
                    [連番],
                    [行番号],
                    [列番号],
                    [列名],
                    [サイズ],
                    [ログ],
                    [補足])
                values (
                    @fileKey,
                    @連番,
                    @行番号,
                    @列番号,
                    @列名,
                    @サイズ,
                    @ログ,
                    @補足)";
            sql = sql.Replace("{table}", clsConst.TABLE_LOG);
            
            for (int i = 0; i < list.Count; i++)
            {
                // A fresh parameter dictionary per row, since Add would throw on keys left over
                // from the previous error.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("fileKey", fileKey);
                dic.Add("連番", (i + 1).ToString());
                dic.Add("行番号", line.ToString());
                dic.Add("列番号", list[i].ColumnIdx.ToString());
                dic.Add("列名", list[i].FieldName);
                dic.Add("サイズ", list[i].Size.ToString());
                dic.Add("ログ", list[i].Message);
                dic.Add("補足", list[i].Value);
                clsDataBase.getInstance().doExecuteQuery(sql, dic);
            }
        }

        /// <summary>
        /// Logs a read error held by the reader as a single row with 行番号 0 and 連番 1, taking the
        /// column number, field and value from the reader.
        /// </summary>
        public static void saveLogErrorMessage(clsCsvFileReader reader)
        {
            string sql = @"insert into [{table}] (
                    [fileKey],
                    [連番],
                    [行番号],
                    [列番号],
                    [列名],
                    [サイズ],
                    [ログ],
                    [補足])
                values (
                    @fileKey,
                    @連番,
                    @行番号,
                    @列番号,
                    @列名,
                    @サイズ,
                    @ログ,
                    @補足)";
            sql = sql.Replace("{table}", clsConst.TABLE_LOG);

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("fileKey", reader.FileKey);
            dic.Add("連番", "1");
            dic.Add("行番号", "0");
            dic.Add("列番号", reader.ErrorColNum);
            dic.Add("列名", reader.ErrorField);
            dic.Add("サイズ", reader.ErrorValue.Length.ToString());
            dic.Add("ログ", reader.ErrorMessage);
            dic.Add("補足", reader.ErrorValue);
            clsDataBase.getInstance().doExecuteQuery(sql, dic);
        }

        /// <summary>
        /// Logs a line-level message with no column details; the column, name, size and value
        /// parameters are empty strings.
        /// </summary>
        public static void saveLogErrorMessage(string fileKey, int line, string errMsg)
        {
            string sql = @"insert into [{table}] (
                    [fileKey],
                    [連番],
                    [行番号],
                    [列番号],
                    [列名],
                    [サイズ],
                    [ログ],
                    [補足])
                values (
                    @fileKey,
                    @連番,
                    @行番号,
                    @列番号,
                    @列名,
                    @サイズ,
                    @ログ,
                    @補足)";
            sql = sql.Replace("{table}", clsConst.TABLE_LOG);

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("fileKey", fileKey);
            dic.Add("連番", "1");
            dic.Add("行番号", line.ToString());
            dic.Add("列番号", "");
            dic.Add("列名", "");
            dic.Add("サイズ", "");
            dic.Add("ログ", errMsg);
            dic.Add("補足", "");
            clsDataBase.getInstance().doExecuteQuery(sql, dic);
        }

        /// <summary>
        /// ステータス判定
        /// </summary>
        /// <param name="status"></param>
        /// <param name="bit"></param>
        /// <returns></returns>
        public static bool isStatus(int status, int bit)
        {
            // For example, status 3 (FileLoad | Yokonarabi) with bit 2 gives true and with bit 4
            // gives false.
            return ((status & bit) != 0) ? true : false;
        }

        public static bool existsError(int status)
        {
            // Compares 状態 for exact equality, not by bit, so a row with state 5 (FileLoad | Error)
            // does not match 4.
            string sql = "select count([FileKey]) from [{table}] where [状態] = {status}";
            sql = sql.Replace("{table}", clsConst.TABLE_SETTING);
            sql = sql.Replace("{status}", status.ToString());
            return clsDataBase.getInstance().doSqlQueryCount(sql) > 0 ? true : false;
        }

        public static bool isAllStatus(int status)
        {
            // Counts rows whose state differs; an empty table also gives zero, so the result is
            // then true.
            string sql = "select count([FileKey]) from [{table}] where [状態] <> {status}";
            sql = sql.Replace("{table}", clsConst.TABLE_SETTING);
            sql = sql.Replace("{status}", status.ToString());
            return clsDataBase.getInstance().doSqlQueryCount(sql) == 0 ? true : false;
        }

        /// <summary>
        /// 検査問診の列名対比を生成する
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> createKenshinMonshinDic()
        {
            // Maps each column name to 1 or 2: query rows by category, then the fixed FKAC names
            // as 1 and the fixed TKAB names as 2.
            Dictionary<string, int> dic = new Dictionary<string, int>();
            
            // 質問票
            string sql = @"
                select
                    t0.項目コード,
                    t0.区分名称,
                    case 
                        when c.列名 = '' then c.ＸＭＬ表示名
                        when c.列名 is null then c.ＸＭＬ表示名
                        else c.列名
                    end  as 列名
                from
                    {tbl_kensa} t0
                left outer join
                    {tbl_kensa_komoku} c
                on
                    t0.項目コード = c.項目コード
                order by 
                    c.順番号";
            sql = sql.Replace("{tbl_kensa}", clsConst.TABLE_KENSA);
            sql = sql.Replace("{tbl_kensa_komoku}", clsConst.TABLE_KENSA_KOMOKU);
            DataTable tbl = clsDataBase.getInstance().doSqlQuery(sql);
            string jlac10 = "";
            string columnName = "";
            int mode = 0;
            foreach (DataRow row in tbl.Rows)
            {
                jlac10 = row["項目コード"].ToString();
                // Rows without an item code are skipped.
                if (string.IsNullOrEmpty(jlac10))
                {
                    continue;
                }
                
                columnName = row["列名"].ToString();
                // The first row for a column name wins, in the query's 順番号 order.
                if (dic.ContainsKey(columnName))
                {
                    continue;
                }

                switch (row["区分名称"].ToString())
                {
                    case "診察":
                        // Under 診察, only 家族歴_その他 maps to 2; every other examination column maps to
                        // 1, as does any category not named here.
                        mode = "家族歴_その他".Equals(columnName) ? 2 : 1;
                        break;
                    case "質問票":
                    case "生活機能基本チェックリスト":
                        mode = 2;
                        break;
                    default:
                        mode = 1;
                        break;
                }
                dic.Add(columnName, mode);
            }

            // FKACファイル固有
            string[] fkac = { "個人_保険者番号", "保険者名", "個人_年度末年齢", "個人_郵便番号", "個人_電話", "個人_住所", "個人_受診券整理番号", "個人_受診券有効期限", "個人_利用券整理番号", "個人_利用券有効期限", "健診機関番号", "心電図判定", "健診_備考１", "健診_備考２", "健診_備考３", "健診_備考４", "健診_備考５", "健診_備考６", "健診_備考７", "健診_備考８", "健診_備考９", "健診_備考１０", "健診_備考１１", "健診_備考１２", "健診_備考１３", "健診_備考１４", "健診_備考１５", "健診_備考１６", "健診_備考１７", "健診_備考１８", "健診_備考１９", "健診_備考２０" };
            for (int i = 0; i < fkac.Length; i++)
            {
                columnName = fkac[i];
                // Add throws ArgumentException if a name here was already added from the query, so
                // these names must not appear as column names in the item tables.
                dic.Add(columnName, 1);
            }

            // TKABファイル固有
            string[] tkab = { "既往歴_糖尿病", "既往歴_高血圧症", "既往歴_脂質異常症", "既往歴_脳卒中", "既往歴_心臓病", "既往歴_腎臓病", "既往歴_急性腎不全", "既往歴_閉塞性動脈硬化", "既往歴_腎・尿路結石", "既往歴_痛風関節炎", "既往歴_痛風", "既往歴_高尿酸血症", "既往歴_肝臓病", "既往歴_高中性脂肪血症", "既往歴_低ＨＤＬコレステロール血症", "既往歴_高ＬＤＬコレステロール血症", "既往歴_高コレステロール血症", "既往歴_脳梗塞", "既往歴_脳出血", "既往歴_無症候性脳血管疾患", "既往歴_一過性脳虚血発作", "既往歴_心筋梗塞・狭心症", "既往歴_心不全", "既往歴_大動脈解離", "既往歴_貧血", "既往歴_認知機能障害", "既往歴_精神疾患", "既往歴_その他"
                , "喫煙数" };
            for (int i = 0; i < tkab.Length; i++)
            {
                columnName = tkab[i];
                // The same duplicate rule applies; these names map to 2.
                dic.Add(columnName, 2);
            }
            return dic;
        }

        static public void outputCsv(string csvFile, DataTable table, bool doubleQuot = false)
        {
            // The file is overwritten, not appended.
            using (var sw = new StreamWriter(csvFile, false, Encoding.GetEncoding("UTF-8")))
            {
                List<string> cols = new List<string>();

                // With doubleQuot, every header and value is wrapped in double quotes; the header
                // row uses each column's Caption.
                string format = doubleQuot ? "\"{0}\"" : "{0}";
                foreach (DataColumn column in table.Columns)
                {
                    cols.Add(string.Format(format, column.Caption));
                }
                sw.WriteLine(string.Join(",", cols.ToArray()));

                foreach (DataRow row in table.Rows)
                {
                    cols.Clear();

                    foreach (DataColumn column in table.Columns)
                    {
                        // DateTime values keep only the date; the '/' in the format is replaced by
                        // the current culture's date separator. A DBNull value writes as an empty
                        // field.
                        if (row[column] != null && row[column] is DateTime)
                        {
                            cols.Add(string.Format(format, ((DateTime)row[column]).ToString("yyyy/MM/dd")));
                            continue;
                        }

                        cols.Add(string.Format(format, row[column].ToString()));
                    }
                    sw.WriteLine(string.Join(",", cols.ToArray()));
                }
            }
        }

        /// <summary>
        /// 特定健診結果の受領有無
        /// </summary>
        /// <returns></returns>
        public static bool isReadFKAC163()
        {
            DataTable tbl = clsDataAccess.getDataTypeCount();
            // True when the count row for FKAC163 holds a value above zero.
            return clsFunc.getDataTypeCount(clsConst.CSV_TYPE_FKAC163, tbl) > 0 ? true : false;
        }

        public static int getDataTypeCount(string dataType, DataTable tbl)
        {
            string filter = @"データ種別 = '{0}'";
            // Finds the count row for one data type; a type with no row counts as 0.
            DataRow[] rows = tbl.Select(string.Format(filter, dataType));
            if (rows.Length <= 0)
            {
                return 0;
            }
            return mm40Database.sqlCInt(rows[0]["cnt"]);
        }


        public static int getHokenjaNo(string hokenjaNo)
        {
            // For example, "０１２３" narrows to "0123", trims to "123" and returns 123; all zeros
            // trim to "" and text that fails to parse returns 0.
            string hNo = getHankakuZeroTrim(hokenjaNo);
            int intHokenjaNo = 0;
            int.TryParse(hNo, out intHokenjaNo);
            return intHokenjaNo;
        }

        public static string getHankakuZeroTrim(string buff)
        {
            // Converts full-width characters to half-width before removing leading '0' characters.
            return Strings.StrConv(buff, VbStrConv.Narrow, 0).TrimStart('0');
        }

        /// <summary>
        /// 処理スレッドから画面スレッドで実行します（画面が閉じられていれば何もしません）
        /// </summary>
        /// <param name="control"></param>
        /// <param name="action"></param>
        public static void doInvoke(System.Windows.Forms.Control control, Action action)
        {
            // Does nothing for a disposed control or one without a window handle, because
            // BeginInvoke needs the handle.
            if (control.IsDisposed || !control.IsHandleCreated)
            {
                return;
            }
            try
            {
                // BeginInvoke queues the action on the UI thread and returns at once, so the
                // action runs later and its exceptions do not reach this caller.
                control.BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // 画面が閉じられた
            }
        }
    }

}
