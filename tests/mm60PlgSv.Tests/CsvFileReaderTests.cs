/*
 * Checks clsCsvFileReader against a copied FKAC163 example file: its header, its title row and its
 * footer. It also checks that clsFunc turns full-width digits into half-width, drops leading zeros
 * and compares insurer numbers as numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace mm60PlgSv連合会取り込み.Tests
{
    /// <summary>
    /// 連合会ファイルの読み込み（ヘッダ・タイトル・フッタ）と保険者番号・個人番号の変換
    /// </summary>
    public class CsvFileReaderTests
    {
        [Fact]
        public void 連合会ファイルのヘッダとタイトルとフッタを読む()
        {
            // The call rebuilds the work tables, and the returned form is disposed at once because
            // only that side effect is needed here.
            TestEnv.resetDb().Dispose();
            // copyExamples makes a fresh folder, and the test takes the first CSV in it, so the
            // example folder must hold at least one file whose name contains FKAC163.
            string file = Directory.GetFiles(TestEnv.copyExamples("FKAC163"))[0];

            clsCsvFileReader reader = new clsCsvFileReader(new FileInfo(file));

            Assert.False(reader.isError(), reader.ErrorMessage);
            Assert.Equal("FKAC163", reader.Header.DataType);
            Assert.Equal(new DateTime(2018, 8, 20, 10, 30, 0), reader.Header.CreateDate);
            Assert.Equal(48, reader.Footer.LineSize);
            Assert.Equal("FKAC163_1", reader.FileKey);
            // 重なるタイトルは全角の番号付き、受診券発行保険者は健診実施保険者に読み替える
            Assert.Contains("受診券整理番号２", reader.Header.Titles);
            Assert.Contains("利用券整理番号２", reader.Header.Titles);
            Assert.Contains("健診実施保険者", reader.Header.Titles);
            // The set has the same count as the array only if no title is left duplicated after
            // the renumbering.
            Assert.Equal(reader.Header.Titles.Length, new HashSet<string>(reader.Header.Titles).Count);

            // readHeader is called before nextData, and nextData then yields the first data row as
            // a dictionary keyed by title.
            reader.readHeader();
            Dictionary<string, string> first = reader.nextData();
            Assert.Equal("100001", first["個人番号"]);
            Assert.Equal("9N001000000000001", first["検査項目コード"]);
            reader.close();
        }

        [Fact]
        public void 全角を半角にして先頭の0を除き保険者番号を数で比べる()
        {
            Assert.Equal("100001", clsFunc.getHankakuZeroTrim("０００１００００１"));
            Assert.Equal("139998", clsFunc.getHankakuZeroTrim("00139998"));
            // Full-width input padded with zeros gives the same number as the half-width form, so
            // comparison ignores both width and padding.
            Assert.Equal(clsFunc.getHokenjaNo("139998"), clsFunc.getHokenjaNo("００１３９９９８"));
            // Text with no digits gives 0 instead of throwing.
            Assert.Equal(0, clsFunc.getHokenjaNo("保険者"));
        }
    }
}
