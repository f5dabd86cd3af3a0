/*
 * Shared helpers for the tests: finding the example folder, resetting the database through
 * FormMain, copying example CSVs into a fresh temporary folder, pumping UI messages until a
 * condition holds, and querying through clsDataBase. Parallel runs are turned off for the whole
 * assembly because every test uses the same database tables.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mm60PlgSv連合会取り込み.Tests
{
    /// <summary>
    /// テスト共通: 作業テーブルの初期化、例のファイルの複写、画面処理の待ち合わせ
    /// </summary>
    internal static class TestEnv
    {
        /// <summary>リポジトリの example フォルダ</summary>
        internal static string ExampleFolder
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // The loop climbs one directory at a time until one contains example. If none is
                // found up to the root, GetDirectoryName returns null and Path.Combine throws.
                while (!Directory.Exists(Path.Combine(dir, "example")))
                {
                    // BaseDirectory ends with a separator, and trimming it makes GetDirectoryName
                    // return the parent instead of the same directory.
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                }
                return Path.Combine(dir, "example");
            }
        }

        /// <summary>
        /// 作業テーブルを[初期に戻す]で削除し、FormMain の初期処理で作り直します
        /// </summary>
        internal static FormMain resetDb()
        {
            // A throwaway form exists only so doAllReset can drop the work tables. The new form
            // returned afterwards recreates them, and the caller owns it and must dispose it.
            using (FormMain old = new FormMain())
            {
                old.doAllReset();
            }
            return new FormMain();
        }

        /// <summary>
        /// example フォルダの、名前に patterns のどれかを含む CSV を新しい一時フォルダへ複写します
        /// </summary>
        internal static string copyExamples(params string[] patterns)
        {
            // A folder named by a new GUID keeps each call separate, so tests can rewrite their
            // copies without changing the examples.
            string folder = Path.Combine(Path.GetTempPath(), "mm60test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(ExampleFolder, "*.csv"))
            {
                string name = Path.GetFileName(file);
                // With no patterns every CSV is copied. Otherwise a file is copied when its name
                // contains any one of the patterns.
                if (patterns.Length == 0 || Array.Exists(patterns, p => name.Contains(p)))
                {
                    File.Copy(file, Path.Combine(folder, name));
                }
            }
            return folder;
        }

        /// <summary>
        /// 画面のメッセージを処理しながら、条件が満たされるまで待ちます
        /// </summary>
        internal static bool waitFor(Func<bool> condition, int timeoutMs = 120000)
        {
            // The default timeout is two minutes, and on expiry the method returns false instead
            // of throwing, so callers assert on the result.
            DateTime limit = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > limit)
                {
                    return false;
                }
                // DoEvents lets the UI thread handle pending messages so work that reports through
                // the form can finish, and the 20 ms sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        internal static DataTable query(string sql)
        {
            return clsDataBase.getInstance().doSqlQuery(sql);
        }
    }
}
