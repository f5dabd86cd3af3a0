/*
 * Static helpers that build SQL text by substituting table names and values into templates, then
 * run it through the clsDataBase singleton. They read setting and master data and build the column
 * lists of tables created at run time. They also check for, drop and create tables, views and
 * functions, and update the column assignment map. Literal values go through escapeLiteral and
 * bracketed names through escapeName before substitution. Only doWariateSet uses a transaction and
 * bound parameters; the other methods run single statements through doSqlQuery or doSqlExec.
 */
namespace mm60PlgSv連合会取り込み
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Windows.Forms;
    
    internal class clsDataAccess
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. ab'c
        /// becomes ab''c; null stays null.
        /// </summary>
        private static string escapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        
        /// <summary>
        /// Doubles each closing bracket for use inside [ ], e.g. a]b becomes a]]b; opening brackets
        /// need no change.
        /// </summary>
        private static string escapeName(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }
        
        /// <summary>
        /// Expects the 団体番号 to exist, since the first row is read without a check. The stored value
        /// is trimmed and split on '+', so "A+B" gives two parts and a value without '+' gives one.
        /// </summary>
        public static string[] getKojinShikibetsuKey(int dantaiId)
        {
            string sql = "Select 団体_個人識別キー From mm40_団体 where 団体番号 = %id%";
            sql = sql.Replace("%id%", dantaiId.ToString());
            DataTable dt = clsDataBase.getInstance().doSqlQuery(sql);
            string key = mm50simple.mm40Database.sqlCString(dt.Rows[0][0]).Trim();
            return key.Split('+');
        }
        
        public static DataTable getSettingMapData()
        {
            string sql = "select * from [{table}] order by [no]";
            sql = sql.Replace("{table}", clsConst.TABLE_SETTING_MAP);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        public static DataTable getCsvSettingMapData()
        {
            string sql = @"select 
                    [列名] as [データ管理システム],
                    [割当列] as [マルチマーカー]
                from 
                    [{table}] 
                order by [no]";
            sql = sql.Replace("{table}", clsConst.TABLE_SETTING_MAP);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// Reads the FKAC167 item list without the existence join, because the table being created
        /// here is what that join would check against. A column whose CSV display name has XML data
        /// type ST gets SQL_CREATE_ITEM_TEMP_ST and every other column gets SQL_CREATE_ITEM_TEMP;
        /// identical fragments collapse in the set.
        /// </summary>
        public static void doCreateFKAC167Table(HashSet<string> colList)
        {
            DataTable dtKensaColInfo = getYokonarabiItemFKAC167(false);
            
            string colFmt = "";
            string strFmt = "ＣＳＶ表示名 = '{0}' AND XMLデータ型 = 'ST'";
            HashSet<string> colSqlList = new HashSet<string>();
            foreach (string col in colList)
            {
                colFmt = clsConst.SQL_CREATE_ITEM_TEMP;
                
                if (dtKensaColInfo.Select(string.Format(strFmt, col)).Length > 0)
                {
                    colFmt = clsConst.SQL_CREATE_ITEM_TEMP_ST;
                }
                
                colSqlList.Add(string.Format(colFmt, escapeName(col)));
            }
            
            string sql = clsCreateTable.getFKAC167TableSql();
            string vItem = string.Join("", colSqlList.ToArray());
            sql = sql.Replace("/* {variable_item} */", vItem);
            
            // Called without replace, so an existing FKAC167 table is kept and the new SQL is not
            // run.
            doCreateTable(clsConst.TABLE_FKAC167, sql);
        }
        
        /// <summary>
        /// Builds one column fragment per item, choosing the template by XML data type. It adds
        /// 心電図判定 when the JLAC10_SHINDENZU_UMU item is present and makes sure the doctor-name
        /// column exists. An existing table is dropped and created again.
        /// </summary>
        public static void doCreateYokonarabiTable()
        {
            DataTable dtYokonarabiItem = null;
            if (clsFunc.isReadFKAC163())
                dtYokonarabiItem = getYokonarabiItem();
            else
                dtYokonarabiItem = getYokonarabiItemFKAC167(true);
            
            // Records whether the item list already contains the doctor-name item, which decides
            // whether the loop adds that column when it meets the JLAC10_ISHI_SHINDAN item.
            bool ishiShimeiFound = dtYokonarabiItem.Select("[項目名] = '健康診断を実施した医師の氏名'").Count() > 0;
            // Built without escapeName; the name has no ']', so this equals the fragment the loop
            // creates for the same item, which lets the set and the final Contains check recognise
            // it.
            string ishiShimeiCol = String.Format(clsConst.SQL_CREATE_ITEM_TEMP_ST, "健康診断を実施した医師の氏名");
            
            HashSet<string> colSqlList = new HashSet<string>();
            foreach (DataRow row in dtYokonarabiItem.Rows)
            {
                // The doctor-name item is always given a string column, whatever its XML data type
                // says.
                if (clsConst.XML_DATA_TYPE_STRING.Equals(row["XMLデータ型"].ToString()) || "健康診断を実施した医師の氏名".Equals(row["項目名"].ToString()))
                {
                    colSqlList.Add(string.Format(clsConst.SQL_CREATE_ITEM_TEMP_ST, escapeName(row["項目名"].ToString())));
                }
                else
                {
                    colSqlList.Add(string.Format(clsConst.SQL_CREATE_ITEM_TEMP, escapeName(row["項目名"].ToString())));
                }
                
                // 健康診断を実施した医師の氏名
                if (!ishiShimeiFound && clsConst.JLAC10_ISHI_SHINDAN.Equals(row["検査項目コード"].ToString()))
                {
                    colSqlList.Add(ishiShimeiCol);
                }
                
                // 心電図判定結果（ＹＧコード以外）はNVARCHAR
                if (clsConst.JLAC10_SHINDENZU_UMU.Equals(row["検査項目コード"].ToString()))
                {
                    colSqlList.Add(string.Format(clsConst.SQL_CREATE_ITEM_TEMP_ST, "心電図判定"));
                }
            }
            
            // 健康診断を実施した医師の氏名
            if (!colSqlList.Contains(ishiShimeiCol))
                colSqlList.Add(ishiShimeiCol);
            
            string sql = clsCreateTable.getYokonarabiTableSql();
            string vItem = string.Join("", colSqlList.ToArray());
            // The variable columns replace the commented marker in the base CREATE TABLE text; if
            // that text lacks the marker, the table is created without them.
            sql = sql.Replace("/* {variable_item} */", vItem);
            
            doCreateTable(clsConst.TABLE_YOKONARABI, sql, true);
        }
        
        // FKAC167への出力仕様がない場合;
        public static DataTable getYokonarabiItem()
        {
            // Lists each code used in the FKAC163 or FKAC164 tables once and keeps only codes
            // found in the inspection-item master (inner join). It adds the XML data type when the
            // other table has the code, otherwise NULL.
            string sql = @"select
                                [検査項目コード], 
                                case when c.[列名] like '質問%' then [列名] else c.[ＸＭＬ表示名] end as 項目名,
                                c.[順番号],
                                d.[XMLデータ型]
                            from (
                                select [検査項目コード] from [{tbl_fkac163}] group by [検査項目コード]
                                union
                                select [検査項目コード] from [{tbl_fkac164}] group by [検査項目コード]
                            ) t0
                            inner join
                                [{tbl_kensa_komoku}] c
                            on
                                t0.[検査項目コード] = c.[項目コード]
                            left outer join
                                [{tbl_kensa}] d
                            on
                                c.[項目コード] = d.[項目コード]
                            order by c.[順番号]";
            sql = sql.Replace("{tbl_fkac163}", clsConst.TABLE_FKAC163);
            sql = sql.Replace("{tbl_fkac164}", clsConst.TABLE_FKAC164);
            sql = sql.Replace("{tbl_kensa_komoku}", clsConst.TABLE_KENSA_KOMOKU);
            sql = sql.Replace("{tbl_kensa}", clsConst.TABLE_KENSA);
            
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// The first branch lists items that have a CSV display name in the FKAC167 setting table;
        /// with fkac167Join true it keeps only those whose display name is an existing column of
        /// the FKAC167 table. The second branch adds each FKAC164 code with an empty display name,
        /// and its item name is NULL when the master lacks the code. union all keeps an item that
        /// appears in both branches twice.
        /// </summary>
        public static DataTable getYokonarabiItemFKAC167(bool fkac167Join = true)
        {
            //FKAC167を横並びに出力するか判定用;
            string sql = @"
                select
                    m.[検査項目コード],
                    m.[項目名],
                    m.[順番号],
                    d.[XMLデータ型],
                    m.[ＣＳＶ表示名]
                from
                (
                    select 
                        t2.[項目コード] as 検査項目コード,
                        case when t2.[列名] like '質問%' then t2.[列名] else t2.[ＸＭＬ表示名] end as 項目名,
                        t2.[順番号],
                        t1.[ＣＳＶ表示名]
                    from
                        [{tbl_fkac167_setting}] t1
                        inner join [{tbl_kensa_komoku}] t2
                        on t1.[項目コード] = t2.[項目コード]
                        {fkac167Join}
                    where
                        t1.[ＣＳＶ表示名] IS NOT NULL
                    union all
                    select
                        [検査項目コード], 
                        case when c.[列名] like '質問%' then [列名] else c.[ＸＭＬ表示名] end as 項目名,
                        c.[順番号],
                        '' as [ＣＳＶ表示名]
                    from (
                        select [検査項目コード] from [{tbl_fkac164}] group by 検査項目コード
                    ) t0
                    left outer join
                        [{tbl_kensa_komoku}] c
                    on
                        t0.[検査項目コード] = c.[項目コード]
                ) m
                left outer join
                    [{tbl_kensa}] d
                on
                    m.[検査項目コード] = d.[項目コード]
                order by m.[順番号]";
            
            //FKAC167が出力に存在するか判定用;
            string fkac167Sql = @"
                        inner join (
                            SELECT 
                                COLUMN_NAME
                            FROM 
                              INFORMATION_SCHEMA.COLUMNS
                            where
                                TABLE_NAME = '{tbl_fkac167}'
                        ) sub1
                        on t1.[ＣＳＶ表示名] = sub1.COLUMN_NAME
            ";
            // The join fragment is inserted before the table-name replacements because it contains
            // the {tbl_fkac167} placeholder, which still has to be filled afterwards.
            if (fkac167Join)
            {
                sql = sql.Replace("{fkac167Join}", fkac167Sql);
            }
            else
            {
                sql = sql.Replace("{fkac167Join}", "");
            }
            sql = sql.Replace("{tbl_fkac163}", clsConst.TABLE_FKAC163);
            sql = sql.Replace("{tbl_fkac164}", clsConst.TABLE_FKAC164);
            sql = sql.Replace("{tbl_fkac167}", clsConst.TABLE_FKAC167);
            sql = sql.Replace("{tbl_fkac167_setting}", clsConst.TABLE_FKAC167_SETTING);
            sql = sql.Replace("{tbl_kensa_komoku}", clsConst.TABLE_KENSA_KOMOKU);
            sql = sql.Replace("{tbl_kensa}", clsConst.TABLE_KENSA);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// Same as the first branch of getYokonarabiItemFKAC167 with the existence join always on,
        /// so only mapped items whose display name is a column of the FKAC167 table are returned.
        /// </summary>
        public static DataTable getInsertItemFKAC167()
        {
            string sql = @"
                select 
                    t2.[項目コード] as 検査項目コード,
                    case when t2.[列名] like '質問%' then t2.[列名] else t2.[ＸＭＬ表示名] end as 項目名,
                    t1.[ＣＳＶ表示名]
                from
                    [{tbl_fkac167_setting}] t1
                    inner join [{tbl_kensa_komoku}] t2
                    on t1.[項目コード] = t2.[項目コード]
                    inner join (
                        SELECT 
                            COLUMN_NAME
                        FROM 
                          INFORMATION_SCHEMA.COLUMNS
                        where
                            TABLE_NAME = '{tbl_fkac167}'
                    ) sub1
                    on t1.[ＣＳＶ表示名] = sub1.COLUMN_NAME
                where
                    t1.[ＣＳＶ表示名] IS NOT NULL
                order by [順番号]
            ";
            sql = sql.Replace("{tbl_fkac167}", clsConst.TABLE_FKAC167);
            sql = sql.Replace("{tbl_fkac167_setting}", clsConst.TABLE_FKAC167_SETTING);
            sql = sql.Replace("{tbl_kensa_komoku}", clsConst.TABLE_KENSA_KOMOKU);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// Three outcomes: a missing table is created; an existing table with replace is dropped
        /// and then created; an existing table without replace is left as it is and sql never runs.
        /// </summary>
        public static void doCreateTable(string tableName, string sql, bool replace = false)
        {
            if (existsTable(tableName))
            {
                if (replace)
                    clsDataBase.getInstance().doSqlExec(string.Format("drop table {0}", tableName));
                else
                    return;
            }
            
            clsDataBase.getInstance().doSqlExec(sql);
        }
        
        public static void dropTable(string tableName)
        {
            if (existsTable(tableName))
                clsDataBase.getInstance().doSqlExec(string.Format("drop table {0}", tableName));
        }
        
        /// <summary>
        /// Views are listed in sysobjects too, so existsTable serves as the existence check here.
        /// </summary>
        public static void dropView(string viewName)
        {
            if (existsTable(viewName))
                clsDataBase.getInstance().doSqlExec(string.Format("drop view {0}", viewName));
        }
        
        /// <summary>
        /// Matches any object in sysobjects with this name, whatever its type, so a view or other
        /// object of that name also counts.
        /// </summary>
        public static bool existsTable(string tableName)
        {
            string sql = "Select count(*) From sysobjects Where name ='" + escapeLiteral(tableName) + "'";
            int count = clsDataBase.getInstance().doSqlQueryCount(sql);
            return count > 0;
        }
        
        /// <summary>
        /// True when sp_stored_procedures returns at least one row for the escaped name.
        /// </summary>
        public static bool existsProcedure(string name)
        {
            string sql = "sp_stored_procedures @sp_name = '{name}'";
            sql = sql.Replace("{name}", escapeLiteral(name));
            DataTable dt = clsDataBase.getInstance().doSqlQuery(sql);
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// Does nothing when existsProcedure finds no match, so calling it for a missing object
        /// raises no error.
        /// </summary>
        public static void dropProcedure(string name)
        {
            if (existsProcedure(name))
                clsDataBase.getInstance().doSqlExec(string.Format("drop function {0}", name));
        }

        /// <summary>
        /// Dropping first frees the name before the creation SQL runs.
        /// </summary>
        public static void replaceProcedure(string name, string sql)
        {
            dropProcedure(name);
            clsDataBase.getInstance().doSqlExec(sql);
        }
        
        /// <summary>
        /// TRUNCATE removes every row; the name is escaped and bracketed.
        /// </summary>
        public static void truncateTable(string tableName)
        {
            string sql = "truncate table [{table}]";
            sql = sql.Replace("{table}", escapeName(tableName));
            clsDataBase.getInstance().doSqlExec(sql);
        }
        
        /// <summary>
        /// The left join keeps setting rows that have no log entries, and isnull turns their count
        /// into 0. Log rows whose filekey is NULL are grouped together and matched to a setting row
        /// whose filekey is the empty string.
        /// </summary>
        public static DataTable getDataSettingAndErrorCount()
        {
            string sql = @"select main.*, isnull(sub.errCnt, 0) errCnt from {tbl_setting} main
                left join
                (select filekey, count(*) errCnt from {tbl_log} group by filekey) sub
                on  main.filekey = isnull(sub.filekey, '')";
            sql = sql.Replace("{tbl_setting}", clsConst.TABLE_SETTING);
            sql = sql.Replace("{tbl_log}", clsConst.TABLE_LOG);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// Same as getDataSettingAndErrorCount but limited to one fileKey; an unknown key yields an
        /// empty table.
        /// </summary>
        public static DataTable getSettingData(string fileKey)
        {
            string sql = @"select main.*, isnull(sub.errCnt, 0) errCnt from {tbl_setting} main
                left join
                (select filekey, count(*) errCnt from {tbl_log} group by filekey) sub
                on  main.filekey = isnull(sub.filekey, '')
                where main.fileKey = '{fileKey}'";
            sql = sql.Replace("{tbl_setting}", clsConst.TABLE_SETTING);
            sql = sql.Replace("{tbl_log}", clsConst.TABLE_LOG);
            sql = sql.Replace("{fileKey}", escapeLiteral(fileKey));
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        public static DataTable getKensakomokuCodeTaio()
        {
            string sql = "select [ＸＭＬ表示名],[列名] from [{tbl_kensa_komoku}] where ([列名] is not null and [列名] <> '') order by [順番号]";
            sql = sql.Replace("{tbl_kensa_komoku}", clsConst.TABLE_KENSA_KOMOKU);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// An aggregate without group by always returns one row, so for an empty table the value is
        /// NULL, and ToString on DBNull gives the same empty string as the row-count check.
        /// </summary>
        public static string getHokenjaNo()
        {
            string sql = "select max([保険者番号]) from [{tbl_setting}]";
            sql = sql.Replace("{tbl_setting}", clsConst.TABLE_SETTING);
            DataTable dt = clsDataBase.getInstance().doSqlQuery(sql);
            if (dt.Rows.Count <= 0)
                return "";
            
            return dt.Rows[0][0].ToString();
        }
        
        /// <summary>
        /// Returns the column metadata of every table with this name visible in INFORMATION_SCHEMA;
        /// the name is escaped as a literal.
        /// </summary>
        public static DataTable getColumnInfo(string tblName)
        {
            string sql = @"SELECT 
                    COLUMN_NAME,
                    IS_NULLABLE,
                    DATA_TYPE,
                    CHARACTER_MAXIMUM_LENGTH,
                    NUMERIC_PRECISION,
                    NUMERIC_SCALE
                FROM 
                  INFORMATION_SCHEMA.COLUMNS
                where
                    TABLE_NAME = '{table}'";
            sql = sql.Replace("{table}", escapeLiteral(tblName));
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// Copies 推奨列 into 割当列 on every row of the setting map and returns how many rows were
        /// changed.
        /// </summary>
        public static int doWariateReset()
        {
            string sql = "update {table} set 割当列 = 推奨列";
            sql = sql.Replace("{table}", clsConst.TABLE_SETTING_MAP);
            return clsDataBase.getInstance().doSqlExec(sql);
        }
        
        /// <summary>
        /// Updates 割当列 for each 列名 key inside one transaction and returns the summed row counts; a
        /// key with no matching row adds 0. On any error the transaction is rolled back and the
        /// exception rethrown, so either all updates apply or none do.
        /// </summary>
        public static int doWariateSet(Dictionary<string, string> wariateData)
        {
            int iUpd = 0;
            try
            {
                clsDataBase.getInstance().BeginTran();
                
                string sql = "update {table} set 割当列 = @val where 列名 = @key";
                sql = sql.Replace("{table}", clsConst.TABLE_SETTING_MAP);
                // The command is created after BeginTran so it picks up the open connection and
                // transaction. It is reused for every pair: parameters are added on the first call
                // and only their values are replaced afterwards.
                SqlCommand com = clsDataBase.getInstance().createCommand(sql);
                
                foreach (KeyValuePair<string, string> pair in wariateData)
                {
                    // An empty value is sent as NULL by doExecuteQuery.
                    Dictionary<string, string> dic = new Dictionary<string, string>{{"key", pair.Key}, {"val", pair.Value}};
                    iUpd += clsDataBase.getInstance().doExecuteQuery(com, dic);
                }
                
                clsDataBase.getInstance().Commit();
            }
            catch (Exception ex)
            {
                clsDataBase.getInstance().Rollback();
                throw ex;
            }
            
            return iUpd;
        }
        
        /// <summary>
        /// Counts, per data kind, the rows whose 状態 is not 0, 4 or 5; a NULL 状態 does not satisfy
        /// in() and is therefore counted.
        /// </summary>
        public static DataTable getDataTypeCount()
        {
            string sql = @"
                select
                    sum(case when [状態] in(0, 4, 5)  then 0 else 1 end)  cnt,
                    [データ種別]
                from
                    [{tbl_setting}]
                group by
                    [データ種別]";
            sql = sql.Replace("{tbl_setting}", clsConst.TABLE_SETTING);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
        
        /// <summary>
        /// Returns every row that shares the smallest fileKey; for an empty table min gives NULL,
        /// nothing matches and the result is empty.
        /// </summary>
        public static DataTable getCsvFileNameFromSettingTbl()
        {
            string sql = @"
                select 
                    main.*
                from
                    [{table}] main
                    inner join (
                        select
                            min([fileKey]) as [fileKey]
                        from 
                            [{table}]
                    ) as sub
                    on main.fileKey = sub.fileKey
            ";
            sql = sql.Replace("{table}", clsConst.TABLE_SETTING);
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
    }
}
