/*
 * Counts, for one fiscal year, the examinees in a group's common data and how many of them have a
 * matching row in the group's guidance table. mm集計結果 pairs a title with a SQL condition.
 */
using System;
using System.Linq;
using Norrevo.Multimarker.Utils.mm50filter;
using System.Data;
using mm50simple;
using Norrevo.Multimarker.Utils.Logging;


namespace mm60PlgSv連合会取り込み
{
class mmEngカウント
 {
        internal mm団体 mmActive団体;

        internal DateTime mm健診年度 = new DateTime();

        internal int mm指導者 = 0;

        internal mm名前付き条件 mm保健指導レベル {get; set;}

        internal string mmSql絞込み = "1=1";

        internal mmEngカウント()
        {
        }



        /// <summary>
        /// Placeholders are filled by plain text replacement; mmSql絞込み goes in unchanged, and its
        /// default "1=1" keeps every row. count(ho.[ID]) counts only joined rows: five examinees,
        /// two with guidance rows, give 5 and 2.
        /// </summary>
        internal DataTable do集計()
        {

            var sql = @"
select
 {sql分類}
from
 {table_共通} mm
left outer join
 {table_保健指導} ho
on
 ho.[健診ID] = mm.[健診_健診データ番号]
where
 [年度] = {yy}
 and ({sql絞込み})
";
            sql = sql.Replace("{table_共通}", this.mmActive団体.Tables.sql共通);
            sql = sql.Replace("{table_保健指導}", this.mmActive団体.Tables保健指導.sql保健指導);
            sql = sql.Replace("{yy}", this.mm健診年度.Year.ToString());
            sql = sql.Replace("{sql絞込み}", this.mmSql絞込み);
            sql = sql.Replace("{sql分類}", "count(*) as [健診受診者], count(ho.[ID]) as [保健指導対象者]");

            return mm40Database.doSqlQuery(sql);

        }


    internal class mm集計結果
    {
        internal mm名前付き条件 集計条件;

        internal mm集計結果(string title, string sql)
        {
            集計条件 = new mm名前付き条件();
            集計条件.Title = title;
            集計条件.Sql = sql;

        }

        internal int getCount()
        {
            return 0;
        }

        internal int Count
        {
            get;
            set;
        }

    }
}
}
