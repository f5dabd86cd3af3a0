/*
 * Drives ucRead through its public methods against copies of the example files. The tests cover
 * listing a folder and importing it in the background, recording each file as state 1, 4 or 5,
 * writing an error list, and requiring a clear after deleted files or a folder change. They also
 * cover cancelling midway and clearing one data type. The helpers at the end read the grid, the
 * record table and the log table, and rewrite Shift_JIS files to plant errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace mm60PlgSv連合会取り込み.Tests
{
    /// <summary>
    /// ucRead: フォルダの一覧、取り込み、エラー、削除・フォルダ変更、中断、クリア
    /// </summary>
    public class ucReadTests
    {
        /// <summary>
        /// The example files are Shift_JIS, so they are read and rewritten with that encoding to
        /// keep the Japanese text intact.
        /// </summary>
        static readonly Encoding SJIS = Encoding.GetEncoding("Shift_JIS");

        [Fact]
        public void フォルダの一覧を取り込むと作業テーブルに状態1で入る()
        {
            string folder = TestEnv.copyExamples("FKAC131", "FKAC163", "FKAC164", "TKAB051", "TKAB061");
            string[] files = Directory.GetFiles(folder, "*.csv");
            using (FormMain frm = TestEnv.resetDb())
            {
                ucRead uc = getUcRead(frm);

                // doReadFolder returns null when no clear is needed. A later test shows it returns
                // the earlier folder when a clear is required.
                Assert.Null(uc.doReadFolder(folder));
                Assert.Equal(files.Length, grid(uc).Rows.Count);
                Assert.All(rows(uc), r => Assert.Equal("未取り込み", r.Cells["colStatusName"].Value));

                import(uc);

                DataTable setting = settings();
                Assert.Equal(files.Length, setting.Rows.Count);
                // Every listed file must end up with one record in state 1.
                Assert.All(setting.Rows.Cast<DataRow>(), r => Assert.Equal(1, Convert.ToInt32(r["状態"])));
                // No rows in the load log means no row failed validation.
                Assert.Equal(0, count("mm60_登録_ログ読み込み"));
                foreach (string dataType in new[] { "FKAC131", "FKAC163", "FKAC164", "TKAB051", "TKAB061" })
                {
                    // The expected row count for a type is the sum of the footer counts of its
                    // files. For example, two FKAC131 files with footers 48 and 10 must give 58
                    // rows. Requiring a positive sum keeps the check from passing on empty data.
                    int expected = files.Where(f => Path.GetFileName(f).Contains(dataType)).Sum(f => footer(f));
                    Assert.True(expected > 0, dataType);
                    Assert.Equal(expected, count(clsFunc.getDataTypeTable(dataType)));
                }
                Assert.All(rows(uc), r => Assert.Equal("取り込み済", r.Cells["colStatusName"].Value));
                Assert.Contains("取り込み処理が完了しました", label(uc, "lblMessage"));
                Assert.False(clsFunc.existsError(0));
            }
        }

        [Fact]
        public void 検証に通らない行とフッタ件数の不一致は状態5でログとエラー一覧に残る()
        {
            string folder = TestEnv.copyExamples("FKAC131", "TKAB051", "FKAC163");
            string fkac131 = Directory.GetFiles(folder, "*FKAC131*.csv")[0];
            string tkab051 = Directory.GetFiles(folder, "*TKAB051*.csv")[0];
            string fkac163 = Directory.GetFiles(folder, "*FKAC163*.csv")[0];
            // FKAC131 の1行目の保険者番号（int）を文字に、TKAB051 のフッタ件数を1つ多く、FKAC163 の1行目を検査項目コードの前で切る
            rewrite(fkac131, lines => { string[] f = lines[2].Split(','); f[0] = "ABC"; lines[2] = string.Join(",", f); });
            // footer reads the last nonempty line, so this makes the declared count one more than
            // the real number of rows.
            rewrite(tkab051, lines => lines[lines.Count - 1] = (footer(tkab051) + 1).ToString());
            // In these files index 0 is the header, 1 the titles and 2 the first data row. Keeping
            // only 13 fields of that row drops 検査項目コード and every field after it.
            rewrite(fkac163, lines => lines[2] = string.Join(",", lines[2].Split(',').Take(13)));

            using (FormMain frm = TestEnv.resetDb())
            {
                ucRead uc = getUcRead(frm);
                uc.doReadFolder(folder);
                import(uc);

                DataRow r131 = settingOf(fkac131);
                DataRow r051 = settingOf(tkab051);
                Assert.Equal(5, Convert.ToInt32(r131["状態"]));
                Assert.Equal(5, Convert.ToInt32(r051["状態"]));
                // Only the bad row is left out of the FKAC131 table, which holds one row fewer
                // than the footer, while the file's record is still set to state 5.
                Assert.Equal(footer(fkac131) - 1, count("mm60_登録_FKAC131"));
                Assert.Contains(clsConst.ERR_MSG_CSV_FIELD_TYPE, logs(r131["fileKey"].ToString()));
                Assert.Contains(clsConst.ERR_MSG_CSV_DATA_COUNT, logs(r051["fileKey"].ToString()));
                DataRow r163 = settingOf(fkac163);
                Assert.Equal(5, Convert.ToInt32(r163["状態"]));
                // logs removes repeated messages, so a one-element array means every log row for
                // this file carries ERR_MSG_CSV_NO_FIELD.
                Assert.Equal(new[] { clsConst.ERR_MSG_CSV_NO_FIELD }, logs(r163["fileKey"].ToString()));

                DataGridViewRow row = rows(uc).Single(r => r.Cells["colFileName"].Value.Equals(Path.GetFileName(fkac131)));
                Assert.Equal("エラー", row.Cells["colStatusName"].Value);
                // The error count is shown as text in the grid, so it is compared with the string
                // "1".
                Assert.Equal("1", row.Cells["colErrCnt"].Value);

                string outFolder = Path.Combine(folder, "out");
                Directory.CreateDirectory(outFolder);
                // The list is written as error_ plus the fileKey plus .csv in the given folder, in
                // UTF-8, and it includes the value ABC that failed the check.
                string csv = uc.doOutputErrorList(r131["fileKey"].ToString(), outFolder);
                Assert.Equal(Path.Combine(outFolder, "error_" + r131["fileKey"] + ".csv"), csv);
                string text = File.ReadAllText(csv, Encoding.UTF8);
                Assert.Contains(clsConst.ERR_MSG_CSV_FIELD_TYPE, text);
                Assert.Contains("ABC", text);

                // selectErrorRow(5) is expected to move the current cell to a row whose status
                // shows エラー.
                uc.selectErrorRow(5);
                Assert.True(grid(uc).Rows[grid(uc).CurrentCell.RowIndex].Cells["colStatusName"].Value.Equals("エラー"));
            }
        }

        [Fact]
        public void ファイル名とヘッダが食い違うファイルは状態4で記録され取り込まない()
        {
            string folder = TestEnv.copyExamples("FKAC131", "FKAC163");
            string file = Directory.GetFiles(folder, "*FKAC163*.csv")[0];
            // 名前を「_」で4つに分けられない（データ種別の無い）ファイルが2つ
            string[] badNames = { Path.Combine(folder, "00139998_FKAC131_20181001.csv"), Path.Combine(folder, "00139998_FKAC163_20181001.csv") };
            // The FKAC131 file is renamed and a copy of FKAC163 is made, both with names that do
            // not split into four parts. The original FKAC163 then gets a wrong insurer number in
            // the first field of its header.
            File.Move(Directory.GetFiles(folder, "*FKAC131*.csv")[0], badNames[0]);
            File.Copy(file, badNames[1]);
            rewrite(file, lines => { string[] f = lines[0].Split(','); f[0] = "99999999"; lines[0] = string.Join(",", f); });

            using (FormMain frm = TestEnv.resetDb())
            {
                ucRead uc = getUcRead(frm);
                uc.doReadFolder(folder);
                uc.doReadFolder(folder);   // 読み直してもログは増えない

                DataRow setting = settingOf(file);
                Assert.Equal(4, Convert.ToInt32(setting["状態"]));
                Assert.Equal(new[] { "保険者番号が一致しません" }, logs(setting["fileKey"].ToString()));
                // Three rows are listed: the two badly named files and the file whose header
                // disagrees, all shown as errors.
                Assert.Equal(3, rows(uc).Count);
                Assert.All(rows(uc), r => Assert.Equal("エラー", r.Cells["colStatusName"].Value));
                Assert.Equal("保険者番号が一致しません", rows(uc).Single(r => r.Cells["colFileName"].Value.Equals(Path.GetFileName(file))).Cells["colErrorMessage"].Value);
                Assert.True(clsFunc.existsError(4));

                import(uc);
                // Importing leaves all three files in state 4 and loads no rows from any of them.
                Assert.All(new[] { file }.Concat(badNames), f => Assert.Equal(4, Convert.ToInt32(settingOf(f)["状態"])));
                Assert.Equal(0, count("mm60_登録_FKAC131"));
                Assert.Equal(0, count("mm60_登録_FKAC163"));
            }
        }

        [Fact]
        public void 取り込み後にファイルを削除するかフォルダを変えるとクリアを求める()
        {
            string folder = TestEnv.copyExamples("FKAC131");
            string other = TestEnv.copyExamples("TKAB061");
            string[] files = Directory.GetFiles(folder, "*.csv");
            using (FormMain frm = TestEnv.resetDb())
            {
                ucRead uc = getUcRead(frm);
                uc.doReadFolder(folder);
                import(uc);
                // Reading the same folder again right after importing needs no clear.
                Assert.Null(uc.doReadFolder(folder));

                // 別のフォルダ: 取り込み済みのファイルも並ぶ
                Assert.Equal(folder, uc.doReadFolder(other));
                // The grid lists the files already imported from the first folder together with
                // the files of the new one.
                Assert.Equal(files.Length + Directory.GetFiles(other, "*.csv").Length, grid(uc).Rows.Count);

                // 削除: 記録からファイルが削除されていると並ぶ
                Array.ForEach(files, File.Delete);
                // After the imported files are deleted, reading the same folder returns it as
                // needing a clear. Only the deleted files are listed, each with
                // ERR_MSG_CSV_DELETE.
                Assert.Equal(folder, uc.doReadFolder(folder));
                Assert.Equal(files.Select(Path.GetFileName).OrderBy(n => n), rows(uc).Select(r => r.Cells["colFileName"].Value.ToString()).OrderBy(n => n));
                Assert.All(rows(uc), r => Assert.Equal(clsConst.ERR_MSG_CSV_DELETE, r.Cells["colErrorMessage"].Value));

                // [はい]: 取り込み済みデータをクリア
                uc.doClearAll();
                // After doClearAll, the emptied folder needs no clear and lists nothing, and the
                // type table and the record table are both empty.
                Assert.Null(uc.doReadFolder(folder));
                Assert.Empty(rows(uc));
                Assert.Equal(0, count("mm60_登録_FKAC131"));
                Assert.Equal(0, settings().Rows.Count);
            }
        }

        [Fact]
        public void 中断すると処理中のファイルを元に戻し再び取り込める()
        {
            string folder = TestEnv.copyExamples("FKAC131", "TKAB051");
            using (FormMain frm = TestEnv.resetDb())
            {
                ucRead uc = getUcRead(frm);
                uc.doReadFolder(folder);

                // doImport returns while the import is still running, which lets doCancel
                // interrupt it. After cancelling, no record or table row is left and every file
                // shows 未取り込み again.
                uc.doImport();
                uc.doCancel();
                Assert.True(TestEnv.waitFor(() => !uc.IsImporting));

                Assert.Equal(clsConst.MSG_PROGRESS_CANCEL, label(uc, "lblMessage"));
                Assert.Equal(0, settings().Rows.Count);
                Assert.Equal(0, count("mm60_登録_FKAC131"));
                Assert.Equal(0, count("mm60_登録_TKAB051"));
                Assert.All(rows(uc), r => Assert.Equal("未取り込み", r.Cells["colStatusName"].Value));

                import(uc);
                // A second full import after the cancel succeeds, which shows the cancel left
                // nothing behind to block it.
                Assert.All(settings().Rows.Cast<DataRow>(), r => Assert.Equal(1, Convert.ToInt32(r["状態"])));
                Assert.True(count("mm60_登録_TKAB051") > 0);
            }
        }

        [Fact]
        public void データ種別をクリアすると作業テーブルと記録とログを消す()
        {
            string folder = TestEnv.copyExamples("FKAC131", "TKAB051");
            string tkab051 = Directory.GetFiles(folder, "*TKAB051*.csv")[0];
            // Raising TKAB051's footer by one makes its import write log rows, which the clear
            // below must then remove.
            rewrite(tkab051, lines => lines[lines.Count - 1] = (footer(tkab051) + 1).ToString());
            using (FormMain frm = TestEnv.resetDb())
            {
                ucRead uc = getUcRead(frm);
                uc.doReadFolder(folder);
                import(uc);
                int cnt131 = count("mm60_登録_FKAC131");
                Assert.True(count("mm60_登録_ログ読み込み") > 0);

                // doClear removes only TKAB051's rows, records and logs, so the FKAC131 count must
                // stay as it was.
                uc.doClear("TKAB051");
                Assert.Null(uc.doReadFolder(folder));

                Assert.Equal(0, count("mm60_登録_TKAB051"));
                Assert.Equal(0, count("mm60_登録_ログ読み込み"));
                Assert.Equal(new[] { "FKAC131" }, settings().Rows.Cast<DataRow>().Select(r => r["データ種別"].ToString()));
                Assert.Equal(cnt131, count("mm60_登録_FKAC131"));
                // The TKAB051 file is listed again as not yet imported.
                Assert.Equal("未取り込み", rows(uc).Single(r => r.Cells["colDataType"].Value.Equals("TKAB051")).Cells["colStatusName"].Value);
            }
        }

        #region 補助

        private static ucRead getUcRead(FormMain frm)
        {
            // Controls.Find searches child controls recursively by name, and [0] throws if no
            // control has that name.
            return (ucRead)frm.Controls.Find("ucRead", true)[0];
        }

        private static DataGridView grid(ucRead uc)
        {
            return (DataGridView)uc.Controls.Find("dgvFile", true)[0];
        }

        private static List<DataGridViewRow> rows(ucRead uc)
        {
            return grid(uc).Rows.Cast<DataGridViewRow>().ToList();
        }

        private static string label(ucRead uc, string name)
        {
            return uc.Controls.Find(name, true)[0].Text;
        }

        /// <summary>
        /// Starts the import and pumps messages until IsImporting is false, failing the test if
        /// that takes longer than the two-minute default.
        /// </summary>
        private static void import(ucRead uc)
        {
            uc.doImport();
            Assert.True(TestEnv.waitFor(() => !uc.IsImporting));
        }

        private static DataTable settings()
        {
            return TestEnv.query("select * from [mm60_登録_設定ファイル] order by [fileKey]");
        }

        private static DataRow settingOf(string file)
        {
            // ファイル名 holds the full path, so the file is matched through FileInfo.FullName.
            return settings().Rows.Cast<DataRow>().Single(r => r["ファイル名"].ToString() == new FileInfo(file).FullName);
        }

        private static string[] logs(string fileKey)
        {
            // fileKey is pasted into the SQL text, and Distinct drops repeated messages while
            // keeping the order given by id.
            return TestEnv.query("select [ログ] from [mm60_登録_ログ読み込み] where [fileKey] = '" + fileKey + "' order by [id]")
                          .Rows.Cast<DataRow>().Select(r => r[0].ToString()).Distinct().ToArray();
        }

        private static int count(string table)
        {
            return Convert.ToInt32(TestEnv.query("select count(*) from [" + table + "]").Rows[0][0]);
        }

        /// <summary>最後の行（データ件数）</summary>
        private static int footer(string file)
        {
            // Trimming commas accepts a footer padded with empty fields: for example, "48,,,"
            // gives 48.
            return int.Parse(readLines(file).Last().Trim(','));
        }

        private static List<string> readLines(string file)
        {
            // Empty lines are dropped, so a trailing blank line is never taken as the footer, and
            // list indexes count only nonempty lines.
            return File.ReadAllLines(file, SJIS).Where(l => l.Length > 0).ToList();
        }

        /// <summary>Shift_JIS のファイルを行単位で書き換えます</summary>
        private static void rewrite(string file, Action<List<string>> edit)
        {
            List<string> lines = readLines(file);
            edit(lines);
            // Lines are joined with CRLF plus a final CRLF in Shift_JIS, and any empty lines that
            // were removed are not written back.
            File.WriteAllText(file, string.Join("\r\n", lines) + "\r\n", SJIS);
        }

        #endregion
    }
}
