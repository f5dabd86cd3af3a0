/*
 * Builds a database view over the wide table that renames and casts its columns to the names used
 * by the setting map, the kenshin table and the KENSAKOMOKU correspondence table. doCreate first
 * runs init, which loads column metadata and maps, drops any existing view, and merges
 * DuplicateDic into SettingColNameDic. Each wide-table column is then taken through, in order:
 * setting-map casting, SettingColNameDic renaming, correspondence renaming, or pass-through. The
 * fixed columns 喫煙数, 保存年月日, 新規重複 and 終端 come last. init changes SettingColNameDic and createFukui
 * is never reset, so a second doCreate on the same instance starts from that changed state.
 */
using mm50simple;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace mm60PlgSv連合会取り込み
{
    class clsYokonarabiView
    {
        private string ViewName = "";
        private string KenshinTableName = "";

        private DataTable ColumnYokonarabi;
        private DataTable ColumnKenshin;
        private DataTable TblSettingMap;

        private Dictionary<string, string> KensakomokuTaioDic;

        /// <summary>
        /// Set after the first 腹囲 expression is emitted, so the three source names that map to *腹囲
        /// produce only one column.
        /// </summary>
        private bool createFukui = false;

        /// <summary>
        /// Bracketed wide-column names mapped to bracketed kenshin columns; it is empty when the
        /// constructor receives null.
        /// </summary>
        Dictionary<string, string> DuplicateDic;

        /// <summary>
        /// 列名からカラムを引く辞書
        /// (横並びが「個人_XX」、健診が「XX」で入っているので、上手く同じになるように作り替える)
        /// </summary>
        Dictionary<string, string> SettingColNameDic = new Dictionary<string, string>(){
            {"保険者番号",      "個人_保険者番号"},
            {"被保険者証記号",  "個人_被保険者証等記号"},
            {"被保険者証番号",  "個人_被保険者証等番号"},
            {"氏名カナ",        "個人_名前カナ"},
            {"被保険者名漢字",  "個人_名前漢字"},
            {"性別",            "個人_性別"},
            {"生年月日",        "個人_生年月日"},
            {"年齢",            "個人_年度末年齢"},
            {"郵便番号",        "個人_郵便番号"},
            {"電話番号",        "個人_電話"},
            {"住所",            "個人_住所"},
            {"健診実施年月日",  "実施年月日"},
            {"データ管理番号１", "個人_整理用番号２"},
            {"受診券整理番号",  "個人_受診券整理番号"},
            {"利用券整理番号",  "個人_利用券整理番号"},
            {"腹囲(実測）",     "*腹囲"},
            {"腹囲(自己判定）", "*腹囲"},
            {"腹囲(自己申告）", "*腹囲"}
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="kenshinTblName">健診テーブル</param>
        public clsYokonarabiView(string viewName, string kenshinTblName, Dictionary<string, string> duplicateDic = null)
        {
            ViewName = viewName;
            KenshinTableName = kenshinTblName;

            // A null dictionary becomes empty, so the display view gets no duplicate-key overrides
            // and every mapped column can use the setting map.
            DuplicateDic = (duplicateDic == null) ? new Dictionary<string, string>() : duplicateDic;
        }

        /// <summary>
        /// 初期処理
        /// </summary>
        private void init()
        {
            ColumnYokonarabi = clsDataAccess.getColumnInfo(clsConst.TABLE_YOKONARABI);
            ColumnKenshin = clsDataAccess.getColumnInfo(KenshinTableName);
            TblSettingMap = clsDataAccess.getSettingMapData();
            KensakomokuTaioDic = createKensakomokuTaioDic();

            // Dropped before rebuilding, because doCreate issues a plain create view.
            clsDataAccess.dropView(ViewName);

            string key = "";
            string value = "";
            foreach (KeyValuePair<string, string> pair in DuplicateDic)
            {
                // Brackets are stripped so entries match the unbracketed names in
                // SettingColNameDic. For example, "[氏名カナ]" becomes "氏名カナ".
                value = pair.Value.Replace("[", "").Replace("]", "");
                key = pair.Key.Replace("[", "").Replace("]", "");

                // If the value already appears in SettingColNameDic, that entry's key is reused,
                // so the override replaces the entry instead of adding a second one.
                key = getSettingKey(key, value);

                if (SettingColNameDic.ContainsKey(key))
                {
                    // An existing key is overwritten, so DuplicateDic wins over the built-in
                    // mapping.
                    SettingColNameDic[key] = value;
                }
                else
                {
                    SettingColNameDic.Add(key, value);
                }
            }
        }

        /// <summary>
        /// 値から「個人_」等がついたキー値を取得する
        /// </summary>
        /// <param name="key">元のキー</param>
        /// <param name="value">値</param>
        /// <returns></returns>
        private string getSettingKey(string key, string value)
        {
            // 値から「個人_」等がついたキー名を取得する
            string retKey = existsSettingValue(value);
            // Falls back to the original key when no entry has this value.
            if (string.IsNullOrEmpty(retKey))
            {
                retKey = key;
            }

            return retKey;
        }

        /// <summary>
        /// 値から「個人_」等がついたキー値が存在するかチェックして返す
        /// </summary>
        /// <param name="value">比較値</param>
        /// <returns></returns>
        private string existsSettingValue(string value)
        {
            string key = "";
            try
            {
                // First throws when nothing matches, and that case is turned into an empty string.
                key = SettingColNameDic.First(x => x.Value == value).Key;
            }
            catch (Exception)
            {
                key = "";
            }

            return key;
        }
        
        /// <summary>
        /// KENSAKOMOKU対応表を作成する。（ＸＭＬ表示名, 列名）
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> createKensakomokuTaioDic()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            DataTable tbl = clsDataAccess.getKensakomokuCodeTaio();
            foreach (DataRow row in tbl.Rows)
            {
                // Only the first row for each XML display name is kept; later rows with the same
                // name are ignored.
                if (!dic.ContainsKey(row["ＸＭＬ表示名"].ToString()))
                {
                    dic.Add(row["ＸＭＬ表示名"].ToString(), row["列名"].ToString());
                }
            }

            return dic;
        }

        /// <summary>
        /// 作成
        /// </summary>
        public void doCreate()
        {
            // Reloads metadata and drops the old view every time it is called.
            init();

            List<string> columns = new List<string>();

            string name, field;
            DataRow setting;

            foreach (DataRow row in ColumnYokonarabi.Rows)
            {
                name = row["COLUMN_NAME"].ToString();
                field = "";
                // These two are skipped here and appended at the end, so they are always the last
                // columns of the view.
                if ("新規重複".Equals(name) || "終端".Equals(name))
                {
                    continue;
                }

                // The setting map applies only to columns that are not duplicate keys; duplicate
                // keys go through SettingColNameDic instead.
                setting = hasSettingMap(name);
                if (setting != null && !(DuplicateDic.ContainsKey("[" + name + "]")))
                {
                    // マッピング対象
                    field = getCastField(name, setting["割当列"].ToString());

                    if (field == "")
                    {
                        // Fallback for a missing target or a non-string type: a plain rename
                        // without a cast.
                        field = string.Format("[{0}] as [{1}]", name, setting["割当列"].ToString());
                    }
                    if (field.Length > 0)
                    {
                        columns.Add(field);
                    }
                }
                else if (SettingColNameDic.ContainsKey(name))
                {
                    // 設定マッピング対象
                    field = getSettingColField(name, SettingColNameDic[name]);
                    if (field.Length > 0)
                    {
                        columns.Add(field);
                    }
                }
                else
                {
                    // A column whose name appears as a value in SettingColNameDic is skipped, so
                    // that name is not emitted twice in the view.
                    if (existsSettingValue(name).Length > 0)
                    {
                        continue;
                    }
                    // 既往歴等
                    if (KensakomokuTaioDic.ContainsKey(name))
                    {
                        field = getKensakomokuField(name, KensakomokuTaioDic[name]);
                        if (field.Length > 0)
                        {
                            columns.Add(field);
                        }
                    }
                    else
                    {
                        // Any column whose name contains "dummy" is left out of the view.
                        if (name.IndexOf("dummy") >= 0)
                        {
                            continue;
                        }

                        // 健診結果の項目はCASTしないでそのまま
                        // カラム定義
                        if("既往歴_その他".Equals(name)){
                            // 既往歴_その他 is truncated to its first 40 characters.
                            field = string.Format("substring([{0}], 1, 40) as  [{0}]", name);
                            columns.Add(field);
                        }else{
                            columns.Add("[" + name + "]");
                        }
                    }
                }
            }

            // 喫煙数を作る
            columns.Add("case when 喫煙 = 1 then 1 end as [喫煙数]");

            // 保存年月日
            columns.Add(string.Format("'{0}' as [保存年月日]", getHozonYmd()));

            // Re-added here after being skipped in the loop.
            columns.Add("[新規重複]");
            columns.Add("[終端]");

            string sql = @"create view {view} as select ";

            // Columns are separated by a comma and CRLF.
            sql += string.Join(",\r\n", columns.ToArray());
            sql += " from {table}";

            sql = sql.Replace("{view}", ViewName);
            sql = sql.Replace("{table}", clsConst.TABLE_YOKONARABI);

            clsDataBase.getInstance().doSqlExec(sql);
        }

        /// <summary>
        /// 設定項目を探して、無ければnullを返す
        /// </summary>
        /// <param name="colName"></param>
        /// <returns></returns>
        private DataRow hasSettingMap(string colName)
        {
            // colName is placed in the DataTable filter in quotes; when several rows match, only
            // the first is used.
            DataRow[] rows = TblSettingMap.Select("列名 = '" + colName + "'");
            if (rows.Count() <= 0)
            {
                return null;
            }

            return rows[0];
        }

        /// <summary>
        /// 割当列かどうか
        /// </summary>
        /// <param name="colName">列名</param>
        /// <returns></returns>
        private bool hasWariate(string colName)
        {
            // True when any setting-map row assigns a column to this name.
            DataRow[] rows = TblSettingMap.Select("割当列 = '" + colName + "'");
            return rows.Count() > 0;
        }

        /// <summary>
        /// 健診結果の型が文字列の場合はcastしたフィールドを取得する
        /// </summary>
        /// <param name="fromColName">横並びの列名</param>
        /// <param name="toColName">健診結果の列名</param>
        /// <returns></returns>
        private string getCastField(string fromColName, string toColName)
        {
            // Looks up the target column's type in the kenshin table. An empty result makes
            // doCreate use a plain rename.
            DataRow[] rows = ColumnKenshin.Select("COLUMN_NAME = '" + toColName + "'");
            if (rows.Count() <= 0)
            {
                return "";
            }

            string field = "";
            switch (rows[0]["DATA_TYPE"].ToString())
            {
                case "varchar":
                case "nvarchar":
                    // Example: varchar with length 20 gives "cast([from] as varchar(20)) as [to]".
                    field = string.Format("cast([{0}] as {1}({2})) as [{3}]",
                    fromColName,
                    rows[0]["DATA_TYPE"].ToString(),
                    rows[0]["CHARACTER_MAXIMUM_LENGTH"].ToString(),
                    toColName);
                    break;

                default:
                    break;
            }
            return field;
        }

        /// <summary>
        /// 対象のフィールドの値を取得する
        /// </summary>
        /// <param name="fromColName">横並びの列名</param>
        /// <param name="toColName">健診結果の列名</param>
        /// <returns></returns>
        private string getSettingColField(string fromColName, string toColName)
        {
            string field = "";

            // The three 腹囲 variants all map to *腹囲 and are merged into one 腹囲 column.
            if ("*腹囲".Equals(toColName))
            {
                if (createFukui)
                {
                    // 取込済であれば処理をしなくていい
                    return field;
                }

                string whenCase = "when [腹囲({0}）] is not NULL then [腹囲({0}）]\r\n";
                field = "case\r\n";
                string val;
                string[] columns = new string[] { "実測", "自己判定", "自己申告" };
                for (int i = 0; i < columns.Length; i++)
                {
                    val = columns[i];
                    // Only variants that exist in the wide table are included, tried in the order
                    // 実測, 自己判定, 自己申告, so the first non-NULL one wins.
                    if (ColumnYokonarabi.Select(string.Format("COLUMN_NAME = '腹囲({0}）'", val)).Length > 0)
                    {
                        field += string.Format(whenCase, val);
                    }
                }
                // If none of the variants exist, no column is produced and createFukui stays
                // false.
                if (field.Equals("case\r\n"))
                {
                    return "";
                }

                field += "end as [腹囲]\r\n";
                createFukui = true;
            }
            else
            {
                field = string.Format("[{0}] as [{1}]",
                    fromColName,
                    toColName);
            }

            return field;
        }

        /// <summary>
        /// 対象のフィールドの値を取得する
        /// </summary>
        /// <param name="fromColName">横並びの列名</param>
        /// <param name="toColName">健診結果の列名</param>
        /// <returns></returns>
        private string getKensakomokuField(string fromColName, string toColName)
        {
            string field = "";

            if ("その他(家族歴等)".Equals(fromColName))
            {
                // その他(家族歴等) is truncated to 40 characters, like 既往歴_その他 in doCreate.
                field = string.Format("substring([{0}], 1, 40) as  [{1}]", fromColName, toColName);
            }
            else
            {
                field = string.Format("[{0}] as [{1}]",
                fromColName,
                toColName);
            }

            return field;
        }

        /// <summary>
        /// 保存年月日を取得
        /// </summary>
        /// <returns></returns>
        private string getHozonYmd()
        {
            // Takes the latest 作成日時 among setting rows whose fileKey starts with the FKAC131 CSV
            // type.
            string sql = "select max([作成日時]) from [{table}] where fileKey like '{fileKey}%'";

            sql = sql.Replace("{table}", clsConst.TABLE_SETTING);
            sql = sql.Replace("{fileKey}", clsConst.CSV_TYPE_FKAC131);

            DataTable ret = clsDataBase.getInstance().doSqlQuery(sql);

            // If no row matches, MAX returns NULL and this cast to DateTime throws
            // InvalidCastException.
            return ((DateTime)ret.Rows[0][0]).ToString("yyyyMMdd");
        }
    }
}
