/*
 * Corrects cell values in the table loaded as TBL_YOKONARABI and records each change. The
 * constructor loads four rule maps from the inspection-item master: a maximum value and a
 * decimal-point pattern, each for the two data kinds. doRun then fills the table through an
 * adapter and passes every row through both data kinds. Only when at least one change was logged
 * does it write the rows back and save the CSV log. Within a cell the decimal pattern is applied
 * first and the maximum second, so both steps can change the same value.
 */
namespace mm60PlgSv連合会取り込み
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
	
	internal class clsAutoDataCorrection
    {
        /// <summary>
        /// Indexes into the two-element rule arrays: Kenshin selects the rules loaded for
        /// VALUE_IN_COL_KENSHIN and Monshin those loaded for VALUE_IN_COL_MONSHIN.
        /// </summary>
        class DataType
        {
            public const int Kenshin = 0;
            public const int Monshin = 1;
        }
        
        /// <summary>
        /// Codes stored in the COL_NAME_ROUND_RULE column; convert maps 1 to rounding to a whole
        /// number, 2 to multiplying by 100 and 3 to multiplying by 1000.
        /// </summary>
        class RuleType
        {
            public const string Round = "1";
            public const string Rate100 = "2";
            public const string Rate1000 = "3";
        }
        
        private const string MSG_OVER_MAX_VALUE = "最大値を超えました｡";
        private const string MSG_TYPE_CAST_ERROR = "型式間違いのデータです。";
        private const string COL_NAME_MAX_VALUE = "最大値";
        private const string COL_NAME_ROUND_RULE = "小数点修正パターン";
        private const string VALUE_IN_COL_KENSHIN = "健診データ";
        private const string VALUE_IN_COL_MONSHIN = "問診";
        private const string RULE_COL_NAME = "列名";
        private const string RULE_VALUE = "値";
        private const string CONVERT_LOG_HEADER = "No,行番号,項目名,変換理由,変換前,変換後";
        /// <summary>
        /// Template with three placeholders filled by Replace. The first column becomes the lookup
        /// key (the 列名 when it starts with 質問, else the XML display name), the second is the 列名
        /// shown in the log and the third is the rule value. Rows with an empty 列名 or a NULL rule
        /// value are left out, so an item without a rule never gets a map entry.
        /// </summary>
        private const string SQL_KENSA_KOMOKU = @"
            select
                case when [列名] like '質問%' then [列名] else [ＸＭＬ表示名] end as 項目名,
                [列名],
                [{target_col}]
            from
                [{tbl_kensa}]
            where
                [テーブル名] = '{tbl_name}'
            AND [列名] <> ''
            AND [{target_col}] IS NOT NULL
        ";
        private const string TBL_YOKONARABI = "tbl_yoko";
        
        /// <summary>
        /// Indexed by DataType; each map goes from item name to a two-entry dictionary holding
        /// RULE_COL_NAME and RULE_VALUE, as built by createConvertRule.
        /// </summary>
        Dictionary<string, Dictionary<string, string>>[] ConvertRule_MaxValue = new Dictionary<string, Dictionary<string, string>>[2];
        
        Dictionary<string, Dictionary<string, string>>[] ConvertRule_Round = new Dictionary<string, Dictionary<string, string>>[2];
        
        /// <summary>
        /// One CSV line per change, without the leading sequence number that outputCsv adds; its
        /// count decides whether doRun writes anything back.
        /// </summary>
        List<string> ConvertLog = new List<string>();
        
        List<string> ErrorLog = new List<string>();
        
        string ConvertLogFileName = "";
        
        /// <summary>
        /// The four rule queries run here, so the database must be reachable when the object is
        /// created. Each query starts again from baseSql because a string whose placeholders were
        /// already replaced could not be filled a second time.
        /// </summary>
        public clsAutoDataCorrection(string convertLogFileName)
        {
            ConvertLogFileName = convertLogFileName;
            
            string baseSql = SQL_KENSA_KOMOKU.Replace("{tbl_kensa}", clsConst.TABLE_KENSA_KOMOKU);
            
            string sql = baseSql;
            sql = sql.Replace("{target_col}", COL_NAME_MAX_VALUE);
            sql = sql.Replace("{tbl_name}", VALUE_IN_COL_KENSHIN);
            ConvertRule_MaxValue[DataType.Kenshin] = createConvertRule(sql);
            
            sql = baseSql;
            sql = sql.Replace("{target_col}", COL_NAME_MAX_VALUE);
            sql = sql.Replace("{tbl_name}", VALUE_IN_COL_MONSHIN);
            ConvertRule_MaxValue[DataType.Monshin] = createConvertRule(sql);
            
            sql = baseSql;
            sql = sql.Replace("{target_col}", COL_NAME_ROUND_RULE);
            sql = sql.Replace("{tbl_name}", VALUE_IN_COL_KENSHIN);
            ConvertRule_Round[DataType.Kenshin] = createConvertRule(sql);
            
            sql = baseSql;
            sql = sql.Replace("{target_col}", COL_NAME_ROUND_RULE);
            sql = sql.Replace("{tbl_name}", VALUE_IN_COL_MONSHIN);
            ConvertRule_Round[DataType.Monshin] = createConvertRule(sql);
        }
        
        public void doRun()
        {
            // The same adapter that fills the DataSet is later used for Update, since its command
            // builder derives the update statements from this select.
            SqlDataAdapter da = getAdapter();
            DataSet dsYokonarabi = getDataSet(da);
            
            // 横並びデータ補正;
            DataTable dtYokoNarabi = dsYokonarabi.Tables[TBL_YOKONARABI];
            doCorrectionInDataTable(dtYokoNarabi);
            
            // When nothing was converted the table is not written back and no log file is created,
            // so an existing file at ConvertLogFileName stays as it was.
            if (isConvertLog())
            {
                da.Update(dsYokonarabi, TBL_YOKONARABI);
                outputConvertLog();
            }
        }
        
        private SqlDataAdapter getAdapter()
        {
            string sql = clsFunc.getSqlYokonarabi_data();
            sql = sql.Replace("{table}", clsConst.TABLE_YOKONARABI);
            
            SqlCommand cmdSelect = clsDataBase.getInstance().createCommand(sql);
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmdSelect;
            // Registering the command builder on the adapter is what lets da.Update generate
            // UPDATE statements; the builder needs the select to return a key column to do so.
            SqlCommandBuilder builder = new SqlCommandBuilder(da);
            
            return da;
        }
        
        private DataSet getDataSet(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            
            da.Fill(ds, TBL_YOKONARABI);
            
            return ds;
        }
        
        /// <summary>
        /// Turns the query result into a map keyed by the first column. When two rows share a key
        /// only the first one read is kept, and later duplicates are skipped instead of raising on
        /// Add.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> createConvertRule(string sql)
        {
            Dictionary<string, Dictionary<string, string>> ret = new Dictionary<string, Dictionary<string, string>>();
            
            DataTable dt = clsDataBase.getInstance().doSqlQuery(sql);
            string key;
            Dictionary<string, string> ruleVal;
            foreach (DataRow row in dt.Rows)
            {
                key = row[0].ToString();
                
                if (!ret.ContainsKey(key))
                {
                    ruleVal = new Dictionary<string, string>();
                    ruleVal.Add(RULE_COL_NAME, row[1].ToString());
                    ruleVal.Add(RULE_VALUE, row[2].ToString());
                    ret.Add(key, ruleVal);
                }
            }
            
            return ret;
        }
        
        private void doCorrectionInDataTable(DataTable dt)
        {
            // Each row is passed twice, once per data kind, so a column with rules under both
            // kinds is corrected by both, Kenshin first. ii is passed on so the log can show the
            // row number.
            for (int ii = 0; ii < dt.Rows.Count; ii++)
            {
                doCorrectionInDataRow(dt.Rows[ii], ii, DataType.Kenshin);
                doCorrectionInDataRow(dt.Rows[ii], ii, DataType.Monshin);
            }
        }
        
        private void doCorrectionInDataRow(DataRow row, int rowPos, int type)
        {
            string colName = "";
            string value = "";
            foreach (DataColumn col in row.Table.Columns)
            {
                // The caption is matched against the rule map keys, so a rule only takes effect
                // when the caption equals the item name produced by SQL_KENSA_KOMOKU.
                colName = col.Caption;
                // DBNull becomes an empty string through ToString, so NULL and empty cells are
                // both skipped.
                if (row[colName] == null || String.IsNullOrEmpty(row[colName].ToString()))
                    continue;
                
                value = convert(row[colName].ToString(), rowPos, colName, type);
                // convert returns its input unchanged when no rule fires, so in that case the cell
                // simply gets its own text back.
                if(!String.IsNullOrEmpty(value)){
                    row[colName] = value;
                }
            }
        }
        
        /// <summary>
        /// Applies the decimal pattern first and then the maximum to the possibly changed value.
        /// With pattern 2 and maximum 40, 0.5 becomes 50 and then 40, logging two lines; with
        /// pattern 1, 12.5 becomes 13 because midpoints round away from zero.
        /// </summary>
        private string convert(string value, int rowPos, string colName, int type)
        {
            string roundRule = "";
            string viewColName = "";
            string oldValue = value;
            
            // 小数点補正ルールを適用 //
            double dValue = 0;
            // Only numbers with a fractional part are changed here; whole numbers such as 12.0 and
            // text that does not parse as a double pass through untouched.
            if (tryGetRoundRule(colName, type, out roundRule, out viewColName) &&
                double.TryParse(value, out dValue) &&
                isDecimal(dValue))
            {
                switch (roundRule)
                {
                    case RuleType.Round:
                        value = Math.Round(dValue, 0, MidpointRounding.AwayFromZero).ToString();
                        break;
                    case RuleType.Rate100:
                        value = (dValue * 100).ToString();
                        break;
                    case RuleType.Rate1000:
                        value = (dValue * 1000).ToString();
                        break;
                }
                
                // The entry is added whenever this branch runs, including when the pattern code
                // matches no case and the value stays the same.
                addConvertLog(rowPos, viewColName, MSG_TYPE_CAST_ERROR, oldValue, value);
            }
            
            // 最大値を補正ルールを適用 //
            double maxValue = 0;
            // The value is parsed again, so this check sees the result of the decimal step. A
            // value equal to the maximum is kept; only values above it are replaced.
            if (tryGetMaxValue(colName, type, out maxValue, out viewColName) &&
                double.TryParse(value, out dValue) &&
                dValue > maxValue)
            {
                // oldValue is reset so the second log line shows the value after the decimal step
                // rather than the original cell text.
                oldValue = value;
                value = maxValue.ToString();
                addConvertLog(rowPos, viewColName, MSG_OVER_MAX_VALUE, oldValue, value);
            }
            
            return value;
        }
        
        /// <summary>
        /// Returns false when the column has no pattern for this data kind, leaving both outputs
        /// empty.
        /// </summary>
        private bool tryGetRoundRule(string colName, int type, out string roundRule, out string viewColName)
        {
            roundRule = "";
            viewColName = "";
            
            if (!ConvertRule_Round[type].ContainsKey(colName))
                return false;
            
            roundRule = getConvertRuleValue(ConvertRule_Round[type][colName]);
            viewColName = getConvertRuleColName(ConvertRule_Round[type][colName]);
            
            return true;
        }
        
        private bool tryGetMaxValue(string colName, int type, out double maxValue, out string viewColName)
        {
            maxValue = 0;
            viewColName = "";
            
            if (!ConvertRule_MaxValue[type].ContainsKey(colName))
                return false;
            
            // A stored maximum that does not parse as a double counts as no rule, so the column is
            // not clamped.
            if (!double.TryParse(getConvertRuleValue(ConvertRule_MaxValue[type][colName]), out maxValue))
                return false;
            
            viewColName = getConvertRuleColName(ConvertRule_MaxValue[type][colName]);
            
            return true;
        }
        
        private string getConvertRuleColName(Dictionary<string, string> ruleVal)
        {
            return getConvertRuleData(ruleVal, RULE_COL_NAME);
        }
        
        private string getConvertRuleValue(Dictionary<string, string> ruleVal)
        {
            return getConvertRuleData(ruleVal, RULE_VALUE);
        }
        
        private string getConvertRuleData(Dictionary<string, string> ruleVal, string fdName)
        {
            return ruleVal[fdName];
        }
        
        /// <summary>
        /// Subtracting the floor also works for negatives: -1.5 minus -2 gives 0.5, so -1.5 counts
        /// as having a fraction.
        /// </summary>
        private bool isDecimal(double dValue)
        {
            return dValue - Math.Floor(dValue) != 0;
        }
        
        /// <summary>
        /// rowPos is zero-based, so the first data row is logged as 1.
        /// </summary>
        private void addConvertLog(int rowPos, string colName, string errMsg, string oldValue, string newValue)
        {
            string[] logItems = new string[]{
                (rowPos + 1).ToString(),
                colName,
                errMsg,
                oldValue,
                newValue
            };
            
            ConvertLog.Add(string.Join(",", logItems));
        }
        
        public bool isConvertLog()
        {
            return ConvertLog.Count > 0;
        }
        
        private void outputConvertLog()
        {
            outputCsv(ConvertLogFileName, CONVERT_LOG_HEADER, ConvertLog);
        }
        
        /// <summary>
        /// Overwrites the file instead of appending. After the header it writes each line with a
        /// running number from 1 in front of the five logged fields, which matches the six header
        /// columns.
        /// </summary>
        private void outputCsv(string csvFile, string header, List<string> data)
        {
            using (StreamWriter sw = new StreamWriter(csvFile, false, Encoding.GetEncoding("UTF-8")))
            {
                sw.WriteLine(header);
                
                for (int ii=0; ii < data.Count; ii ++)
                {
                    sw.WriteLine((ii + 1).ToString() + "," + data[ii]);
                }
            }
        }
    }
}
