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
    /// </summary>
    public class ucWriteTests
    {
        const string KENSHIN = "mm40_d001_健診";
        const string MONSHIN = "mm40_d001_問診";

        [Fact]
        public void 横並びで新規重複不明を数え最大値を超えた値を補正する()
        {
            ucWrite uc = merge();

            Assert.Equal(1, uc.CountDic["新規"]);
            Assert.Equal(1, uc.CountDic["重複"]);
            Assert.Equal(1, uc.CountDic["不明"]);
            Assert.Equal(3, uc.YokonarabiData.Rows.Count);

            Assert.True(File.Exists(uc.ConvertLogPath));
            Assert.Contains("最大値を超えました", File.ReadAllText(uc.ConvertLogPath));
            // TODO: 補正した値
        }

        [Fact]
        public void 新規は健診と問診に行を足し重複は既存の行を更新する()
        {
            ucWrite uc = merge();
            int kenshin = count(KENSHIN);
            int monshin = count(MONSHIN);

            register(uc, clsDBSaveThread.DUP_INSERT);

            Assert.Equal(kenshin + 1, count(KENSHIN));
            Assert.Equal(monshin + 1, count(MONSHIN));
            // TODO: 値
            // 登録した人は重複に選り分け直される
            Assert.Equal(0, uc.CountDic["新規"]);
            Assert.Equal(2, uc.CountDic["重複"]);

            register(uc, clsDBSaveThread.DUP_UPDATE);

            Assert.Equal(kenshin + 1, count(KENSHIN));
            // TODO: 既存の行の更新
        }

        #region 共通

        /// <summary>
        /// 作業テーブルを初期化して例のファイルを取り込み、書き込み画面で横並びにする
        /// </summary>
        private static ucWrite merge(params string[] patterns)
        {
            TestEnv.resetDb().Dispose();
            string folder = TestEnv.copyExamples(patterns);
            import(folder);

            ucWrite uc = new ucWrite();
            uc.mmActive団体 = mm団体.getInstance(1);
            uc.OutputFolder = folder;
            uc.createYoboData();
            waitEnd(uc);
            return uc;
        }

        /// <summary>
        /// フォルダのファイルを clsCsvSaveThread で取り込む（ucRead と同じ）
        /// </summary>
        private static void import(string folder)
        {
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
            Assert.True(TestEnv.waitFor(() => !uc.IsRunning));
        }

        private static int count(string table)
        {
            return mm40Database.sqlCInt(TestEnv.query("select count(*) from " + table).Rows[0][0]);
        }

        #endregion
    }
}
