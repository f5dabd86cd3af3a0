/*
 * Exercises FormMain in five ways: opening it from a host form through doShow, the work tables and
 * SQL functions its initial processing creates, mmEngカウント counting under a filter, the private
 * isNext rule for moving on, and doAllReset removing everything. Every test works on the same
 * database, so most of them start from TestEnv.resetDb.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using mm50simple;
using Norrevo.Multimarker.Utils;
using Xunit;

namespace mm60PlgSv連合会取り込み.Tests
{
    /// <summary>
    /// FormMain: ホストからの起動、初期処理、[次へ]の可否、[初期に戻す]
    /// </summary>
    public class FormMainTests
    {
        /// <summary>
        /// These are the work tables that initial processing is expected to create and doAllReset
        /// to drop, and both tests below check this same list.
        /// </summary>
        static readonly string[] WORK_TABLES = { "mm60_登録_FKAC131", "mm60_登録_FKAC163", "mm60_登録_FKAC164", "mm60_登録_TKAB051", "mm60_登録_TKAB061", "mm60_登録_ログ読み込み", "mm60_登録_設定ファイル", "mm60_登録_設定割当", "mm60_登録_健診結果_v", "mm60_登録_FKAC167_設定" };

        [Fact]
        public void ホストから開くとタイトル説明バージョン団体名を表示する()
        {
            TestEnv.resetDb().Dispose();
            using (Form host = new Form())
            {
                host.Show();
                mmPluginParameter pa = new mmPluginParameter { 親フォーム = host, 団体 = mm団体.getInstance(1), 健診年度 = new DateTime(2018, 4, 1) };
                new mmPlugin().doShow(pa);

                // doShow does not return the form, so it is looked up among the open forms, and
                // Single fails if any other FormMain is also open.
                FormMain frm = Application.OpenForms.OfType<FormMain>().Single();
                Assert.Equal("連合会取り込み", frm.Text);
                Assert.Equal(frm.Text, frm.Controls.Find("labelタイトル", true)[0].Text);
                Assert.Contains("FKAC131", frm.Controls.Find("label説明", true)[0].Text);
                Assert.Equal("Ver 1.0.0.0", frm.Controls.Find("labelVersion", true)[0].Text);
                Assert.Equal(pa.団体.名称, frm.Controls.Find("label団体", true)[0].Text);
                Assert.False(string.IsNullOrEmpty(pa.団体.名称));
                frm.Dispose();
            }
        }

        [Fact]
        public void 初期処理で作業テーブルと関数を作る()
        {
            TestEnv.resetDb().Dispose();

            foreach (string table in WORK_TABLES)
            {
                Assert.True(clsDataAccess.existsTable(table), table);
            }
            Assert.True(clsDataAccess.existsProcedure("mm和暦変換"));
            Assert.True(clsDataAccess.existsProcedure("mmゼロ埋め"));
            // Each call turns an era code plus a yymmdd-style number into a date. For example,
            // ('4', 300401) gives 2018-04-01, while ('5', 10601) and ('R', 10601) both give
            // 2019-06-01.
            DataTable dt = TestEnv.query("select dbo.mm和暦変換('4', 300401), dbo.mm和暦変換('5', 10601), dbo.mm和暦変換('R', 10601)");
            Assert.Equal(new DateTime(2018, 4, 1), (DateTime)dt.Rows[0][0]);
            // 令和
            Assert.Equal(new DateTime(2019, 6, 1), (DateTime)dt.Rows[0][1]);
            Assert.Equal(new DateTime(2019, 6, 1), (DateTime)dt.Rows[0][2]);
        }

        [Fact]
        public void 集計は絞込みの条件で数える()
        {
            mmEngカウント eng = new mmEngカウント();
            eng.mmActive団体 = mm団体.getInstance(1);
            eng.mm健診年度 = new DateTime(2018, 4, 1);
            // The unfiltered number of 健診受診者 for group 1 in fiscal 2018 is the baseline.
            int all = Convert.ToInt32(eng.do集計().Rows[0]["健診受診者"]);

            // 例の A（2018年度）を除く
            eng.mmSql絞込み = "mm.[個人_整理用番号２] <> '1390000001'";
            // Excluding one person number must lower the count by exactly one, so the example data
            // must hold that person once in fiscal 2018.
            Assert.Equal(all - 1, Convert.ToInt32(eng.do集計().Rows[0]["健診受診者"]));
        }

        [Fact]
        public void 次へはエラーか未取り込みかFKAC131とFKAC163またはFKAC167が無いと進めない()
        {
            using (FormMain frm = TestEnv.resetDb())
            {
                // isNext is private, so it is reached through reflection and invoked on the form
                // built by resetDb.
                MethodInfo isNext = typeof(FormMain).GetMethod("isNext", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<bool> next = () => (bool)isNext.Invoke(frm, null);

                // Each addSetting inserts one file record with the given state. In these tests,
                // state 1 means imported, 5 means an error and 0 means not yet imported.
                addSetting("FKAC131_1", "FKAC131", 1);
                Assert.False(next());
                addSetting("FKAC163_1", "FKAC163", 5);
                Assert.True(clsFunc.existsError(5));
                Assert.False(next());   // エラーの FKAC163 は数えない
                // A FKAC167 record in state 1 is accepted in place of FKAC163, so together with
                // FKAC131 it is enough to move on.
                addSetting("FKAC167_1", "FKAC167", 1);
                Assert.True(next());
                Assert.False(clsFunc.existsError(0));
                // existsError(0) turns true once a state-0 record exists, so a file that has not
                // been imported is reported the same way as an error.
                addSetting("TKAB051_1", "TKAB051", 0);
                Assert.True(clsFunc.existsError(0));
            }
        }

        [Fact]
        public void 初期に戻すと作業テーブルと関数を削除する()
        {
            using (FormMain frm = TestEnv.resetDb())
            {
                // The form is disposed when the using block ends, before the tables and functions
                // are checked for removal.
                frm.doAllReset();
            }

            foreach (string table in WORK_TABLES)
            {
                Assert.False(clsDataAccess.existsTable(table), table);
            }
            Assert.False(clsDataAccess.existsProcedure("mm和暦変換"));
            Assert.False(clsDataAccess.existsProcedure("mmゼロ埋め"));
        }

        /// <summary>
        /// The insert is built by string formatting, and fileKey doubles as the file name under
        /// /tmp, while 保険者番号 and 件数 are fixed values.
        /// </summary>
        private static void addSetting(string fileKey, string dataType, int status)
        {
            clsDataBase.getInstance().doSqlExec(string.Format(
                "insert into [mm60_登録_設定ファイル] ([fileKey], [ファイル名], [状態], [保険者番号], [作成日時], [件数], [データ種別], [読み込み日]) values ('{0}', '/tmp/{0}.csv', {2}, 1234567, GETDATE(), 1, '{1}', GETDATE())",
                fileKey, dataType, status));
        }
    }
}
