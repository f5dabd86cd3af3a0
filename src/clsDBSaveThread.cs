/*
 * Saves the staged rows of the side-by-side view into a checkup table and an interview table
 * inside one database transaction, on a worker thread that reports progress. doRun first
 * intersects the view's columns with each target table's columns (doInit), then builds one T-SQL
 * batch for either the insert or the update mode, and runs that batch once per view row. The row
 * values are passed as numbered parameters. Those numbers come from enumerating the same
 * columnInfo dictionaries that were used to build the batch, so the batch text and the parameter
 * lists stay in step. Any exception or a cancel rolls back every row.
 */
namespace mm60PlgSv連合会取り込み
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// DuplicateDic, TblKenshin, TblMonshin and DuplicateKbn must be set before doRun runs. They
    /// are read while the SQL is built and again for each row.
    /// </summary>
    internal class clsDBSaveThread : clsAbstractThread
    {
        public const string DUP_INSERT = "新規";
        public const string DUP_UPDATE = "重複";
        /// <summary>
        /// "#,0" adds thousands separators, so 1234 of 5000 becomes "1,234 / 5,000".
        /// </summary>
        private const string PROC_STATUS_MESSAGE = "{0:#,0} / {1:#,0} 件目処理中・・・";
        /// <summary>
        /// D2 sets a minimum width, not a maximum, so index 3 gives kenshin_ins_column_03 and index
        /// 100 gives kenshin_ins_column_100.
        /// </summary>
        private const string REPLACE_KENSHIN_VALUE_NAME = "kenshin_ins_column_{0:D2}";
        private const string REPLACE_KEY_KENSHIN_VALUE_NAME = "kenshin_key_column_{0:D2}";
        private const string REPLACE_MONSHIN_VALUE_NAME = "monshin_ins_column_{0:D2}";
        /// <summary>
        /// Maps the person-matching key columns. Each value is a bracketed column name such as
        /// "[x]" that is pasted as-is into the SQL, and doUpdate strips the brackets to read the
        /// view column.
        /// </summary>
        public Dictionary<string, string> DuplicateDic;
        public string TblKenshin = "";
        public string TblMonshin = "";
        public string DuplicateKbn = "";
        /// <summary>
        /// Index 0 holds the checkup columns and index 1 the interview columns, using the DataType
        /// constants. Each entry maps a column name to its SQL data type name.
        /// </summary>
        private Dictionary<string, string>[] columnInfo = new Dictionary<string, string>[] { new Dictionary<string, string>(), new Dictionary<string, string>() };

        /// <summary>
        /// The command and its SQL are built once, before the loop. sysdate is also taken once, so
        /// every row saved in this run gets the same creation or update time.
        /// </summary>
        public override void doRun()
        {
            clsProgressEvent proc = new clsProgressEvent();
            try
            {
                this.doInit();
                dataSaveDelegate saveProc = this.getDelegateSaveProc();
                clsDataBase.getInstance().BeginTran();
                DataTable yokonarabiData = this.getYokonarabiData(this.DuplicateKbn);
                proc.TotalCount = yokonarabiData.Rows.Count;
                base.OnProcessStart(proc);
                SqlCommand sql = this.isInsert() ? this.createInsertCommand() : this.createUpdateCommand();
                string sysdate = DateTime.Now.ToString();
                foreach (DataRow row in yokonarabiData.Rows)
                {
                    proc.Count++;
                    // Status is raised on rows 1, 11, 21 and so on, to limit event traffic. With
                    // 25 rows it fires three times.
                    if ((proc.Count % 10) == 1)
                    {
                        proc.Message = string.Format(PROC_STATUS_MESSAGE, proc.Count, proc.TotalCount);
                        base.OnProcessStatus(proc);
                    }
                    // Cancel is checked before each row. Throwing sends control to the catch,
                    // which rolls back rows already written in this run.
                    if (this.CancelFlg)
                    {
                        throw new Exception("中断しました");
                    }
                    saveProc(sql, row, sysdate);
                }
                clsDataBase.getInstance().Commit();
                proc.Message = string.Format("{0}（{1}秒かかりました）", string.Format("{0}が完了しました", "登録処理"), proc.TotalSeconds());
            }
            catch (Exception exception)
            {
                proc.Message = exception.Message;
                proc.IsException = true;
                clsDataBase.getInstance().Rollback();
            }
            // Raised after both success and failure. IsException tells the listener which case
            // happened.
            base.OnProcessEnd(proc);
        }

        /// <summary>
        /// A view column is kept only if the target table also has it, so a column present in both
        /// tables lands in both dictionaries. The dictionaries are cleared first so that a second
        /// run does not hit a duplicate-key Add.
        /// </summary>
        private void doInit()
        {
            Dictionary<string, string> columnNameDic = this.getColumnNameDic(clsConst.TABLE_YOKONARABI_SAVE_V);
            Dictionary<string, string>[] tableColumnDics = new Dictionary<string, string>[2];
            tableColumnDics[DataType.Kenshin] = this.getColumnNameDic(this.TblKenshin);
            tableColumnDics[DataType.Monshin] = this.getColumnNameDic(this.TblMonshin);
            this.columnInfo[DataType.Kenshin].Clear();
            this.columnInfo[DataType.Monshin].Clear();
            foreach (KeyValuePair<string, string> pair in columnNameDic)
            {
                for (int i = 0; i < tableColumnDics.Length; i++)
                {
                    if (tableColumnDics[i].ContainsKey(pair.Key))
                    {
                        this.columnInfo[i].Add(pair.Key, tableColumnDics[i][pair.Key]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a map from column name to DATA_TYPE for a table. A table that returns the same
        /// column name twice would make Add throw.
        /// </summary>
        private Dictionary<string, string> getColumnNameDic(string tableName)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            DataTable columnInfo = clsDataAccess.getColumnInfo(tableName);
            string key = "";
            foreach (DataRow row in columnInfo.Rows)
            {
                key = row["COLUMN_NAME"].ToString();
                // The catalog spelling of this one column uses full-width parentheses. It is
                // renamed to the half-width form so that it matches the view's column name during
                // the intersection in doInit.
                if (key.Equals("採血時間（食後）"))
                {
                    key = "採血時間(食後)";
                }
                dictionary.Add(key, row["DATA_TYPE"].ToString());
            }
            return dictionary;
        }

        /// <summary>
        /// Any DuplicateKbn other than DUP_INSERT, including an empty string, takes the update
        /// path.
        /// </summary>
        public bool isInsert() => 
            this.DuplicateKbn.Equals(DUP_INSERT);

        private dataSaveDelegate getDelegateSaveProc()
        {
            if (this.isInsert())
            {
                return new dataSaveDelegate(this.doInsert);
            }
            return new dataSaveDelegate(this.doUpdate);
        }

        /// <summary>
        /// The filter value is quoted, and any single quotes are doubled, so O'X becomes 'O''X'. A
        /// null becomes an empty string.
        /// </summary>
        private DataTable getYokonarabiData(string dupKbn)
        {
            string sqlYokonarabiV_data = clsFunc.getSqlYokonarabiV_data(true);
            sqlYokonarabiV_data = sqlYokonarabiV_data.Replace("{table}", clsConst.TABLE_YOKONARABI_SAVE_V);
            sqlYokonarabiV_data = sqlYokonarabiV_data.Replace("{where}", string.Format("[新規重複] = '{0}'", (dupKbn ?? "").Replace("'", "''")));
            return clsDataBase.getInstance().doSqlQuery(sqlYokonarabiV_data);
        }

        /// <summary>
        /// Insert batch order: declarations, insert the checkup row and capture its new number,
        /// derive its year and visit count, then insert the interview row linked to that number.
        /// </summary>
        private SqlCommand createInsertCommand()
        {
            string str = this.getDeclare();
            str = str + this.getKenshinInsertSql();
            str = str + this.getKenshinCountUpdSql();
            str = str + this.getMonshinInsertSql();
            return clsDataBase.getInstance().createCommand(str);
        }

        /// <summary>
        /// Update batch order: find the existing checkup row and overwrite it, then update its
        /// interview row. The interview insert at the end runs only when that update touched no
        /// row.
        /// </summary>
        private SqlCommand createUpdateCommand()
        {
            string str = this.getDeclare();
            str = str + this.getKenshinUpdateSql();
            str = str + this.getMonshinUpdateSql();
            str = str + this.getMonshinInsertSql();
            return clsDataBase.getInstance().createCommand(str);
        }

        private void doInsert(SqlCommand sql, DataRow row, string sysdate)
        {
            // The parameter names built here must match the ones getKenshinInsertSql and
            // getMonshinInsertSql wrote. Both sides enumerate the same unchanged dictionary from
            // index 0.
            Dictionary<string, KeyValuePair<string, string>> valueInfos = new Dictionary<string, KeyValuePair<string, string>>();
            int idx = 0;
            foreach (KeyValuePair<string, string> pair in this.columnInfo[DataType.Kenshin])
            {
                valueInfos.Add(string.Format(REPLACE_KENSHIN_VALUE_NAME, idx), new KeyValuePair<string, string>(pair.Value, row[pair.Key].ToString()));
                idx++;
            }
            idx = 0;
            foreach (KeyValuePair<string, string> pair in this.columnInfo[DataType.Monshin])
            {
                valueInfos.Add(string.Format(REPLACE_MONSHIN_VALUE_NAME, idx), new KeyValuePair<string, string>(pair.Value, row[pair.Key].ToString()));
                idx++;
            }
            // Feeds @sysdate, which the declare block copies into @作成日時, or into @更新日時 when
            // updating.
            valueInfos.Add("sysdate", new KeyValuePair<string, string>("varchar", sysdate));
            clsDataBase.getInstance().doExecuteQuery(sql, valueInfos);
        }

        private void doUpdate(SqlCommand sql, DataRow row, string sysdate)
        {
            // Key parameters are filled first. Their type is looked up in the checkup column map,
            // so a key column missing from the checkup table throws KeyNotFoundException.
            Dictionary<string, KeyValuePair<string, string>> valueInfos = new Dictionary<string, KeyValuePair<string, string>>();
            int idx = 0;
            string oldValue = "";
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                oldValue = pair.Value.Replace("[", "").Replace("]", "");
                valueInfos.Add(string.Format(REPLACE_KEY_KENSHIN_VALUE_NAME, idx), new KeyValuePair<string, string>(this.columnInfo[DataType.Kenshin][oldValue], row[oldValue].ToString()));
                idx++;
            }
            // Bound to @jisshiDate, which together with the key columns selects the existing
            // checkup row to update.
            valueInfos.Add("jisshiDate", new KeyValuePair<string, string>("datetime", row["実施年月日"].ToString()));
            idx = 0;
            foreach (KeyValuePair<string, string> pair in this.columnInfo[DataType.Kenshin])
            {
                valueInfos.Add(string.Format(REPLACE_KENSHIN_VALUE_NAME, idx), new KeyValuePair<string, string>(pair.Value, row[pair.Key].ToString()));
                idx++;
            }
            idx = 0;
            foreach (KeyValuePair<string, string> pair in this.columnInfo[DataType.Monshin])
            {
                valueInfos.Add(string.Format(REPLACE_MONSHIN_VALUE_NAME, idx), new KeyValuePair<string, string>(pair.Value, row[pair.Key].ToString()));
                idx++;
            }
            valueInfos.Add("sysdate", new KeyValuePair<string, string>("varchar", sysdate));
            clsDataBase.getInstance().doExecuteQuery(sql, valueInfos);
        }

        private string getDeclare()
        {
            if (this.isInsert())
            {
                // @Upd健診データ番号 is set to NULL here, so the interview insert's "@Upd健診データ番号 IS NULL"
                // guard always lets the insert run in insert mode.
                return "\r\n                    DECLARE @MyTableVar table(\r\n                        New健診データ番号 int\r\n                    );\r\n                    DECLARE @健診データ番号 int;\r\n                    DECLARE @作成日時 datetime;\r\n                    DECLARE @健診回数 int;\r\n                    DECLARE @Upd健診データ番号 int;\r\n\r\n                    SET @作成日時 = @sysdate;\r\n                    SET @Upd健診データ番号 = NULL;\r\n                ";
            }
            return "\r\n                    DECLARE @MyTableVar table(\r\n                        健診データ番号 int\r\n                    );\r\n                    DECLARE @Upd健診データ番号 int;\r\n                    DECLARE @健診データ番号 int;\r\n                    DECLARE @更新日時 datetime;\r\n                    DECLARE @作成日時 datetime;\r\n\r\n                    SET @更新日時 = @sysdate;\r\n                    SET @作成日時 = @更新日時;\r\n                ";
        }

        private string getKenshinInsertSql()
        {
            // OUTPUT writes the new row's number into the table variable. It is read into @健診データ番号
            // and the variable is then emptied, because the batch runs again for the next row in
            // the same transaction.
            string str = "\r\n                INSERT INTO {tbl_kenshin}\r\n                    ([健診_作成日時],[健診_更新日時], {colNames})\r\n                    OUTPUT INSERTED.健診_健診データ番号\r\n                        INTO @MyTableVar\r\n                VALUES\r\n                    (@作成日時,@作成日時, {values});\r\n\r\n                SET @健診データ番号 = (\r\n                    SELECT  New健診データ番号\r\n                    FROM    @MyTableVar\r\n                );\r\n                DELETE FROM @MyTableVar;\r\n            ";
            string colNames = "[" + string.Join("],\r\n[", Enumerable.ToArray<string>(this.columnInfo[DataType.Kenshin].Keys)) + "]";
            List<string> values = new List<string>();
            for (int i = 0; i < this.columnInfo[DataType.Kenshin].Count; i++)
            {
                values.Add("@" + string.Format(REPLACE_KENSHIN_VALUE_NAME, i));
            }
            str = str.Replace("{tbl_kenshin}", this.TblKenshin);
            str = str.Replace("{colNames}", colNames);
            return str.Replace("{values}", string.Join(",", values.ToArray()));
        }

        private string getKenshinCountUpdSql()
        {
            // The year is taken after moving the date back three months. So 2024-03-15 gives 2023
            // and 2024-04-01 gives 2024. The visit count is the highest count among the same
            // person's rows in that year with a different date, plus one, or 1 if there are none.
            string str = "\r\n                UPDATE  {tbl_kenshin}\r\n                SET     [年度]=YEAR(DATEADD(month, -3, [実施年月日]))\r\n                WHERE   [健診_健診データ番号]=@健診データ番号;\r\n\r\n                SET @健診回数 = (\r\n                    SELECT  ISNULL(MAX(T2.[健診回数]), 0) + 1\r\n                    FROM    {tbl_kenshin} AS T1\r\n                        ,   {tbl_kenshin} AS T2\r\n                    WHERE   T1.[健診_健診データ番号] = @健診データ番号\r\n                    {kojin_info}\r\n                        AND T2.[年度] = T1.[年度]\r\n                        AND T2.[実施年月日] <> T1.[実施年月日]\r\n                );\r\n\r\n                UPDATE  {tbl_kenshin}\r\n                SET     [健診回数] = @健診回数\r\n                WHERE   [健診_健診データ番号] = @健診データ番号;\r\n            ";
            string kojinInfo = "";
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                // One equality per key column ties the other rows to the same person. pair.Value
                // already carries its brackets.
                kojinInfo = kojinInfo + string.Format("                        AND T2.{0} = T1.{0}\r\n", pair.Value);
            }
            str = str.Replace("{kojin_info}", kojinInfo);
            return str.Replace("{tbl_kenshin}", this.TblKenshin);
        }

        private string getMonshinInsertSql()
        {
            // The interview values come from parameters, but the SELECT still joins the view to
            // the new checkup row by date and key columns. A row is inserted only when that join
            // matches and at least one interview column in the view is non-null.
            string str = "\r\n                INSERT INTO {tbl_monshin}\r\n                    ([問診_健診データ番号],[問診_作成日時],[問診_更新日時],{colNames})\r\n                (\r\n                    SELECT\r\n                        @健診データ番号,\r\n                        @作成日時,\r\n                        @作成日時,\r\n                        {values}\r\n                    FROM\r\n                        {table} T1\r\n                    INNER JOIN {tbl_kenshin} T2\r\n                    ON  T2.[実施年月日] = T1.[実施年月日]\r\n                    {kojin_info}\r\n                    WHERE\r\n                        T2.[健診_健診データ番号] = @健診データ番号\r\n                    AND @Upd健診データ番号 IS NULL\r\n                    AND ({where2})\r\n                )\r\n            ";
            string colNames = "[" + string.Join("],\r\n[", Enumerable.ToArray<string>(this.columnInfo[DataType.Monshin].Keys)) + "]";
            // Gives "T1.[a] IS NOT NULL OR T1.[b] IS NOT NULL", so a view row whose interview
            // columns are all null creates no interview record.
            string where2 = "T1.[" + string.Join("] IS NOT NULL\r\n OR T1.[", Enumerable.ToArray<string>(this.columnInfo[DataType.Monshin].Keys)) + "] IS NOT NULL\r\n";
            List<string> values = new List<string>();
            for (int i = 0; i < this.columnInfo[DataType.Monshin].Count; i++)
            {
                values.Add("@" + string.Format(REPLACE_MONSHIN_VALUE_NAME, i));
            }
            string kojinInfo = "";
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                kojinInfo = kojinInfo + string.Format("                        AND T2.{0} = T1.{1}\r\n", pair.Value, pair.Value);
            }
            str = str.Replace("{tbl_monshin}", this.TblMonshin);
            str = str.Replace("{colNames}", colNames);
            str = str.Replace("{values}", string.Join(",", values.ToArray()));
            str = str.Replace("{table}", clsConst.TABLE_YOKONARABI_SAVE_V);
            str = str.Replace("{tbl_kenshin}", this.TblKenshin);
            str = str.Replace("{kojin_info}", kojinInfo);
            return str.Replace("{where2}", where2);
        }

        private string getKenshinUpdateSql()
        {
            // max() picks one row if several share the date and keys. If none match, @健診データ番号 is
            // NULL, the "= NULL" tests match nothing, and nothing is written for that row.
            string str = "\r\n                SET @健診データ番号 = (\r\n                    SELECT max(健診_健診データ番号) FROM {tbl_kenshin}\r\n                    WHERE  [実施年月日] = @jisshiDate AND \r\n                           {kojin_info}\r\n                );\r\n\r\n                UPDATE  {tbl_kenshin}\r\n                SET     [健診_更新日時]=@更新日時,{values}\r\n                WHERE   [健診_健診データ番号] = @健診データ番号;\r\n            ";
            int idx = 0;
            List<string> kojinInfo = new List<string>();
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                // The parameters are numbered by position in DuplicateDic. doUpdate fills them in
                // the same enumeration order.
                kojinInfo.Add(string.Format("{0} = @{1}\r\n", pair.Value, string.Format(REPLACE_KEY_KENSHIN_VALUE_NAME, idx)));
                idx++;
            }
            idx = 0;
            List<string> values = new List<string>();
            foreach (KeyValuePair<string, string> pair in this.columnInfo[DataType.Kenshin])
            {
                values.Add(string.Format("[{0}] = @{1}\r\n", pair.Key, string.Format(REPLACE_KENSHIN_VALUE_NAME, idx)));
                idx++;
            }
            str = str.Replace("{tbl_kenshin}", this.TblKenshin);
            str = str.Replace("{kojin_info}", string.Join(" AND ", kojinInfo.ToArray()));
            return str.Replace("{values}", string.Join(",", values.ToArray()));
        }

        private string getMonshinUpdateSql()
        {
            // OUTPUT records whether an interview row was updated. @Upd健診データ番号 is non-null then,
            // and the following interview insert is skipped. When no row matched, it stays NULL
            // and the insert creates the row.
            string str = "\r\n                UPDATE  {tbl_monshin}\r\n                SET     [問診_更新日時]=@更新日時,{values}\r\n                OUTPUT  INSERTED.問診_健診データ番号 INTO @MyTableVar\r\n                WHERE   [問診_健診データ番号] = @健診データ番号;\r\n\r\n                SET @Upd健診データ番号 = (\r\n                    SELECT  健診データ番号\r\n                    FROM    @MyTableVar\r\n                );\r\n\r\n                DELETE FROM @MyTableVar;\r\n            ";
            int idx = 0;
            List<string> values = new List<string>();
            foreach (KeyValuePair<string, string> pair in this.columnInfo[DataType.Monshin])
            {
                values.Add(string.Format("[{0}] = @{1}\r\n", pair.Key, string.Format(REPLACE_MONSHIN_VALUE_NAME, idx)));
                idx++;
            }
            str = str.Replace("{tbl_monshin}", this.TblMonshin);
            return str.Replace("{values}", string.Join(",", values.ToArray()));
        }

        /// <summary>
        /// These are the array indexes into columnInfo and the local table of column maps in
        /// doInit.
        /// </summary>
        private class DataType
        {
            public const int Kenshin = 0;
            public const int Monshin = 1;
        }

        /// <summary>
        /// The signature shared by doInsert and doUpdate, so that doRun can call either one without
        /// branching inside the loop.
        /// </summary>
        private delegate void dataSaveDelegate(SqlCommand sql, DataRow row, string sysdate);
    }
}
