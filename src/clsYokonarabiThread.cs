/*
 * Builds the wide (横並び) health-check table in one database transaction and then rebuilds two views
 * over it. doRun does this in order: creates the table, inserts one row per examinee and exam date
 * from FKAC163 or FKAC167, then fills personal data, addresses, per-item results and doctor names.
 * It then classifies each row as 新規, 不明 or 重複, runs automatic correction, marks the setting table
 * done and commits. doConfig repeats only the classification and view rebuild on the existing
 * table. Every step reports through OnProcess, which advances one shared clsProgressEvent and
 * throws on cancel so the caller's catch rolls back. DuplicateDic, TblKenshin, TblKyotsu_v and
 * OutputFolder are read but never assigned here, so callers set them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using mm50simple;
using System.Data;

namespace mm60PlgSv連合会取り込み
{
    class clsYokonarabiThread : clsAbstractThread
    {
        // テーブル名変更文字
        private const string CHG_TBL_KENSHIN = "{kenshin}";
        /// <summary>
        /// Placeholder replaced by clsConst.TABLE_YOKONARABI, or by TABLE_SETTING in updateSetting.
        /// </summary>
        private const string CHG_TBL_YOKONARABI = "{table}";
        private const string CHG_TBL_KYOTSU_V = "{kyotsu_v}";

        /// <summary>
        /// Key match used for duplicate detection; both sides are converted to varchar so columns
        /// of different types can still be compared.
        /// </summary>
        private const string ITEM_DUP_WHERE_FORMAT = "convert(varchar,{table}.{0}) = convert(varchar,{kenshin}.{1})";
        /// <summary>
        /// Name variant of the key match: full-width and half-width spaces are stripped from both
        /// sides before comparing.
        /// </summary>
        private const string ITEM_DUP_REP_WHERE_FORMAT = "replace(replace({table}.{0}, '　', ''), ' ', '') = replace(replace({kenshin}.{1}, '　', ''), ' ', '')";
        /// <summary>
        /// A row whose duplicate-key column is NULL cannot be matched, so such rows are classified
        /// as 不明.
        /// </summary>
        private const string ITEM_NEW_WHERE_FORMAT = "{table}.{0} IS NULL";

        /// <summary>
        /// Keys are bracketed wide-table column names and values are bracketed columns of the
        /// kenshin view. Both the 新規/不明 and the 重複 conditions are built from it, and it is passed
        /// to the save view.
        /// </summary>
        public Dictionary<string, string> DuplicateDic;
        public string TblKenshin = ""; // 健診結果の横並びもと
        /// <summary>
        /// Joined in the FROM of updateDuplicateKbn; it must expose 実施年月日 for the date match.
        /// </summary>
        public string TblKyotsu_v = ""; // 健診結果の横並びもとの実施年月日必須ビュー
        public string ErrorMessage = ""; // エラーメッセージ
        public string OutputFolder = ""; // 出力先フォルダ

        /// <summary>
        /// Set by init and substituted into SQL without quotes, so it must be a bare value the
        /// database can compare.
        /// </summary>
        private string HokenjaNo = "";
        /// <summary>
        /// Log path handed to clsAutoDataCorrection; it is reported to the caller only when that
        /// log was actually written.
        /// </summary>
        private string ConvertLogFileName = "";


        /// <summary>
        /// 処理モード
        /// </summary>
        private enum ProcessMode
        {
            Start,
            Status,
            End
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public clsYokonarabiThread()
        {
        }

        /// <summary>
        /// 実行処理
        /// </summary>
        public override void doRun()
        {
            // 横並びに展開する項目情報
            DataTable itemTable = clsDataAccess.getYokonarabiItem();

            // A single event object is shared by every step, so Count and Message accumulate
            // across the whole run.
            clsProgressEvent e = new clsProgressEvent();

            // The fixed step total plus one per item row, because updateKenshinData reports a step
            // of 1 for each item.
            e.TotalCount = clsConst.YOKO_TOTAL_COUNT + itemTable.Rows.Count;

            OnProcess(e, "初期処理を行います", ProcessMode.Start, clsConst.YOKO_PROG_STEP);

            // init runs before BeginTran, so a failure here has nothing to roll back and only
            // reports ErrorMessage.
            if (!init())
            {
                e.Message = ErrorMessage;
                OnProcessEnd(e);
                return;
            }

            // Every step up to Commit runs inside one transaction; a cancel thrown by OnProcess or
            // any SQL error lands in the catch below.
            try
            {
                // トランザクション開始
                clsDataBase.getInstance().BeginTran();

                OnProcess(e, "受診者を抽出しています", ProcessMode.Status, clsConst.YOKO_PROG_STEP);
                // Zero inserted rows means no examinees. The transaction is rolled back and the
                // run ends with a message instead of an exception.
                if (!insertMainData())
                {
                    clsDataBase.getInstance().Rollback();
                    e.Message = "受診者が存在しない為、終了しました";
                    OnProcessEnd(e);
                    return;
                }

                // 受診者 FKAC131
                OnProcess(e, "受診者のデータを展開しています", ProcessMode.Status, clsConst.YOKO_PROG_STEP);
                // Update results are ignored from here on; a step that matches no rows is not
                // treated as an error.
                updateFKAC131();

                // 住所 TKAB051, TKAB061
                OnProcess(e, "住所を登録しています", ProcessMode.Status, clsConst.YOKO_PROG_STEP);
                updateTAKB051_061();

                // 処理区分
                OnProcess(e, "健診結果の新規分/不明分を選り分けしています", ProcessMode.Status, clsConst.YOKO_PROG_STEP);
                // Order matters: updateNewKbn overwrites every row with 不明 or 新規, and
                // updateDuplicateKbn then turns only the non-不明 rows into 重複.
                updateNewKbn();
                OnProcess(e, "健診結果の重複分を選り分けしています", ProcessMode.Status, clsConst.YOKO_PROG_STEP);
                updateDuplicateKbn();

                // 健診データを横並びに
                updateKenshinData(itemTable, e);


                // 医師情報
                OnProcess(e, "健康診断を実施した医師の氏名を読み込んでいます", ProcessMode.Status, clsConst.YOKO_PROG_STEP);
                updateIshi();

                OnProcess(e, "データの自動補正を行っています", ProcessMode.Status, clsConst.YOKO_PROG_STEP);

                // The returned flag tells createDuplicateCount whether to pass the log file name
                // back to the caller.
                bool logCreate = autoDataCorrection();

                updateSetting();

                // Views are built after the commit, outside the transaction that holds the data
                // changes.
                clsDataBase.getInstance().Commit();

                // ビュー作成
                clsYokonarabiView saveView = new clsYokonarabiView(clsConst.TABLE_YOKONARABI_SAVE_V, TblKenshin, DuplicateDic);
                // The save view receives DuplicateDic so the duplicate-key columns are renamed
                // through its mapping; the display view gets none.
                saveView.doCreate();

                clsYokonarabiView displayView = new clsYokonarabiView(clsConst.TABLE_YOKONARABI_VIEW_V, TblKenshin, null);
                displayView.doCreate();

                // Fills e.Message with the elapsed time and row total, and e.paramDic with the
                // per-category counts.
                createDuplicateCount(e, logCreate);

                // The empty message leaves the summary from createDuplicateCount in place for the
                // end event.
                OnProcess(e, "", ProcessMode.End, e.TotalCount);
            }
            catch (Exception err)
            {
                // Also reached on user cancel, so a cancelled run leaves none of its uncommitted
                // changes.
                clsDataBase.getInstance().Rollback();
                e.Message = err.Message;
                OnProcessEnd(e);
            }
        }

        /// <summary>
        /// 取込設定内容で再登録
        /// </summary>
        public void doConfig()
        {
            // Re-runs only classification and view creation on the existing wide table, keeping
            // its data.
            clsProgressEvent e = new clsProgressEvent();

            // Two progress steps of size 1, one for each classification pass.
            e.TotalCount = 1 + 1;

            OnProcess(e, "初期処理を行います", ProcessMode.Start, 1);

            // init(false) skips table creation, so the previously built rows are reclassified
            // rather than recreated.
            if (!init(false))
            {
                e.Message = ErrorMessage;
                OnProcessEnd(e);
                return;
            }

            try
            {
                // トランザクション開始
                clsDataBase.getInstance().BeginTran();

                // 処理区分
                OnProcess(e, "健診結果の新規分/不明分を選り分けしています", ProcessMode.Status, 1);
                updateNewKbn();
                OnProcess(e, "健診結果の重複分を選り分けしています", ProcessMode.Status, 1);
                updateDuplicateKbn();

                clsDataBase.getInstance().Commit();

                // ビュー作成
                clsYokonarabiView saveView = new clsYokonarabiView(clsConst.TABLE_YOKONARABI_SAVE_V, TblKenshin, DuplicateDic);
                saveView.doCreate();

                clsYokonarabiView displayView = new clsYokonarabiView(clsConst.TABLE_YOKONARABI_VIEW_V, TblKenshin, null);
                displayView.doCreate();

                // No correction is run here, so the log flag stays at its default and no
                // convertLog entry is added.
                createDuplicateCount(e);

                OnProcess(e, "", ProcessMode.End, e.TotalCount);
            }
            catch (Exception err)
            {
                clsDataBase.getInstance().Rollback();
                e.Message = err.Message;
                OnProcessEnd(e);
            }
        }

        /// <summary>
        /// 初期処理
        /// </summary>
        /// <param name="isTableCreate">横並びテーブル作成を行うか</param>
        /// <returns>正常はtrue</returns>
        private bool init(bool isTableCreate = true)
        {
            // Creating the table is skipped by doConfig, which reuses the existing table.
            if (isTableCreate)
            {
                // 横並びテーブル作成
                if (!createTable())
                {
                    return false;
                }
            }

            // 保険者番号取得
            HokenjaNo = clsDataAccess.getHokenjaNo();
            // An empty insurer number stops the run, because later SQL compares against it.
            if (HokenjaNo.Length <= 0)
            {
                ErrorMessage = clsConst.ERR_MSG_YOKO_HOKENJANO;
                return false;
            }

            // 出力フォルダ作成
            System.IO.Directory.CreateDirectory(OutputFolder);
            // The yyyyMMddHHmmss prefix gives each run its own log name, unless two runs start in
            // the same second.
            ConvertLogFileName = System.IO.Path.Combine(OutputFolder, string.Format(@"{0:yyyyMMddHHmmss}_convlog.csv", System.DateTime.Now));

            return true;
        }
        /// <summary>
        /// エラー有りかどうか
        /// </summary>
        /// <returns>エラー：true／正常：false</returns>
        public bool isError()
        {
            // True once any step has stored a message, such as a failure in init or createTable.
            return ErrorMessage.Length > 0;
        }

        #region 内部メソッド

        /// <summary>
        /// 横並びテーブル作成
        /// </summary>
        /// <returns>正常はtrue</returns>
        private bool createTable()
        {
            bool ret = true;

            try
            {
                // Any exception's details are discarded and replaced by the fixed
                // ERR_MSG_YOKO_CREATE_TABLE message.
                clsDataAccess.doCreateYokonarabiTable();
            }
            catch (Exception)
            {
                ErrorMessage = clsConst.ERR_MSG_YOKO_CREATE_TABLE;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// 主処理用メソッド
        /// </summary>
        /// <param name="e"></param>
        private void OnProcess(clsProgressEvent e, string msg, ProcessMode mode = ProcessMode.Status, int step = clsConst.YOKO_PROG_STEP)
        {
            // Count only advances when it stays within TotalCount. For example, with TotalCount 10
            // and Count 9, a step of 2 leaves Count at 9.
            if (e.TotalCount >= e.Count + step)
            {
                e.Count += step;
            }

            // An empty msg keeps the previous message, such as the summary set before the End
            // event.
            if (msg.Length > 0)
            {
                e.Message = msg;
            }

            switch (mode)
            {
                case ProcessMode.Start:
                    OnProcessStart(e);
                    break;
                case ProcessMode.Status:
                    // Cancel is checked only on Status events. Throwing unwinds into the caller's
                    // catch, which rolls back.
                    if (this.CancelFlg)
                    {
                        throw (new Exception(clsConst.MSG_PROGRESS_CANCEL));
                    }
                    OnProcessStatus(e);
                    break;
                case ProcessMode.End:
                    OnProcessEnd(e);
                    break;
            }
        }

        /// <summary>
        /// 健診のデータを挿入
        /// </summary>
        /// <returns>正常はtrue</returns>
        private bool insertMainData()
        {
            bool ret = false;

            // The FKAC163 path inserts only key columns. The FKAC167 path also copies item columns
            // directly from that file.
            if (clsFunc.isReadFKAC163())
            {
                ret = insertFKAC163();
            }
            else
            {
                ret = insertFKAC167();
            }


            return ret;
        }

        /// <summary>
        /// 健診のデータをFKAC167から挿入
        /// </summary>
        /// <returns>正常はtrue</returns>
        private bool insertFKAC167()
        {
            // Each item row supplies the wide column name (項目名) and the matching FKAC167 column
            // (ＣＳＶ表示名).
            DataTable itemTable = clsDataAccess.getInsertItemFKAC167();
            // distinct removes identical source rows. Ticket numbers are zero-padded to 11 digits
            // only when the issuing insurer equals HokenjaNo; otherwise they stay NULL.
            String sql = @"
                insert into [{table}] (
                    [データ管理番号１],
                    [健診実施年月日],
                    [保険者番号],
                    [被保険者証記号],
                    [被保険者証番号],
                    [個人番号],
                    [受診券整理番号],
                    [利用券整理番号],
                    {yoko_columns}
                )
                select distinct
                    [データ管理番号１],
                    cast(健診実施年月日 as datetime),
                    [保険者番号],
                    [被保険者証記号],
                    [被保険者証番号],
                    [個人番号],
                    case when [健診実施保険者]   = {hokenja_no} then dbo.mmゼロ埋め([受診券整理番号２], 11) end,
                    case when [利用券発行保険者] = {hokenja_no} then dbo.mmゼロ埋め([利用券整理番号２], 11) end,
                    {fkac167_columns}{hba1c}
                from
                    [{tbl_fkac167}]
            ";

            // 「3D046000001999902: ヘモグロビンA1C（２区分目）」の存在を再チェックしてHbA1cを立てる。
            bool existsHBA1C = false;
            string kensaCode = "";
            List<string> yokoColumnList = new List<string>();
            List<string> fkacColumnList = new List<string>();
            // The two HbA1c codes get no columns of their own; either one instead triggers the
            // single combined HbA1c column.
            foreach (DataRow row in itemTable.Rows)
            {
                kensaCode = row["検査項目コード"].ToString();
                if (clsConst.JLAC10_HBA1C_NGSP.Equals(kensaCode) || clsConst.JLAC10_HBA1C_JDS.Equals(kensaCode))
                {
                    existsHBA1C = true;
                }
                else
                {
                    yokoColumnList.Add(row["項目名"].ToString());
                    fkacColumnList.Add(row["ＣＳＶ表示名"].ToString());
                }
            }
            string hba1cStr = "";
            if (existsHBA1C)
            {
                // NGSP is used when present and JDS is the fallback. The leading comma joins this
                // expression onto the item column list.
                hba1cStr = @",case when [ＨｂＡ１ｃ（NGSP値）] is null then [ＨｂＡ１ｃ（JDS値）] else [ＨｂＡ１ｃ（NGSP値）] end
";
                yokoColumnList.Add("HbA1c");
            }

            // Brackets every name and joins them. For example, the list A, B becomes [A],[B].
            string yokoColumns = "[" + string.Join(@"],[", yokoColumnList.ToArray()) + @"]";
            string fkacColumns = "[" + string.Join(@"],[", fkacColumnList.ToArray()) + @"]";

            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);
            sql = sql.Replace("{yoko_columns}", yokoColumns);
            sql = sql.Replace("{fkac167_columns}", fkacColumns);
            sql = sql.Replace("{tbl_fkac167}", clsConst.TABLE_FKAC167);
            // The insurer number is substituted unquoted into both CASE comparisons.
            sql = sql.Replace("{hokenja_no}", HokenjaNo);
            sql = sql.Replace("{hba1c}", hba1cStr);

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            // True when at least one row was inserted; doRun stops when this is false.
            return ret > 0;
        }

        /// <summary>
        /// 健診のデータをFKAC163から挿入
        /// </summary>
        /// <returns>正常はtrue</returns>
        private bool insertFKAC163()
        {
            // Same keys, date cast and ticket-number rules as insertFKAC167, but without item
            // columns.
            string sql = @"
                insert into [{table}] (
                    [データ管理番号１],
                    [健診実施年月日],
                    [保険者番号],
                    [被保険者証記号],
                    [被保険者証番号],
                    [個人番号],
                    [受診券整理番号],
                    [利用券整理番号]
                )
                select distinct
                    [データ管理番号１],
                    cast([健診実施年月日] as datetime),
                    [保険者番号],
                    [被保険者証記号],
                    [被保険者証番号],
                    個人番号,
                    case when [健診実施保険者]   = {hokenja_no} then dbo.mmゼロ埋め([受診券整理番号２], 11) end,
                    case when [利用券発行保険者] = {hokenja_no} then dbo.mmゼロ埋め([利用券整理番号２], 11) end
                from
                    [{tbl_fkac163}]
            ";

            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);
            sql = sql.Replace("{hokenja_no}", HokenjaNo);
            sql = sql.Replace("{tbl_fkac163}", clsConst.TABLE_FKAC163);

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            return ret > 0;
        }

        /// <summary>
        /// FKAC131の内容をUPDATE
        /// </summary>
        /// <returns>正常はtrue</returns>
        private bool updateFKAC131()
        {
            // Copies personal data from FKAC131 onto rows with the same management number whose
            // exam date equals FKAC131's era-coded exam date converted by dbo.mm和暦変換. Codes 1–4
            // and 0–4 become labels and any other value passes through unchanged. 終端 is set to 999
            // on every row matched.
            string sql = @"
                update [{table}]
                set
                    [保険者名] = case when {hokenja_no} = tp.[保険者番号] then tp.[保険者名] end,
                    [氏名カナ] = tp.[氏名カナ],
                    [被保険者名漢字] = tp.[被保険者名漢字],
                    [性別] = tp.[性別],
                    [生年月日] = dbo.mm和暦変換(tp.生年月日元号, tp.生年月日),
                    [年齢] = tp.[年齢],
                    [行政区名称] = tp.[行政区名称],
                    [地区名称] = tp.[地区名称],
                    [郵便番号] = tp.[郵便番号],
                    [電話番号] = tp.[電話番号],
                    [判定結果メタボ] = case tp.[判定結果Ａ]
                        when 1 then '基準該当' 
                        when 2 then '予備群該当'
                        when 3 then '非該当'
                        when 4 then '判定不能'
                        else tp.[判定結果Ａ]
                    end ,
                    [判定結果階層化] = case tp.[判定結果Ｂ]
                        when 0 then '判定不能'
                        when 1 then '積極的支援'
                        when 2 then '動機付け支援'
                        when 3 then '情報提供'
                        when 4 then '服薬のため情報提供'
                        else tp.[判定結果Ｂ]
                    end,
                        [健診機関番号] = tp.[健診機関番号],
                        終端 = 999
                    from
                        [{tbl_fkac131}] tp
                    where
                        [{table}].データ管理番号１ = tp.データ管理番号１ and
                        [{table}].健診実施年月日 = dbo.mm和暦変換(tp.受診日元号, tp.受診日)
            ";


            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);
            sql = sql.Replace("{hokenja_no}", HokenjaNo);
            sql = sql.Replace("{tbl_fkac131}", clsConst.TABLE_FKAC131);

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            return ret > 0;
        }

        /// <summary>
        /// 住所を落とし込む
        /// </summary>
        /// <returns>正常の場合はtrue</returns>
        private bool updateTAKB051_061()
        {
            // Template with {0} for the table name; the era-coded issue date is converted so it
            // can be compared with the exam date.
            string sqlBase = @"select データ管理番号１,dbo.mm和暦変換([交付年月日コード], [交付年月日]) as [交付年月日西暦],住所１,住所２ from [{0}]";

            // Joins the two address parts with a space, treating NULL parts as empty. Shifting
            // both dates back three months makes April–March periods compare as one year: an exam
            // in March and an issue date in the previous April both land in the same year.
            string sql = @"
                update [{table}]
                set
                    [住所] = ISNULL(t1.[住所１], '') + ' ' + ISNULL(t1.[住所２], '')
                from (
                        {table_TKAB051}
                        union all
                        {table_TKAB061}
                    ) t1
                where
                    [{table}].データ管理番号１ = t1.データ管理番号１ and
                    year(dateadd(month, -3, [{table}].健診実施年月日))
                      = year(dateadd(month, -3, t1.[交付年月日西暦]))
            ";

            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);
            sql = sql.Replace("{table_TKAB051}", string.Format(sqlBase, clsConst.TABLE_TKAB051));
            sql = sql.Replace("{table_TKAB061}", string.Format(sqlBase, clsConst.TABLE_TKAB061));

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            return ret > 0;
        }

        /// <summary>
        /// 健診結果の「新規分」「不明分」を選り分ける
        /// </summary>
        private bool updateNewKbn()
        {
            // Every row is overwritten. A row where any duplicate-key column or 生年月日 is NULL
            // becomes 不明; all others become 新規.
            string where = getNewWhere();

            string sql = @"
                update {table}
                set [新規重複] = case
                    when {where} then '不明' else '新規' end
            ";

            // {where} is substituted first because the inserted conditions themselves contain
            // {table} and {kenshin} placeholders.
            sql = sql.Replace("{where}", where);
            sql = sql.Replace(CHG_TBL_KENSHIN, TblKenshin);
            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            return ret > 0;
        }

        /// <summary>
        /// NULL判定条件の取得
        /// </summary>
        /// <returns></returns>
        private string getNewWhere()
        {
            List<string> conditions = new List<string>();
            foreach (KeyValuePair<string, string> pair in DuplicateDic)
            {
                // Example: keys [氏名カナ] and [性別] yield "{table}.[氏名カナ] IS NULL OR {table}.[性別] IS
                // NULL OR {table}.[生年月日] IS NULL".
                conditions.Add(ITEM_NEW_WHERE_FORMAT.Replace("{0}", pair.Key));
            }

            // 生年月日はNULLチェック対象に入れるので、NULLチェックリストに無い場合は入れる
            if (!(DuplicateDic.ContainsKey("[生年月日]")))
            {
                conditions.Add(ITEM_NEW_WHERE_FORMAT.Replace("{0}", "[生年月日]"));
            }

            return string.Join(" OR ", conditions.ToArray());
        }

        /// <summary>
        /// 健診結果の「重複分」を選り分ける
        /// </summary>
        private bool updateDuplicateKbn()
        {
            // A row becomes 重複 when all its key columns and its exam date match a row of
            // TblKyotsu_v; rows already marked 不明 are left alone.
            string where = getDuplicateWhere();
            string sql = @"
                update {table}
                set [新規重複] = '重複'
                from
                    {kyotsu_v}
                where
                    {where}
                and [健診実施年月日] = {kyotsu_v}.[実施年月日]
                and [新規重複] <> '不明' 
            ";

            // {where} goes in before the placeholder replacements so its {kenshin} references
            // resolve to the view named in FROM.
            sql = sql.Replace("{where}", where);
            sql = sql.Replace(CHG_TBL_KENSHIN, TblKyotsu_v);
            sql = sql.Replace(CHG_TBL_KYOTSU_V, TblKyotsu_v);
            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            return ret > 0;
        }

        /// <summary>
        /// 重複の検索条件を取得
        /// </summary>
        /// <returns></returns>
        private string getDuplicateWhere()
        {
            List<string> conditions = new List<string>();

            bool isSqlReplace = false;
            foreach (KeyValuePair<string, string> pair in DuplicateDic)
            {
                // Only the two name columns use the space-stripping comparison; every other key
                // uses the plain varchar comparison.
                isSqlReplace = (pair.Key.Equals("[氏名カナ]") || pair.Key.Equals("[被保険者名漢字]"));
                conditions.Add(getDuplicateWhereItem(pair.Key, pair.Value, isSqlReplace));
            }

            // AND-joined, so every key in DuplicateDic must match for a row to be a duplicate.
            return string.Join(" AND ", conditions.ToArray());
        }

        /// <summary>
        /// 重複条件をフォーマットに合わせて取得
        /// </summary>
        /// <param name="itemName">横並びのカラム名</param>
        /// <param name="kenshinItem">健診結果のカラム名</param>
        /// <returns></returns>
        private string getDuplicateWhereItem(string itemName, string kenshinItem, bool isSqlReplace = false)
        {
            string sql = isSqlReplace ? ITEM_DUP_REP_WHERE_FORMAT : ITEM_DUP_WHERE_FORMAT;
            // Example: ("[性別]", "[性別]") gives "convert(varchar,{table}.[性別]) =
            // convert(varchar,{kenshin}.[性別])".
            return sql.Replace("{0}", itemName).Replace("{1}", kenshinItem);
        }

        /// <summary>
        /// 健診結果のカラムを取得
        /// </summary>
        /// <param name="itemName">横並びのカラム名</param>
        /// <returns></returns>
        private string getKenshinItem(string itemName)
        {
            // Returns the mapped kenshin column name from ITEM_CHANGE_DIC, or the input unchanged
            // when it has no mapping.
            string val = itemName;
            if (clsConst.ITEM_CHANGE_DIC.ContainsKey(itemName))
            {
                val = clsConst.ITEM_CHANGE_DIC[itemName];
            }

            return val;
        }

        /// <summary>
        /// 健診データを横並びに展開
        /// </summary>
        /// <param name="itemTable">項目情報テーブル</param>
        /// <param name="e">進捗イベント</param>
        /// <returns>正常はtrue</returns>
        private bool updateKenshinData(DataTable itemTable, clsProgressEvent e)
        {
            string sql = "";
            string baseSql = @"
                update {table}
                set [{komoku_name}] = t0.v
                from (
                    {subSql}
                ) t0
                where
                    {table}.データ管理番号１ = t0.データ管理番号１
                and {table}.健診実施年月日 = t0.dt
            ";
            // Takes one test code's rows from the kenshin view, whose v and dt columns supply the
            // value and the exam date.
            string subSql = @"select * from [{view_kenshin_kk}] where 検査項目コード = '{komoku_id}'";

            subSql = subSql.Replace("{view_kenshin_kk}", clsConst.TABLE_KENSHIN_KK_V);

            int ret = 0;

            // One UPDATE per item, each reporting a step of 1; this matches the per-item count
            // added to TotalCount in doRun.
            foreach (DataRow row in itemTable.Rows)
            {
                OnProcess(e, String.Format("健診データを横並びに展開しています({0})", row["検査項目コード"].ToString()), ProcessMode.Status, 1);
                sql = baseSql;
                sql = sql.Replace("{subSql}", subSql);
                sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);
                // The column name and test code are inserted verbatim from the item table.
                sql = sql.Replace("{komoku_name}", row["項目名"].ToString());
                sql = sql.Replace("{komoku_id}", row["検査項目コード"].ToString());

                ret += clsDataBase.getInstance().doExecuteQuery(sql);

                // 心電図時のみ判定を更新
                if (clsConst.JLAC10_SHINDENZU_UMU.Equals(row["検査項目コード"].ToString()))
                {
                    ret += updateShindenHantei(row);
                }
            }

            // Sums affected rows over all items; doRun does not check the result.
            return ret > 0;
        }


        /// <summary>
        /// 心電図時の「判定」を立てる
        /// </summary>
        /// <param name="row">項目レコード</param>
        /// <returns></returns>
        private int updateShindenHantei(DataRow row)
        {
            // Value 1 becomes 所見あり and 2 becomes 所見なし; any other value leaves the column NULL.
            string sql = @"
                update {table}
                set [心電図判定] = case t0.v when 1 then '所見あり' when 2 then '所見なし' end
                from (
                    select * from [{view_kenshin_kk}] where 検査項目コード = '{komoku_id}'
                ) t0
                where
                    {table}.データ管理番号１ = t0.データ管理番号１
                and {table}.健診実施年月日 = t0.dt
            ";

            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);
            sql = sql.Replace("{view_kenshin_kk}", clsConst.TABLE_KENSHIN_KK_V);
            sql = sql.Replace("{komoku_id}", row["検査項目コード"].ToString());

            return clsDataBase.getInstance().doExecuteQuery(sql);
        }

        /// <summary>
        /// 健康診断を実施した医師の氏名を読み込む
        /// </summary>
        /// <returns></returns>
        private bool updateIshi()
        {
            // Reads the doctor name from FKAC163 for one fixed test code, whichever source the
            // rows came from. 終端 is set to 998 on every row matched.
            string sql = @"
                update {table}
                set [健康診断を実施した医師の氏名] = t0.[判断医師氏名],
                    終端 = 998
                from (
                    select
                        [データ管理番号１],
                        cast(健診実施年月日 as datetime) dt,
                        [判断医師氏名]
                    from [{tbl_fkac163}]
                    where 検査項目コード = '9N511000000000049' and [判断医師氏名] is not NULL
                ) t0
                where 
                    {table}.データ管理番号１ = t0.データ管理番号１
                and {table}.健診実施年月日 = t0.dt
            ";

            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);
            sql = sql.Replace("{tbl_fkac163}", clsConst.TABLE_FKAC163);

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            return ret > 0;
        }

        /// <summary>
        /// データの自動補正
        /// </summary>
        /// <returns>補正ログ作成の有無</returns>
        private bool autoDataCorrection()
        {
            // Correction runs inside the open transaction and writes any changes it logs to
            // ConvertLogFileName.
            clsAutoDataCorrection correction = new clsAutoDataCorrection(ConvertLogFileName);
            correction.doRun();
            return correction.isConvertLog();
        }

        /// <summary>
        /// 処理状態を完了にUPDATE
        /// </summary>
        /// <returns></returns>
        private bool updateSetting()
        {
            // There is no WHERE clause, so every row of the setting table gets 状態 = 2.
            string sql = @"
                update {table}
                set [状態] = {status}
            ";

            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_SETTING);
            sql = sql.Replace("{status}", 2.ToString());

            int ret = clsDataBase.getInstance().doExecuteQuery(sql);

            return ret > 0;
        }

        /// <summary>
        /// 新規重複の件数を取得してメッセージを作成
        /// </summary>
        /// <param name="e">進捗イベント</param>
        /// <param name="logCreated">自動補正ログの作成有無(true:作った/false/作ってない)</param>
        private void createDuplicateCount(clsProgressEvent e, bool logCreated = false)
        {
            // One count per 新規重複 value.
            string sql = "select 新規重複 g, count(*) c from {table} group by 新規重複";

            sql = sql.Replace(CHG_TBL_YOKONARABI, clsConst.TABLE_YOKONARABI);

            DataTable ret = clsDataBase.getInstance().doSqlQuery(sql);

            int total = 0;

            // Presetting all three categories to 0 means a category with no rows is still
            // reported.
            Dictionary<string, Object> param = new Dictionary<string, object>()
            {
                {"新規", 0},
                {"重複", 0},
                {"不明", 0}
            };

            if (logCreated)
            {
                param["convertLog"] = ConvertLogFileName;
            }

            foreach (DataRow row in ret.Rows)
            {
                // Each group key is taken as returned, so a value outside the three presets adds
                // its own entry. total counts all rows regardless of category.
                param[row["g"].ToString()] = mm40Database.sqlCInt(row["c"]);
                total += mm40Database.sqlCInt(row["c"]);
            }

            // TotalSeconds and total give the summary that the End event carries.
            e.Message = String.Format("{0}秒かかりました。{1}件のデータになりました", e.TotalSeconds(), total);

            e.paramDic = param;
        }

        #endregion
    }// end of class.
}
