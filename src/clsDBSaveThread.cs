namespace mm60PlgSv連合会取り込み
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    internal class clsDBSaveThread : clsAbstractThread
    {
        public const string DUP_INSERT = "新規";
        public const string DUP_UPDATE = "重複";
        private const string PROC_STATUS_MESSAGE = "{0:#,0} / {1:#,0} 件目処理中・・・";
        private const string REPLACE_KENSHIN_VALUE_NAME = "kenshin_ins_column_{0:D2}";
        private const string REPLACE_KEY_KENSHIN_VALUE_NAME = "kenshin_key_column_{0:D2}";
        private const string REPLACE_MONSHIN_VALUE_NAME = "monshin_ins_column_{0:D2}";
        public Dictionary<string, string> DuplicateDic;
        public string TblKenshin = "";
        public string TblMonshin = "";
        public string DuplicateKbn = "";
        private Dictionary<string, string>[] columnInfo = new Dictionary<string, string>[] { new Dictionary<string, string>(), new Dictionary<string, string>() };

        public override void doRun()
        {
            clsProgressEvent proc = new clsProgressEvent();
            try
            {
                this.doInit();
                dataSaveDelegate token = this.getDelegateSaveProc();
                clsDataBase.getInstance().BeginTran();
                DataTable yokonarabiData = this.getYokonarabiData(this.DuplicateKbn);
                proc.TotalCount = yokonarabiData.Rows.Count;
                base.OnProcessStart(proc);
                SqlCommand sql = this.isInsert() ? this.createInsertCommand() : this.createUpdateCommand();
                string sysdate = DateTime.Now.ToString();
                foreach (DataRow row in yokonarabiData.Rows)
                {
                    proc.Count++;
                    if ((proc.Count % 10) == 1)
                    {
                        proc.Message = string.Format("{0:#,0} / {1:#,0} 件目処理中・・・", proc.Count, proc.TotalCount);
                        base.OnProcessStatus(proc);
                    }
                    if (this.CancelFlg)
                    {
                        throw new Exception("中断しました");
                    }
                    token(sql, row, sysdate);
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
            base.OnProcessEnd(proc);
        }

        private void doInit()
        {
            Dictionary<string, string> columnNameDic = this.getColumnNameDic("mm60_登録_横並び_登録用_v");
            Dictionary<string, string>[] dictionaryArray1 = new Dictionary<string, string>[2];
            dictionaryArray1[0] = this.getColumnNameDic(this.TblKenshin);
            dictionaryArray1[1] = this.getColumnNameDic(this.TblMonshin);
            this.columnInfo[0].Clear();
            this.columnInfo[1].Clear();
            foreach (KeyValuePair<string, string> pair in columnNameDic)
            {
                for (int i = 0; i < dictionaryArray1.Length; i++)
                {
                    if (dictionaryArray1[i].ContainsKey(pair.Key))
                    {
                        this.columnInfo[i].Add(pair.Key, dictionaryArray1[i][pair.Key]);
                    }
                }
            }
        }

        private Dictionary<string, string> getColumnNameDic(string tableName)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            DataTable columnInfo = clsDataAccess.getColumnInfo(tableName);
            string key = "";
            foreach (DataRow row in columnInfo.Rows)
            {
                key = row["COLUMN_NAME"].ToString();
                if (key.Equals("採血時間（食後）"))
                {
                    key = "採血時間(食後)";
                }
                dictionary.Add(key, row["DATA_TYPE"].ToString());
            }
            return dictionary;
        }

        public bool isInsert() => 
            this.DuplicateKbn.Equals("新規");

        private dataSaveDelegate getDelegateSaveProc()
        {
            if (this.isInsert())
            {
                return new dataSaveDelegate(this.doInsert);
            }
            return new dataSaveDelegate(this.doUpdate);
        }

        private DataTable getYokonarabiData(string dupKbn)
        {
            string sqlYokonarabiV_data = mm60PlgSv連合会取り込み.clsFunc.getSqlYokonarabiV_data(true);
            sqlYokonarabiV_data = sqlYokonarabiV_data.Replace("{table}", "mm60_登録_横並び_登録用_v");
            sqlYokonarabiV_data = sqlYokonarabiV_data.Replace("{where}", string.Format("[新規重複] = '{0}'", (dupKbn ?? "").Replace("'", "''")));
            return clsDataBase.getInstance().doSqlQuery(sqlYokonarabiV_data);
        }

        private SqlCommand createInsertCommand()
        {
            string str = "";
            str = str + this.getDeclare();
            str = str + this.getKenshinInsertSql();
            str = str + this.getKenshinCountUpdSql();
            str = str + this.getMonshinInsertSql();
            return clsDataBase.getInstance().createCommand(str);
        }

        private SqlCommand createUpdateCommand()
        {
            string str = "";
            str = str + this.getDeclare();
            str = str + this.getKenshinUpdateSql();
            str = str + this.getMonshinUpdateSql();
            str = str + this.getMonshinInsertSql();
            return clsDataBase.getInstance().createCommand(str);
        }

        private void doInsert(SqlCommand sql, DataRow row, string sysdate)
        {
            Dictionary<string, KeyValuePair<string, string>> valucInfos = new Dictionary<string, KeyValuePair<string, string>>();
            int num = 0;
            num = 0;
            foreach (KeyValuePair<string, string> pair in this.columnInfo[0])
            {
                valucInfos.Add(string.Format("kenshin_ins_column_{0:D2}", num), new KeyValuePair<string, string>(pair.Value, row[pair.Key].ToString()));
                num++;
            }
            num = 0;
            foreach (KeyValuePair<string, string> pair2 in this.columnInfo[1])
            {
                valucInfos.Add(string.Format("monshin_ins_column_{0:D2}", num), new KeyValuePair<string, string>(pair2.Value, row[pair2.Key].ToString()));
                num++;
            }
            valucInfos.Add("sysdate", new KeyValuePair<string, string>("varchar", sysdate));
            clsDataBase.getInstance().doExecuteQuery(sql, valucInfos);
        }

        private void doUpdate(SqlCommand sql, DataRow row, string sysdate)
        {
            Dictionary<string, KeyValuePair<string, string>> valucInfos = new Dictionary<string, KeyValuePair<string, string>>();
            int num = 0;
            num = 0;
            string oldValue = "";
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                oldValue = pair.Value.Replace("[", "").Replace("]", "");
                valucInfos.Add(string.Format("kenshin_key_column_{0:D2}", num), new KeyValuePair<string, string>(this.columnInfo[0][oldValue], row[oldValue].ToString()));
                num++;
            }
            valucInfos.Add("jisshiDate", new KeyValuePair<string, string>("datetime", row["実施年月日"].ToString()));
            num = 0;
            foreach (KeyValuePair<string, string> pair2 in this.columnInfo[0])
            {
                valucInfos.Add(string.Format("kenshin_ins_column_{0:D2}", num), new KeyValuePair<string, string>(pair2.Value, row[pair2.Key].ToString()));
                num++;
            }
            num = 0;
            foreach (KeyValuePair<string, string> pair3 in this.columnInfo[1])
            {
                valucInfos.Add(string.Format("monshin_ins_column_{0:D2}", num), new KeyValuePair<string, string>(pair3.Value, row[pair3.Key].ToString()));
                num++;
            }
            valucInfos.Add("sysdate", new KeyValuePair<string, string>("varchar", sysdate));
            clsDataBase.getInstance().doExecuteQuery(sql, valucInfos);
        }

        private string getDeclare()
        {
            if (this.isInsert())
            {
                return "\r\n                    DECLARE @MyTableVar table(\r\n                        New健診データ番号 int\r\n                    );\r\n                    DECLARE @健診データ番号 int;\r\n                    DECLARE @作成日時 datetime;\r\n                    DECLARE @健診回数 int;\r\n                    DECLARE @Upd健診データ番号 int;\r\n\r\n                    SET @作成日時 = @sysdate;\r\n                    SET @Upd健診データ番号 = NULL;\r\n                ";
            }
            return "\r\n                    DECLARE @MyTableVar table(\r\n                        健診データ番号 int\r\n                    );\r\n                    DECLARE @Upd健診データ番号 int;\r\n                    DECLARE @健診データ番号 int;\r\n                    DECLARE @更新日時 datetime;\r\n                    DECLARE @作成日時 datetime;\r\n\r\n                    SET @更新日時 = @sysdate;\r\n                    SET @作成日時 = @更新日時;\r\n                ";
        }

        private string getKenshinInsertSql()
        {
            string str = "\r\n                INSERT INTO {tbl_kenshin}\r\n                    ([健診_作成日時],[健診_更新日時], {colNames})\r\n                    OUTPUT INSERTED.健診_健診データ番号\r\n                        INTO @MyTableVar\r\n                VALUES\r\n                    (@作成日時,@作成日時, {values});\r\n\r\n                SET @健診データ番号 = (\r\n                    SELECT  New健診データ番号\r\n                    FROM    @MyTableVar\r\n                );\r\n                DELETE FROM @MyTableVar;\r\n            ";
            string str2 = "[" + string.Join("],\r\n[", Enumerable.ToArray<string>(this.columnInfo[0].Keys)) + "]";
            List<string> list = new List<string>();
            for (int i = 0; i < this.columnInfo[0].Count; i++)
            {
                list.Add("@" + string.Format("kenshin_ins_column_{0:D2}", i));
            }
            str = str.Replace("{tbl_kenshin}", this.TblKenshin);
            str = str.Replace("{colNames}", str2);
            return str.Replace("{values}", string.Join(",", list.ToArray()));
        }

        private string getKenshinCountUpdSql()
        {
            string str = "\r\n                UPDATE  {tbl_kenshin}\r\n                SET     [年度]=YEAR(DATEADD(month, -3, [実施年月日]))\r\n                WHERE   [健診_健診データ番号]=@健診データ番号;\r\n\r\n                SET @健診回数 = (\r\n                    SELECT  ISNULL(MAX(T2.[健診回数]), 0) + 1\r\n                    FROM    {tbl_kenshin} AS T1\r\n                        ,   {tbl_kenshin} AS T2\r\n                    WHERE   T1.[健診_健診データ番号] = @健診データ番号\r\n                    {kojin_info}\r\n                        AND T2.[年度] = T1.[年度]\r\n                        AND T2.[実施年月日] <> T1.[実施年月日]\r\n                );\r\n\r\n                UPDATE  {tbl_kenshin}\r\n                SET     [健診回数] = @健診回数\r\n                WHERE   [健診_健診データ番号] = @健診データ番号;\r\n            ";
            string str2 = "";
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                str2 = str2 + string.Format("                        AND T2.{0} = T1.{0}\r\n", pair.Value);
            }
            str = str.Replace("{kojin_info}", str2);
            return str.Replace("{tbl_kenshin}", this.TblKenshin);
        }

        private string getMonshinInsertSql()
        {
            string str = "\r\n                INSERT INTO {tbl_monshin}\r\n                    ([問診_健診データ番号],[問診_作成日時],[問診_更新日時],{colNames})\r\n                (\r\n                    SELECT\r\n                        @健診データ番号,\r\n                        @作成日時,\r\n                        @作成日時,\r\n                        {values}\r\n                    FROM\r\n                        {table} T1\r\n                    INNER JOIN {tbl_kenshin} T2\r\n                    ON  T2.[実施年月日] = T1.[実施年月日]\r\n                    {kojin_info}\r\n                    WHERE\r\n                        T2.[健診_健診データ番号] = @健診データ番号\r\n                    AND @Upd健診データ番号 IS NULL\r\n                    AND ({where2})\r\n                )\r\n            ";
            string str2 = "[" + string.Join("],\r\n[", Enumerable.ToArray<string>(this.columnInfo[1].Keys)) + "]";
            string str3 = "T1.[" + string.Join("] IS NOT NULL\r\n OR T1.[", Enumerable.ToArray<string>(this.columnInfo[1].Keys)) + "] IS NOT NULL\r\n";
            List<string> list = new List<string>();
            for (int i = 0; i < this.columnInfo[1].Count; i++)
            {
                list.Add("@" + string.Format("monshin_ins_column_{0:D2}", i));
            }
            string str4 = "";
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                str4 = str4 + string.Format("                        AND T2.{0} = T1.{1}\r\n", pair.Value, pair.Value);
            }
            str = str.Replace("{tbl_monshin}", this.TblMonshin);
            str = str.Replace("{colNames}", str2);
            str = str.Replace("{values}", string.Join(",", list.ToArray()));
            str = str.Replace("{table}", "mm60_登録_横並び_登録用_v");
            str = str.Replace("{tbl_kenshin}", this.TblKenshin);
            str = str.Replace("{kojin_info}", str4);
            return str.Replace("{where2}", str3);
        }

        private string getKenshinUpdateSql()
        {
            string str = "\r\n                SET @健診データ番号 = (\r\n                    SELECT max(健診_健診データ番号) FROM {tbl_kenshin}\r\n                    WHERE  [実施年月日] = @jisshiDate AND \r\n                           {kojin_info}\r\n                );\r\n\r\n                UPDATE  {tbl_kenshin}\r\n                SET     [健診_更新日時]=@更新日時,{values}\r\n                WHERE   [健診_健診データ番号] = @健診データ番号;\r\n            ";
            int num = 0;
            num = 0;
            List<string> collection = new List<string>();
            foreach (KeyValuePair<string, string> pair in this.DuplicateDic)
            {
                collection.Add(string.Format("{0} = @{1}\r\n", pair.Value, string.Format("kenshin_key_column_{0:D2}", num)));
                num++;
            }
            num = 0;
            List<string> list2 = new List<string>();
            foreach (KeyValuePair<string, string> pair2 in this.columnInfo[0])
            {
                list2.Add(string.Format("[{0}] = @{1}\r\n", pair2.Key, string.Format("kenshin_ins_column_{0:D2}", num)));
                num++;
            }
            str = str.Replace("{tbl_kenshin}", this.TblKenshin);
            str = str.Replace("{kojin_info}", string.Join(" AND ", collection.ToArray()));
            return str.Replace("{values}", string.Join(",", list2.ToArray()));
        }

        private string getMonshinUpdateSql()
        {
            string str = "\r\n                UPDATE  {tbl_monshin}\r\n                SET     [問診_更新日時]=@更新日時,{values}\r\n                OUTPUT  INSERTED.問診_健診データ番号 INTO @MyTableVar\r\n                WHERE   [問診_健診データ番号] = @健診データ番号;\r\n\r\n                SET @Upd健診データ番号 = (\r\n                    SELECT  健診データ番号\r\n                    FROM    @MyTableVar\r\n                );\r\n\r\n                DELETE FROM @MyTableVar;\r\n            ";
            int num = 0;
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, string> pair in this.columnInfo[1])
            {
                list.Add(string.Format("[{0}] = @{1}\r\n", pair.Key, string.Format("monshin_ins_column_{0:D2}", num)));
                num++;
            }
            str = str.Replace("{tbl_monshin}", this.TblMonshin);
            return str.Replace("{values}", string.Join(",", list.ToArray()));
        }

        private class DataType
        {
            public const int Kenshin = 0;
            public const int Monshin = 1;
        }

        private delegate void dataSaveDelegate(SqlCommand sql, DataRow row, string sysdate);
    }
}
