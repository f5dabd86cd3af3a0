/*
 * xUnit tests run ucWrite against a real database, and every test starts from merge. merge resets
 * the multimarker kenshin and monshin tables so that only person A is present, reinitialises the
 * work tables and imports the example files through clsCsvSaveThread. It then has ucWrite build
 * the side-by-side data. ucWrite runs its operations in the background, so each call is followed
 * by waitEnd, which polls IsRunning before any assertion reads results. Results are checked
 * through CountDic, YokonarabiData, the conversion log and rows read back with TestEnv.query. Some
 * tests change shared settings or master rows and set them back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using mm50simple;
using Xunit;

namespace mm60PlgSv連合会取り込み.Tests
{
    /// <summary>
    /// ucWrite: 横並び（新規/重複/不明、自動補正）、新規と重複の設定、割り当て、登録、中断、CSV出力
    /// （例のファイル: A 1390000001 は重複、B 1390000002 は新規で身長 300.0、C 1390000003 は不明）
    /// </summary>
    public class ucWriteTests
    {
        /// <summary>
        /// The kenshin and monshin table names, plus the numbers of A (already registered, so a
        /// duplicate) and B (new).
        /// </summary>
        const string KENSHIN = "mm40_d001_健診";
        const string MONSHIN = "mm40_d001_問診";
        const string A = "1390000001";
        const string B = "1390000002";

        [Fact]
        public void 横並びで新規重複不明を数え最大値を超えた値を補正する()
        {
            ucWrite uc = merge();

            // Expected split: B is new, A is a duplicate, C is unknown.
            assertCount(uc, 1, 1, 1);
            Assert.Equal(new[] { "重複", "新規", "不明" }, uc.YokonarabiData.Rows.Cast<DataRow>().Select(r => r["新規重複"].ToString()));
            // B's height of 300 is over the maximum and is logged as corrected to 250; the regex
            // accepts 300 with or without trailing zeros.
            Assert.Matches(@"身長,最大値を超えました｡,300(\.0*)?,250", File.ReadAllText(uc.ConvertLogPath));
            Assert.Equal(250, Convert.ToDouble(shown(uc, B)["身長"]));
        }

        [Fact]
        public void 新規は健診と問診に行を足し重複は既存の行を更新する()
        {
            ucWrite uc = merge();
            // The row count before registering is kept so the test can later prove exactly one row
            // was inserted.
            int kenshin = count(KENSHIN);

            register(uc, clsDBSaveThread.DUP_INSERT);

            // Only B gets a row; A is not inserted a second time.
            Assert.Equal(kenshin + 1, count(KENSHIN));
            DataRow k = kenshinRow(B);
            Assert.Equal("佐藤　花子", k["個人_名前漢字"]);
            Assert.Equal(250m, k["身長"]);
            Assert.Equal("所見あり", k["心電図判定"]);
            Assert.Equal("動機付け支援", k["健診_備考１２"]);
            DataRow m = monshinRow(k);
            Assert.Equal(2, m["質問_服薬血圧"]);
            Assert.Equal(1, m["喫煙"]);
            Assert.Equal(1, m["喫煙数"]);
            // 登録した人は重複に選り分け直す
            assertCount(uc, 0, 2, 1);

            // With DUP_UPDATE, A's existing row is changed in place, so the row count stays the
            // same. merge set A's height to 168.0 and smoking to 1, so the file's values (168.2,
            // smoking 2, no count) show that the update happened.
            register(uc, clsDBSaveThread.DUP_UPDATE);

            Assert.Equal(kenshin + 1, count(KENSHIN));
            DataRow a = kenshinRow(A);
            Assert.Equal(168.2m, a["身長"]);
            Assert.Equal(2, monshinRow(a)["喫煙"]);
            Assert.Equal(DBNull.Value, monshinRow(a)["喫煙数"]);
            Assert.False(uc.IsSaveError);
        }

        [Fact]
        public void FKAC163が無ければFKAC131とFKAC167から横並びにする()
        {
            // Only FKAC131 and FKAC167 are copied, so FKAC163 is absent.
            ucWrite uc = merge("FKAC131", "FKAC167");

            Assert.False(clsFunc.isReadFKAC163());
            string[] columns = clsDataAccess.getColumnInfo("mm60_登録_FKAC167").Rows.Cast<DataRow>().Select(r => r["COLUMN_NAME"].ToString()).ToArray();
            Assert.Contains("身長", columns);
            Assert.Contains("ＨＬ赤血球数", columns);
            assertCount(uc, 1, 1, 1);
            DataRow b = shown(uc, B);
            Assert.Equal(250, Convert.ToDouble(b["身長"]));
            Assert.Equal(138, Convert.ToDouble(b["収縮期血圧"]));

            // 医師の氏名の XMLデータ型 が ST でなく、HbA1c の設定が無くても横並びにできる
            clsDataBase.getInstance().doSqlExec("update [mm50_m検査項目コード] set [XMLデータ型] = 'CO' where [項目コード] = '9N516000000000049'");
            try
            {
                // The edit runs after import and before the side-by-side build, so the HbA1c
                // settings are already gone when the data is arranged.
                uc = merge(() => clsDataBase.getInstance().doSqlExec("delete from [mm60_登録_FKAC167_設定] where [項目コード] in ('3D045000001999902', '3D046000001999902')"), "FKAC131", "FKAC167");
                assertCount(uc, 1, 1, 1);
            }
            finally
            {
                clsDataBase.getInstance().doSqlExec("update [mm50_m検査項目コード] set [XMLデータ型] = 'ST' where [項目コード] = '9N516000000000049'");
            }
        }

        [Fact]
        public void 新規と重複の判定方法で選り分けが変わる()
        {
            ucWrite uc = merge();
            var 番号 = new Dictionary<string, string> { { "[被保険者証番号]", "[個人_被保険者証等番号]" } };

            // 団体の個人識別キー
            Assert.Equal(new[] { "[個人_保険者番号]", "[個人_被保険者証等記号]", "[個人_被保険者証等番号]" }, uc.getDuplicateDic().Values);

            // 個人識別項目のチェック
            Assert.Equal(clsConst.ERR_MSG_SELECT_DUPLICATE, uc.checkDuplicateSetting(Duplicate.KojinInfo, new Dictionary<string, string> { { "[氏名カナ]", "" } }));
            Assert.Equal(clsConst.ERR_MSG_NO_SELECT_DUPLICATE, uc.checkDuplicateSetting(Duplicate.KojinInfo, new Dictionary<string, string>()));
            Assert.Equal(clsConst.ERR_MSG_KOJIN_DUPLICATE, uc.checkDuplicateSetting(Duplicate.KojinInfo, new Dictionary<string, string> { { "[被保険者証番号]", "[個人_被保険者証等番号]" }, { "[個人番号]", "[個人_被保険者証等番号]" } }));
            Assert.Equal(clsConst.ERR_MSG_DUPLICATE, uc.checkDuplicateSetting(Duplicate.KojinInfo, new Dictionary<string, string> { { "[被保険者証番号]", "[個人_分類１]" } }));
            Assert.Equal("", uc.checkDuplicateSetting(Duplicate.KojinInfo, 番号));

            // 氏名と生年月日なら、被保険者証番号の無い C も照合できる
            var 氏名 = new Dictionary<string, string> { { "[氏名カナ]", "[個人_名前カナ]" }, { "[生年月日]", "[個人_生年月日]" } };
            Assert.Equal("", uc.checkDuplicateSetting(Duplicate.KojinInfo, 氏名));
            // Saving stores the mode, checked through clsFunc.getDuplicateProperty, and re-sorts
            // the rows. C has a name and a birth date, so it moves from unknown to new (2, 1, 0).
            uc.doDuplicateSave(Duplicate.KojinInfo, 氏名);
            waitEnd(uc);
            Assert.Equal(Duplicate.KojinInfo, clsFunc.getDuplicateProperty());
            Assert.Equal(氏名, uc.getDuplicateDic());
            assertCount(uc, 2, 1, 0);

            // 個人番号: 個人番号の無い C は不明
            uc.doDuplicateSave(Duplicate.KojinNo, new Dictionary<string, string>());
            waitEnd(uc);
            Assert.Equal(new Dictionary<string, string> { { "[個人番号]", "[個人番号]" } }, uc.getDuplicateDic());
            Assert.Equal(1, uc.CountDic["不明"]);
        }

        [Fact]
        public void 割り当てのチェックと保存した割り当てが健診_備考に登録される()
        {
            ucWrite uc = merge();
            // Builds an assignment where 行政区名称 is always 個人_分類１ and the other three targets vary.
            Func<string, string, string, Dictionary<string, string>> wariate = (kaisou, metabo, chiku) => new Dictionary<string, string> {
                { "判定結果階層化", kaisou }, { "判定結果メタボ", metabo }, { "行政区名称", "個人_分類１" }, { "地区名称", chiku } };

            // A blank 階層化 target is rejected, and so is one column used for two results.
            Assert.Equal(clsConst.ERR_MSG_WARIATE_NO_SET, uc.checkWariate(wariate("", "健診_備考１３", "個人_分類２")));
            Assert.Equal(clsConst.ERR_MSG_WARIATE_DUPLICATE, uc.checkWariate(wariate("健診_備考１３", "健診_備考１３", "個人_分類２")));
            Assert.Equal("", uc.checkWariate(wariate("健診_備考５", "健診_備考１３", "個人_分類３")));
            // 新規と重複で使っている項目は割り当てられない
            Properties.Settings.Default.SettingMode = (int)Duplicate.KojinInfo;
            Properties.Settings.Default.SettingData = new StringCollection { "[被保険者証番号],[個人_分類３]" };
            Assert.Equal(clsConst.ERR_MSG_DUPLICATE, uc.checkWariate(wariate("健診_備考５", "健診_備考１３", "個人_分類３")));
            Properties.Settings.Default.Reset();

            // 階層化 goes to 備考５ and メタボ to 備考１３, so after registration B's 備考１２ is left empty.
            uc.doWariateSave(wariate("健診_備考５", "健診_備考１３", "個人_分類２"));
            waitEnd(uc);
            register(uc, clsDBSaveThread.DUP_INSERT);

            DataRow k = kenshinRow(B);
            Assert.Equal("動機付け支援", k["健診_備考５"]);
            Assert.Equal(DBNull.Value, k["健診_備考１２"]);
            Assert.Equal("予備群該当", k["健診_備考１３"]);

            // After a reset, the first mapping row points at 健診_備考１２ again.
            uc.doWariateReset();
            waitEnd(uc);
            Assert.Equal("健診_備考１２", clsDataAccess.getCsvSettingMapData().Rows[0]["マルチマーカー"]);
        }

        [Fact]
        public void 登録を中断するとマルチマーカーのテーブルは変わらない()
        {
            ucWrite uc = merge();
            int kenshin = count(KENSHIN);
            int monshin = count(MONSHIN);

            // Cancel is called right after the register starts. waitEnd then waits for the thread
            // to stop, and the counts and tables must be unchanged.
            uc.doRegister(clsDBSaveThread.DUP_INSERT);
            uc.doCancel();
            waitEnd(uc);

            Assert.Equal(kenshin, count(KENSHIN));
            Assert.Equal(monshin, count(MONSHIN));
            Assert.False(uc.IsSaveError);
            assertCount(uc, 1, 1, 1);
        }

        [Fact]
        public void 表示中の横並びをCSVに出力する()
        {
            ucWrite uc = merge();
            // The CSV is written into the copied examples folder.
            string path = Path.Combine(uc.OutputFolder, "横並び.csv");

            uc.doOutputCsv(path);

            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            // One header line plus one line per shown row. The order is duplicate, new, unknown,
            // so lines[2] is B.
            Assert.Equal(uc.YokonarabiData.Rows.Count + 1, lines.Length);
            Assert.Equal(uc.YokonarabiData.Columns.Cast<DataColumn>().Select(c => c.ColumnName), lines[0].Split(','));
            Assert.Contains("佐藤　花子", lines[2]);
            Assert.Contains("2018/06/20", lines[2]);
        }

        #region 共通

        /// <summary>
        /// マルチマーカーを例の状態（A だけ）に戻し、作業テーブルを初期化して例のファイルを取り込み、書き込み画面で横並びにする
        /// </summary>
        private static ucWrite merge(params string[] patterns)
        {
            return merge(null, patterns);
        }

        /// <summary>
        /// 取り込みの後、横並びの前に edit を行う
        /// </summary>
        private static ucWrite merge(Action edit, params string[] patterns)
        {
            // Deletes the monshin rows before the kenshin rows because the subquery finds them
            // through kenshin. Then it sets known values on A that the update test later checks
            // against.
            string sql = @"
                delete from {monshin} where 問診_健診データ番号 in (select 健診_健診データ番号 from {kenshin} where 個人_整理用番号２ <> '{a}');
                delete from {kenshin} where 個人_整理用番号２ <> '{a}';
                update {kenshin} set 身長 = 168.0 where 個人_整理用番号２ = '{a}';
                update {monshin} set 喫煙 = 1, 喫煙数 = 1 where 問診_健診データ番号 in (select 健診_健診データ番号 from {kenshin} where 個人_整理用番号２ = '{a}');";
            clsDataBase.getInstance().doSqlExec(sql.Replace("{kenshin}", KENSHIN).Replace("{monshin}", MONSHIN).Replace("{a}", A));

            // The object returned by resetDb is disposed at once; only the reset itself is needed.
            TestEnv.resetDb().Dispose();
            string folder = TestEnv.copyExamples(patterns);
            import(folder);
            edit?.Invoke();

            ucWrite uc = new ucWrite();
            uc.mmActive団体 = mm団体.getInstance(1);
            uc.OutputFolder = folder;
            // Builds the side-by-side data in the background; waitEnd blocks until it finishes.
            uc.createYoboData();
            waitEnd(uc);
            return uc;
        }

        /// <summary>
        /// フォルダのファイルを clsCsvSaveThread で取り込む（ucRead と同じ）
        /// </summary>
        private static void import(string folder)
        {
            // Every data type starts with an empty reader list, so each key exists before files
            // are added.
            Dictionary<string, List<clsCsvFileReader>> dic = clsFunc.getDataTypes().ToDictionary(t => t, t => new List<clsCsvFileReader>());
            foreach (FileInfo file in clsFunc.getFileInfos(folder))
            {
                clsCsvFileReader reader = new clsCsvFileReader(file);
                dic[clsFunc.getDataType(reader.FileType)].Add(reader);
            }
            clsCsvSaveThread th = new clsCsvSaveThread();
            th.Folder = folder;
            th.SaveDataDic = dic;
            th.doRun();
        }

        private static void register(ucWrite uc, string kbn)
        {
            uc.doRegister(kbn);
            waitEnd(uc);
        }

        private static void waitEnd(ucWrite uc)
        {
            // Fails the test if waitFor reports that IsRunning did not clear.
            Assert.True(TestEnv.waitFor(() => !uc.IsRunning));
        }

        private static void assertCount(ucWrite uc, int insert, int update, int unknown)
        {
            // Order is new, duplicate, unknown, matching the parameters.
            Assert.Equal(new object[] { insert, update, unknown }, new[] { uc.CountDic["新規"], uc.CountDic["重複"], uc.CountDic["不明"] });
        }

        private static DataRow shown(ucWrite uc, string no)
        {
            // Single fails the test unless exactly one shown row has the number.
            return uc.YokonarabiData.Rows.Cast<DataRow>().Single(r => r["個人_整理用番号２"].ToString() == no);
        }

        private static DataRow kenshinRow(string no)
        {
            return TestEnv.query(string.Format("select * from {0} where 個人_整理用番号２ = '{1}'", KENSHIN, no)).Rows.Cast<DataRow>().Single();
        }

        private static DataRow monshinRow(DataRow kenshin)
        {
            // The monshin row is linked to kenshin through 健診データ番号.
            return TestEnv.query(string.Format("select * from {0} where 問診_健診データ番号 = {1}", MONSHIN, kenshin["健診_健診データ番号"])).Rows.Cast<DataRow>().Single();
        }

        private static int count(string table)
        {
            return mm40Database.sqlCInt(TestEnv.query("select count(*) from " + table).Rows[0][0]);
        }

        #endregion
    }
}
