/*
 * Checks each field of one CSV record (a column-name-to-value dictionary) against the column
 * metadata of the table for its data type. The static field initializer builds a single factory,
 * and its constructor makes one validator per type from clsFunc.getDataTypes, giving only FKAC163
 * and FKAC164 the set of item codes read from the inspection-item table. hasValidate clears and
 * refills the validator's public ErrorList: for each field it finds the column's metadata row,
 * then runs the required, numeric and length checks, and then checks the item code if a set was
 * given. Each error records the field, its value and length, and a 1-based column position, and
 * the caller reads ErrorList after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace mm60PlgSv連合会取り込み
{
    class clsDataTypeValidatorFactory
    {
        /// <summary>
        /// Keyed by the normalized data type, so TKAB052 and TKAB062 have no entries of their own
        /// and reach the TKAB051 and TKAB061 validators through clsFunc.getDataType.
        /// </summary>
        Dictionary<string, clsDataTypeValidator> validatorDic = new Dictionary<string, clsDataTypeValidator>();
        /// <summary>
        /// Runs once, from the static initializer, and queries the database, so the database must
        /// be reachable the first time the class is used; a failure here surfaces as a
        /// TypeInitializationException.
        /// </summary>
        private clsDataTypeValidatorFactory()
        {
            HashSet<string> jlac10Set = createJLAC10Set();
            foreach (string dataType in clsFunc.getDataTypes())
            {
                // Only these two types get the code set; every other validator keeps a null set,
                // which makes hasValidate skip checkJLAC10.
                if (clsConst.CSV_TYPE_FKAC163.Equals(dataType) || clsConst.CSV_TYPE_FKAC164.Equals(dataType))
                {
                    validatorDic.Add(dataType, new clsDataTypeValidator(dataType, jlac10Set));
                }
                else
                {
                    validatorDic.Add(dataType, new clsDataTypeValidator(dataType));
                }
            }
        }

        static private clsDataTypeValidatorFactory factory = new clsDataTypeValidatorFactory();
        static public clsDataTypeValidatorFactory getInstance()
        {
            return factory;
        }

        /// <summary>
        /// FKAC167 gets a new validator on each call, while every other type gets the shared
        /// instance from the dictionary, so callers of the same type share one ErrorList.
        /// </summary>
        public clsDataTypeValidator getDataTypeValidator(string dataType)
        {
            // 保健指導判定はそのまま通す
            if (dataType.Equals(clsConst.CSV_TYPE_FKAC167))
            {
                return new clsDataTypeValidator(dataType);
            }

            // For example, TKAB052 normalizes to TKAB051 and gets that validator; a type outside
            // the list throws KeyNotFoundException from the indexer.
            return validatorDic[clsFunc.getDataType(dataType)];
        }

        /// <summary>
        /// 対象のJLAC10の取得
        /// </summary>
        /// <returns></returns>
        private HashSet<string> createJLAC10Set()
        {
            HashSet<string> set = new HashSet<string>();

            // The ORDER BY has no effect on the result because a HashSet keeps no order, and
            // repeated codes collapse into one entry.
            string sql = "select [項目コード] from {table} order by [順番号]";
            sql = sql.Replace("{table}", clsConst.TABLE_KENSA_KOMOKU);
            // コンストラクタ内でインスタンス取得のためここで行う
            DataTable tbl = clsDataBase.getInstance().doSqlQuery(sql);
            foreach (DataRow row in tbl.Rows)
            {
                // ToString turns a DBNull code into an empty string, which then counts as a known
                // code.
                set.Add(row["項目コード"].ToString());
            }
            return set;
        }
    }

    /// <summary>
    /// Holds the column metadata of one table and the errors found by the last hasValidate call on
    /// this instance.
    /// </summary>
    class clsDataTypeValidator
    {
        /// <summary>
        /// One row per table column, with COLUMN_NAME, IS_NULLABLE, DATA_TYPE and the length,
        /// precision and scale columns that the checks below read.
        /// </summary>
        DataTable table;
        public List<clsValidationError> ErrorList = new List<clsValidationError>();
        public clsDataTypeValidator(string dataType, HashSet<string> jlac10Set = null)
        {
            this.jlac10Set = jlac10Set;
            // getDataTypeTable returns an empty table name for a type it does not map.
            table = clsDataAccess.getColumnInfo(clsFunc.getDataTypeTable(dataType));
        }

        /// <summary>
        /// バリデーションチェック
        /// </summary>
        /// <param name="header"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool hasValidate(clsCsvFileReader.HeaderData header, Dictionary<string, string> data)
        {
            // The lock keeps two threads that validate with the same shared validator from
            // clearing or adding to the list at the same time.
            lock (ErrorList)
            {
                ErrorList.Clear();

                // A snapshot of the keys in enumeration order; IndexOf on it gives the 0-based
                // field position that clsValidationError turns into a 1-based column number.
                List<string> keyList = new List<string>(data.Keys);

                // 不足データ検査
                allHeaderCheck(header, data);

                // Each field is checked on its own, so one field can add up to three errors
                // (required, type, length).
                foreach (KeyValuePair<string, string> pair in data)
                {
                    allCheck(header, pair, keyList);
                }

                // JLAC10の場合
                if (jlac10Set != null)
                {
                    checkJLAC10(data, keyList);
                }
            }

            // Returns true only when no error was recorded for the whole record.
            return ErrorList.Count > 0 ? false : true;
        }

        /// <summary>
        /// チェック
        /// </summary>
        /// <param name="header"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool allHeaderCheck(clsCsvFileReader.HeaderData header, Dictionary<string, string> data)
        {
            bool ret = true;

            return ret;
        }


        /// <summary>
        /// チェック
        /// </summary>
        /// <param name="pair"></param>
        /// <returns></returns>
        private bool allCheck(clsCsvFileReader.HeaderData header, KeyValuePair<string, string> pair, List<string> keyList)
        {
            // Doubling any single quote keeps the filter expression valid, so a key O'Neil becomes
            // 'O''Neil'; a null key is looked up as an empty name.
            DataRow[] rows = table.Select("COLUMN_NAME = '" + (pair.Key ?? "").Replace("'", "''") + "'");
            // 項目チェック
            if (rows.Length <= 0)
            {
                // 規定以上の項目がある場合エラーとする
                ErrorList.Add(new clsValidationError(pair, clsConst.ERR_MSG_CSV_NO_FIELD, keyList.IndexOf(pair.Key)));
            }
            else
            {
                // NULLチェック
                if (!checkNull(pair, rows[0]))
                {
                    ErrorList.Add(new clsValidationError(pair, clsConst.ERR_MSG_CSV_REQUIRED, keyList.IndexOf(pair.Key)));
                }

                // 型チェック
                if (!checkType(pair, rows[0]))
                {
                    // All three checks run even after one fails, but type and length skip empty
                    // values, so an empty required field adds only the required error.
                    ErrorList.Add(new clsValidationError(pair, clsConst.ERR_MSG_CSV_FIELD_TYPE, keyList.IndexOf(pair.Key)));
                }

                // 桁数チェック
                if (!checkLength(pair, rows[0]))
                {
                    ErrorList.Add(new clsValidationError(pair, clsConst.ERR_MSG_CSV_LENGTH_OVER, keyList.IndexOf(pair.Key)));
                }
            }

            // The result reflects the whole ErrorList, so it is false once any earlier field has
            // failed; hasValidate does not use it.
            return ErrorList.Count > 0 ? false : true;
        }

        /// <summary>
        /// nullチェック
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool checkNull(KeyValuePair<string, string> pair, DataRow row)
        {
            bool ret = true;
            // NULLならチェックしない
            if (row["IS_NULLABLE"].ToString().ToLower().Equals("yes"))
            {
                return ret;
            }
            // For a non-nullable column the value must be non-null with at least one character;
            // whitespace such as " " counts as present.
            ret = pair.Value != null && pair.Value.Length > 0 ? true : false;
            return ret;
        }

        /// <summary>
        /// 型チェック
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool checkType(KeyValuePair<string, string> pair, DataRow row)
        {
            bool ret = true;
            // NULLならチェックしない
            if (pair.Value == null || pair.Value.Length == 0)
            {
                return ret;
            }

            // Only int, bigint and numeric are checked, and any text that double.TryParse accepts
            // under the current culture passes, including decimals and exponents; every other type
            // accepts any text.
            switch (row["DATA_TYPE"].ToString().ToLower())
            {
                case "int":
                case "bigint":
                case "numeric":
                    double d;
                    ret = double.TryParse(pair.Value, out d);
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 桁数チェック
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool checkLength(KeyValuePair<string, string> pair, DataRow row)
        {
            bool ret = true;
            // NULLならチェックしない
            if (pair.Value == null || pair.Value.Length == 0)
            {
                return ret;
            }

            switch (row["DATA_TYPE"].ToString().ToLower())
            {
                case "nvarchar":
                case "varchar":
                    // The whole string length is compared with the declared character length, for
                    // example "abcdef" against varchar(5) fails.
                    ret = pair.Value.Length <= int.Parse(row["CHARACTER_MAXIMUM_LENGTH"].ToString());
                    break;
                case "int":
                case "bigint":
                    // Length counts every character, so a minus sign also counts against
                    // NUMERIC_PRECISION: "-123" has length 4.
                    ret = pair.Value.Length <= int.Parse(row["NUMERIC_PRECISION"].ToString());
                    break;
                case "numeric":
                    int precision = int.Parse(row["NUMERIC_PRECISION"].ToString());
                    int scale = int.Parse(row["NUMERIC_SCALE"].ToString());
                    // Digits allowed before the point: numeric(5,2) gives 5 - 2 = 3, so "123.45"
                    // passes while "1234" and "12.345" fail.
                    precision -= scale;
                    int idxPoint = pair.Value.IndexOf(".");
                    if (idxPoint < 0)
                    {
                        ret = pair.Value.Length <= precision;
                        break;
                    }
                    if (idxPoint >= 0)
                    {
                        // Only the first two parts are compared, so with more than one '.' the
                        // text after the second point is not checked.
                        string[] numData = pair.Value.Split('.');
                        ret = numData[0].Length <= precision && numData[1].Length <= scale;
                    }
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Null for data types without the item-code check; set by the constructor.
        /// </summary>
        private HashSet<string> jlac10Set;
        private bool checkJLAC10(Dictionary<string, string> data, List<string> keyList)
        {
            bool ret = true;
            string jlac10 = "検査項目コード";
            
            // A missing code column is checked as an empty string, and its key is not in keyList,
            // so the error's column number becomes -1 + 1 = 0.
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>(jlac10, data.ContainsKey(jlac10) ? data[jlac10] : "");
            if (!jlac10Set.Contains(pair.Value))
            {
                ErrorList.Add(new clsValidationError(pair, "存在しない項目が設定されています", keyList.IndexOf(pair.Key)));
            }
            return ret;
        }
    }


    /// <summary>
    /// One validation error: field name, offending value, its length, message, and a 1-based column
    /// position.
    /// </summary>
    class clsValidationError{
        public string FieldName = "";
        public string Message = "";
        public string Value = "";
        public int Size;
        public int ColumnIdx;
        public clsValidationError(KeyValuePair<string, string> pair, string msg, int idx){
            FieldName = pair.Key;
            Value = pair.Value;
            Message = msg;
            Size = pair.Value.Length;
            // Converts the 0-based index to 1-based: index 0 becomes column 1.
            ColumnIdx = idx + 1;
        }

        /// <summary>
        /// Used for messages without a field; FieldName and Value stay empty, and Size and
        /// ColumnIdx stay 0.
        /// </summary>
        public clsValidationError(string msg)
        {
            Message = msg;
        }
    }
}
