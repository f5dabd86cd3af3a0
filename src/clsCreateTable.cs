/*
 * Builds, as plain strings, the SQL Server statements that create the import's work tables, one
 * view and two scalar functions. No method here opens a connection or runs anything, so a caller
 * has to execute each string. Every method is static and reads no shared state, so the strings can
 * be fetched in any order. Execution order still matters: the view selects from the FKAC163 and
 * FKAC164 tables, so those must exist first. Each table string is a column list whose last entry
 * ends in a comma, followed by a fragment that closes the list, and running any string twice fails
 * because the object already exists.
 */
using System.Linq;

namespace mm60PlgSv連合会取り込み
{
    /// <summary>
    /// mm60PlgSv連合会取込のためのテーブル作成用クラス
    /// </summary>
    class clsCreateTable
    {
        /// <summary>
        /// FKAC131「特定健康診査・後期高齢者の質問票」テーブル作成用SQLを取得する
        /// </summary>
        /// <returns>FKAC131「特定健康診査・後期高齢者の質問票」テーブル作成用SQL</returns>
        public static string getFKAC131TableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_FKAC131](
                    [保険者番号]        int,
                    [ファイル通番]      int,
                    [レコード通番]      int,
                    [保険者名]          nvarchar(30),
                    [実施年月日自元号]  varchar(1),
                    [実施年月日自]      int,
                    [実施年月日至元号]  varchar(1),
                    [実施年月日至]      int,
                    [被保険者証記号]    nvarchar(20),
                    [被保険者証番号]    nvarchar(20),
                    [個人番号]          varchar(20),
                    [データ管理番号１]  bigint,
                    [氏名カナ]          nvarchar(100),
                    [被保険者名漢字]    nvarchar(50),
                    [通称名使用フラグ]  int,
                    [通称名カナ]        nvarchar(40),
                    [通称名漢字]        nvarchar(40),
                    [性別]              int,
                    [性別名称]          nvarchar(1),
                    [生年月日元号]      varchar(1),
                    [生年月日]          int,
                    [年齢]              int,
                    [行政区コード]      varchar(10),
                    [行政区名称]        nvarchar(20),
                    [地区統計用コード]  varchar(10),
                    [地区名称]          nvarchar(20),
                    [郵便番号]          varchar(8),
                    [電話番号]          varchar(20),
                    [詳細健診有無区分]  int,
                    [詳細健診実施区分]  nvarchar(1),
                    [受診勧奨判定区分]  int,
                    [受診勧奨対象者]    nvarchar(1),
                    [判定結果Ａ]        varchar(1),
                    [判定結果Ｂ]        varchar(1),
                    [服薬１]            int,
                    [服薬２]            int,
                    [服薬３]            int,
                    [服薬有無]          nvarchar(1),
                    [受診日元号]        varchar(1),
                    [受診日]            int,
                    [健診機関番号]      bigint,
                    [広域連合番号]      int,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]             int
                ) ON [PRIMARY]
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Joins the column list, whose last entry ends in a comma, to a fragment that starts
            // with [dummy] int, so that trailing comma is legal. A column added to the first
            // literal must also end with a comma. The final += only adds whitespace and changes
            // nothing in the SQL. Every column of mm60_登録_FKAC131 is nullable and no key or index
            // is created, so duplicate rows are accepted. Dates are held as an era code in
            // varchar(1) beside an int, for example 実施年月日自元号 'R' with 実施年月日自 50401, a shape that
            // fits the two parameters of mm和暦変換 from getWarekiChangeSql.
            return ret;
        }
        /// <summary>
        /// FKAC163「生活習慣に関するデータ（受診券単位）」テーブル作成用SQLを取得する
        /// </summary>
        /// <returns>FKAC163「生活習慣に関するデータ（受診券単位）」テーブル作成用SQL</returns>
        public static string getFKAC163TableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_FKAC163](
                    [保険者番号]              int,
                    [広域連合番号]            int,
                    [被保険者証記号]          nvarchar(20),
                    [被保険者証番号]          nvarchar(20),
                    [生年月日元号]            varchar(1),
                    [生年月日]                varchar(8),
                    [性別]                    int,
                    [個人番号]                varchar(20),
                    [データ管理番号１]        bigint,
                    [受診券整理番号]          bigint,
                    [健診実施年月日]          varchar(8),
                    [健診機関コード]          varchar(10),
                    [ＣＤＡセクションコード]  varchar(5),
                    [検査項目コード]          varchar(17),
                    [実施未実施区分コード]    varchar(1),
                    [測定不可能区分コード]    varchar(1),
                    [一連検査グループコード]  varchar(17),
                    [結果情報タイプ]          varchar(2),
                    [検査結果コード]          varchar(2),
                    [実施理由・所見]          nvarchar(128),
                    [測定値]                  numeric(10, 3),
                    [検査法コード]            varchar(10),
                    [基準下限値]              numeric(10, 3),
                    [基準上限値]              numeric(10, 3),
                    [結果解釈コード]          varchar(1),
                    [食後経過時間]            int,
                    [判断医師氏名]            nvarchar(32),
                    [健診実施保険者]          int,
                    [受診券整理番号２]        bigint,
                    [利用券発行保険者]        int,
                    [利用券整理番号２]        bigint,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]                   int
                 )
                CREATE NONCLUSTERED INDEX [mm60_登録_FKAC163_index] ON [mm60_登録_FKAC163]
                (
                    [データ管理番号１],
                    [健診実施年月日],
                    [検査項目コード]
                )WITH (STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = OFF) ON [PRIMARY]
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Creates mm60_登録_FKAC163 and, in the same string, a nonclustered index on データ管理番号１,
            // 健診実施年月日 and 検査項目コード. The index statement follows the closing parenthesis of CREATE
            // TABLE, so the table must be built first and the index name must not already exist.
            // 健診実施年月日 is varchar(8), which the view from getKenshinKKViewSql casts to datetime, so
            // values are expected as digit strings such as '20230401'. 測定値 and the two reference
            // limits are numeric(10, 3), with at most seven digits before the point: 1234567.891
            // fits, and 12345678 is rejected with an overflow error on insert.
            return ret;
        }
        /// <summary>
        /// FKAC164「生活習慣に関するデータ（健診実施ごと）」テーブル作成用SQLを取得する
        /// </summary>
        /// <returns>FKAC164「生活習慣に関するデータ（健診実施ごと）」テーブル作成用SQL</returns>
        public static string getFKAC164TableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_FKAC164](
                    [保険者番号]              int,
                    [広域連合番号]            int,
                    [被保険者証記号]          nvarchar(20),
                    [被保険者証番号]          nvarchar(20),
                    [生年月日元号]            varchar(1),
                    [生年月日]                varchar(8),
                    [性別]                    int,
                    [個人番号]                varchar(20),
                    [データ管理番号１]        bigint,
                    [受診券整理番号]          bigint,
                    [健診実施年月日]          varchar(8),
                    [健診機関コード]          varchar(10),
                    [ＣＤＡセクションコード]  varchar(5),
                    [検査項目コード]          varchar(17),
                    [実施未実施区分コード]    varchar(1),
                    [測定不可能区分コード]    varchar(1),
                    [一連検査グループコード]  varchar(17),
                    [結果情報タイプ]          varchar(2),
                    [検査結果コード]          varchar(2),
                    [実施理由・所見]          nvarchar(128),
                    [測定値]                  numeric(10, 3),
                    [検査法コード]            varchar(10),
                    [基準下限値]              numeric(10, 3),
                    [基準上限値]              numeric(10, 3),
                    [結果解釈コード]          varchar(1),
                    [食後経過時間]            int,
                    [判断医師氏名]            nvarchar(32),
                    [健診実施保険者]          int,
                    [受診券整理番号２]        bigint,
                    [利用券発行保険者]        int,
                    [利用券整理番号２]        bigint,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]                   int
                 )
                CREATE NONCLUSTERED INDEX [mm60_登録_FKAC164_index] ON [mm60_登録_FKAC164]
                (
                    [データ管理番号１],
                    [健診実施年月日],
                    [検査項目コード]
                )WITH (STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = OFF) ON [PRIMARY]
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Matches getFKAC163TableSql column for column; only the table and index names differ.
            // The view from getKenshinKKViewSql reads the same eight columns from both tables
            // through UNION ALL, so a type change made here also belongs in FKAC163. The view
            // keeps only rows whose 実施未実施区分コード equals 0. That column is varchar(1) compared with
            // the integer 0, so SQL Server converts it to int, and a value such as 'A' makes the
            // view query fail with a conversion error instead of being skipped. 測定不可能区分コード is
            // compared with 0 in the same way, and 結果情報タイプ chooses which value column the view
            // returns.
            return ret;
        }
        /// <summary>
        /// TKAB051「受診券情報」テーブル作成用SQLを取得する
        /// </summary>
        /// <returns>TKAB051「受診券情報」テーブル作成用SQL</returns>
        public static string getTKAB051TableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_TKAB051](
                    [保険者番号]                      int           NOT NULL ,
                    [ファイル通番]                    int           NOT NULL ,
                    [レコード通番]                    int           NOT NULL ,
                    [郵便番号]                        varchar(8)    NOT NULL ,
                    [住所外字フラグ]                  varchar(1)    NOT NULL ,
                    [住所１]                          nvarchar(100) NOT NULL ,
                    [住所２]                          nvarchar(50)           ,
                    [受診者氏名カナ]                  nvarchar(100)          ,
                    [被保険者名漢字]                  nvarchar(50)           ,
                    [被保険者名漢字外字フラグ]        int           NOT NULL ,
                    [通称名使用フラグ]                int           NOT NULL ,
                    [通称名カナ]                      nvarchar(40)           ,
                    [通称名漢字]                      nvarchar(40)           ,
                    [通称名漢字外字フラグ]            int           NOT NULL ,
                    [被保険者証記号]                  nvarchar(20)           ,
                    [被保険者証番号]                  nvarchar(20)  NOT NULL ,
                    [個人番号]                        varchar(20)   NOT NULL ,
                    [データ管理番号１]                bigint        NOT NULL ,
                    [備考１]                          nvarchar(40)           ,
                    [備考２]                          nvarchar(40)           ,
                    [交付西暦年]                      int           NOT NULL ,
                    [交付年月日コード]                int           NOT NULL ,
                    [交付年月日元号]                  nvarchar(2)   NOT NULL ,
                    [交付年月日]                      int           NOT NULL ,
                    [受診券整理番号]                  bigint        NOT NULL ,
                    [性別]                            int           NOT NULL ,
                    [性別名称]                        nvarchar(1)   NOT NULL ,
                    [生年月日西暦年]                  int           NOT NULL ,
                    [生年月日コード]                  int           NOT NULL ,
                    [生年月日元号]                    nvarchar(2)   NOT NULL ,
                    [生年月日]                        int           NOT NULL ,
                    [年齢]                            int           NOT NULL ,
                    [有効期限西暦年]                  int           NOT NULL ,
                    [有効期限コード]                  int           NOT NULL ,
                    [有効期限元号]                    nvarchar(2)   NOT NULL ,
                    [有効期限]                        int           NOT NULL ,
                    [基本項目個別負担区分]            int           NOT NULL ,
                    [基本項目個別負担額]              int           NOT NULL ,
                    [基本項目個別同時実施額]          int           NOT NULL ,
                    [基本項目個別負担率]              int           NOT NULL ,
                    [基本項目集団負担区分]            int           NOT NULL ,
                    [基本項目集団負担額]              int           NOT NULL ,
                    [基本項目集団同時実施額]          int           NOT NULL ,
                    [基本項目集団負担率]              int           NOT NULL ,
                    [貧血個別負担区分]                int           NOT NULL ,
                    [貧血個別負担額]                  int           NOT NULL ,
                    [貧血個別同時実施額]              int           NOT NULL ,
                    [貧血個別負担率]                  int           NOT NULL ,
                    [貧血集団負担区分]                int           NOT NULL ,
                    [貧血集団負担額]                  int           NOT NULL ,
                    [貧血集団同時実施額]              int           NOT NULL ,
                    [貧血集団負担率]                  int           NOT NULL ,
                    [心電図個別負担区分]              int           NOT NULL ,
                    [心電図個別負担額]                int           NOT NULL ,
                    [心電図個別同時実施額]            int           NOT NULL ,
                    [心電図個別負担率]                int           NOT NULL ,
                    [心電図集団負担区分]              int           NOT NULL ,
                    [心電図集団負担額]                int           NOT NULL ,
                    [心電図集団同時実施額]            int           NOT NULL ,
                    [心電図集団負担率]                int           NOT NULL ,
                    [眼底個別負担区分]                int           NOT NULL ,
                    [眼底個別負担額]                  int           NOT NULL ,
                    [眼底個別負担率]                  int           NOT NULL ,
                    [眼底集団負担区分]                int           NOT NULL ,
                    [眼底集団負担額]                  int           NOT NULL ,
                    [眼底集団負担率]                  int           NOT NULL ,
                    [生活機能チェック個別負担区分]    int           NOT NULL ,
                    [生活機能チェック個別負担額]      int           NOT NULL ,
                    [生活機能チェック個別負担率]      int           NOT NULL ,
                    [生活機能チェック集団負担区分]    int           NOT NULL ,
                    [生活機能チェック集団負担額]      int           NOT NULL ,
                    [生活機能チェック集団負担率]      int           NOT NULL ,
                    [生活機能検査個別負担区分]        int           NOT NULL ,
                    [生活機能検査個別負担額]          int           NOT NULL ,
                    [生活機能検査個別負担率]          int           NOT NULL ,
                    [生活機能検査集団負担区分]        int           NOT NULL ,
                    [生活機能検査集団負担額]          int           NOT NULL ,
                    [生活機能検査集団負担率]          int           NOT NULL ,
                    [追加項目個別負担区分]            int           NOT NULL ,
                    [追加項目個別負担額]              int           NOT NULL ,
                    [追加項目個別負担率]              int           NOT NULL ,
                    [追加項目集団負担区分]            int           NOT NULL ,
                    [追加項目集団負担額]              int           NOT NULL ,
                    [追加項目集団負担率]              int           NOT NULL ,
                    [人間ドック個別負担区分]          int           NOT NULL ,
                    [人間ドック個別負担額]            int           NOT NULL ,
                    [人間ドック個別負担率]            int           NOT NULL ,
                    [人間ドック個別上限額]  int           NOT NULL ,
                    [人間ドック集団負担区分]          int           NOT NULL ,
                    [人間ドック集団負担額]            int           NOT NULL ,
                    [人間ドック集団負担率]            int           NOT NULL ,
                    [人間ドック集団上限額]  int           NOT NULL ,
                    [公印区分]                        nvarchar(4)            ,
                    [保険者所在地]                    nvarchar(40)  NOT NULL ,
                    [住所漢字外字フラグ]              int           NOT NULL ,
                    [保険者電話番号]                  varchar(15)            ,
                    [保険者名称]                      nvarchar(30)  NOT NULL ,
                    [保険者名漢字外字フラグ]          int           NOT NULL ,
                    [契約とりまとめ機関名]            nvarchar(29)           ,
                    [支払代行機関番号]                bigint        NOT NULL ,
                    [支払代行機関名]                  nvarchar(20)  NOT NULL ,
                    [裁量区分]                        int           NOT NULL ,
                    [広域連合番号]                    int                    ,
                    [市町村名]                        nvarchar(30)           ,
                    [再発行事由]                      int           NOT NULL ,
                    [国保組合区分]                    int           NOT NULL ,
                    [集合契約参加都道府県]            nvarchar(64)           ,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]                           int
                )
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Creates mm60_登録_TKAB051, whose column list is repeated exactly in getTKAB061TableSql
            // with only the table name changed. Unlike the FKAC tables, most columns are NOT NULL
            // with no default, so an INSERT must supply every one of them or it fails. The
            // nullable ones are the second address line, the kana and kanji name columns, 被保険者証記号,
            // both remarks, 公印区分, the phone number, 契約とりまとめ機関名, 広域連合番号, 市町村名 and 集合契約参加都道府県. Each
            // of the three dates is held four ways: for example 交付西暦年, 交付年月日コード, 交付年月日元号 in
            // nvarchar(2), and 交付年月日. No key or index is created.
            return ret;
        }
        /// <summary>
        /// TKAB061「側受診券情報」テーブル作成用SQLを取得する
        /// </summary>
        /// <returns>TKAB061「側受診券情報」テーブル作成用SQL</returns>
        public static string getTKAB061TableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_TKAB061](
                    [保険者番号]                      int           NOT NULL ,
                    [ファイル通番]                    int           NOT NULL ,
                    [レコード通番]                    int           NOT NULL ,
                    [郵便番号]                        varchar(8)    NOT NULL ,
                    [住所外字フラグ]                  varchar(1)    NOT NULL ,
                    [住所１]                          nvarchar(100) NOT NULL ,
                    [住所２]                          nvarchar(50)           ,
                    [受診者氏名カナ]                  nvarchar(100)          ,
                    [被保険者名漢字]                  nvarchar(50)           ,
                    [被保険者名漢字外字フラグ]        int           NOT NULL ,
                    [通称名使用フラグ]                int           NOT NULL ,
                    [通称名カナ]                      nvarchar(40)           ,
                    [通称名漢字]                      nvarchar(40)           ,
                    [通称名漢字外字フラグ]            int           NOT NULL ,
                    [被保険者証記号]                  nvarchar(20)           ,
                    [被保険者証番号]                  nvarchar(20)  NOT NULL ,
                    [個人番号]                        varchar(20)   NOT NULL ,
                    [データ管理番号１]                bigint        NOT NULL ,
                    [備考１]                          nvarchar(40)           ,
                    [備考２]                          nvarchar(40)           ,
                    [交付西暦年]                      int           NOT NULL ,
                    [交付年月日コード]                int           NOT NULL ,
                    [交付年月日元号]                  nvarchar(2)   NOT NULL ,
                    [交付年月日]                      int           NOT NULL ,
                    [受診券整理番号]                  bigint        NOT NULL ,
                    [性別]                            int           NOT NULL ,
                    [性別名称]                        nvarchar(1)   NOT NULL ,
                    [生年月日西暦年]                  int           NOT NULL ,
                    [生年月日コード]                  int           NOT NULL ,
                    [生年月日元号]                    nvarchar(2)   NOT NULL ,
                    [生年月日]                        int           NOT NULL ,
                    [年齢]                            int           NOT NULL ,
                    [有効期限西暦年]                  int           NOT NULL ,
                    [有効期限コード]                  int           NOT NULL ,
                    [有効期限元号]                    nvarchar(2)   NOT NULL ,
                    [有効期限]                        int           NOT NULL ,
                    [基本項目個別負担区分]            int           NOT NULL ,
                    [基本項目個別負担額]              int           NOT NULL ,
                    [基本項目個別同時実施額]          int           NOT NULL ,
                    [基本項目個別負担率]              int           NOT NULL ,
                    [基本項目集団負担区分]            int           NOT NULL ,
                    [基本項目集団負担額]              int           NOT NULL ,
                    [基本項目集団同時実施額]          int           NOT NULL ,
                    [基本項目集団負担率]              int           NOT NULL ,
                    [貧血個別負担区分]                int           NOT NULL ,
                    [貧血個別負担額]                  int           NOT NULL ,
                    [貧血個別同時実施額]              int           NOT NULL ,
                    [貧血個別負担率]                  int           NOT NULL ,
                    [貧血集団負担区分]                int           NOT NULL ,
                    [貧血集団負担額]                  int           NOT NULL ,
                    [貧血集団同時実施額]              int           NOT NULL ,
                    [貧血集団負担率]                  int           NOT NULL ,
                    [心電図個別負担区分]              int           NOT NULL ,
                    [心電図個別負担額]                int           NOT NULL ,
                    [心電図個別同時実施額]            int           NOT NULL ,
                    [心電図個別負担率]                int           NOT NULL ,
                    [心電図集団負担区分]              int           NOT NULL ,
                    [心電図集団負担額]                int           NOT NULL ,
                    [心電図集団同時実施額]            int           NOT NULL ,
                    [心電図集団負担率]                int           NOT NULL ,
                    [眼底個別負担区分]                int           NOT NULL ,
                    [眼底個別負担額]                  int           NOT NULL ,
                    [眼底個別負担率]                  int           NOT NULL ,
                    [眼底集団負担区分]                int           NOT NULL ,
                    [眼底集団負担額]                  int           NOT NULL ,
                    [眼底集団負担率]                  int           NOT NULL ,
                    [生活機能チェック個別負担区分]    int           NOT NULL ,
                    [生活機能チェック個別負担額]      int           NOT NULL ,
                    [生活機能チェック個別負担率]      int           NOT NULL ,
                    [生活機能チェック集団負担区分]    int           NOT NULL ,
                    [生活機能チェック集団負担額]      int           NOT NULL ,
                    [生活機能チェック集団負担率]      int           NOT NULL ,
                    [生活機能検査個別負担区分]        int           NOT NULL ,
                    [生活機能検査個別負担額]          int           NOT NULL ,
                    [生活機能検査個別負担率]          int           NOT NULL ,
                    [生活機能検査集団負担区分]        int           NOT NULL ,
                    [生活機能検査集団負担額]          int           NOT NULL ,
                    [生活機能検査集団負担率]          int           NOT NULL ,
                    [追加項目個別負担区分]            int           NOT NULL ,
                    [追加項目個別負担額]              int           NOT NULL ,
                    [追加項目個別負担率]              int           NOT NULL ,
                    [追加項目集団負担区分]            int           NOT NULL ,
                    [追加項目集団負担額]              int           NOT NULL ,
                    [追加項目集団負担率]              int           NOT NULL ,
                    [人間ドック個別負担区分]          int           NOT NULL ,
                    [人間ドック個別負担額]            int           NOT NULL ,
                    [人間ドック個別負担率]            int           NOT NULL ,
                    [人間ドック個別上限額]  int           NOT NULL ,
                    [人間ドック集団負担区分]          int           NOT NULL ,
                    [人間ドック集団負担額]            int           NOT NULL ,
                    [人間ドック集団負担率]            int           NOT NULL ,
                    [人間ドック集団上限額]  int           NOT NULL ,
                    [公印区分]                        nvarchar(4)            ,
                    [保険者所在地]                    nvarchar(40)  NOT NULL ,
                    [住所漢字外字フラグ]              int           NOT NULL ,
                    [保険者電話番号]                  varchar(15)            ,
                    [保険者名称]                      nvarchar(30)  NOT NULL ,
                    [保険者名漢字外字フラグ]          int           NOT NULL ,
                    [契約とりまとめ機関名]            nvarchar(29)           ,
                    [支払代行機関番号]                bigint        NOT NULL ,
                    [支払代行機関名]                  nvarchar(20)  NOT NULL ,
                    [裁量区分]                        int           NOT NULL ,
                    [広域連合番号]                    int                    ,
                    [市町村名]                        nvarchar(30)           ,
                    [再発行事由]                      int           NOT NULL ,
                    [国保組合区分]                    int           NOT NULL ,
                    [集合契約参加都道府県]            nvarchar(64)           ,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]                           int
                )
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Same columns as TKAB051, created under the name mm60_登録_TKAB061. The charge columns
            // come in groups per check item and per 個別 or 集団 form. Every item has 負担区分, 負担額 and
            // 負担率. Only 基本項目, 貧血 and 心電図 add 同時実施額, and only 人間ドック adds 上限額. All of them are int
            // NOT NULL, so they hold whole numbers only, and an absent value has to be written as
            // a number such as 0 rather than NULL. A column added to one of the two TKAB methods
            // is not picked up by the other.
            return ret;
        }
        /// <summary>
        /// FKAC167「検査情報（CSVのみ）」テーブル作成用SQLを取得する
        /// </summary>
        /// <returns>FKAC167「検査情報（CSVのみ）」テーブル作成用SQL</returns>
        public static string getFKAC167TableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_FKAC167](
                    [保険者番号]              int,
                    [広域連合番号]            int,
                    [被保険者証記号]          nvarchar(20),
                    [被保険者証番号]          nvarchar(20),
                    [生年月日元号]            varchar(1),
                    [生年月日]                varchar(8),
                    [性別]                    int,
                    [個人番号]                varchar(20),
                    [データ管理番号１]        bigint,
                    [受診券整理番号]          bigint,
                    [健診実施年月日]          varchar(8),
                    [健診機関コード]          varchar(10),
                    /* {variable_item} */
                    [健診実施保険者]          int,
                    [受診券整理番号２]        bigint,
                    [利用券発行保険者]        int,
                    [利用券整理番号２]        bigint,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]                   int
                 )
                CREATE NONCLUSTERED INDEX [mm60_登録_FKAC167_index] ON [mm60_登録_FKAC167]
                (
                    [データ管理番号１],
                    [健診実施年月日]
                )WITH (STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = OFF) ON [PRIMARY]
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            return ret;
        }
        /// <summary>
        /// FKAC167設定「検査情報（CSVのみ）」テーブル作成用SQLを取得する
        /// </summary>
        /// <returns>FKAC167設定「検査情報（CSVのみ）」テーブル作成用SQL</returns>
        public static string getFKAC167SettingTableSql()
        {
            // mm60_登録_FKAC167_設定 holds one row per 項目コード with an optional ＣＳＶ表示名. 項目コード is
            // varchar(17), the same width as 検査項目コード in FKAC163 and FKAC164. It is declared not
            // null because the next fragment makes it the primary key. Unlike the other table
            // methods, the statements in this string are separated by semicolons.
            string ret = @"
                CREATE TABLE [mm60_登録_FKAC167_設定](
                    [項目コード]   varchar(17)  not null,
                    [ＣＳＶ表示名] varchar(100)         ,
               ";
            // Closes the column list after [dummy], then makes 項目コード the clustered primary key, so
            // each code is unique and rows are stored in code order. It also adds a nonclustered
            // index on ＣＳＶ表示名, which is not unique and may therefore hold repeated names or many
            // NULLs. The seed INSERTs follow the CREATE statements in the same string and so
            // depend on the table existing. A repeated 項目コード among them would raise a primary key
            // violation. Rows seeded with NULL in ＣＳＶ表示名 have a code but no display name.
            ret += @"
                [dummy]        int
                 CONSTRAINT [PK_mm60_登録_FKAC167_設定] PRIMARY KEY CLUSTERED 
                (
                    [項目コード]
                )ON [PRIMARY]) ON [PRIMARY];
                CREATE NONCLUSTERED INDEX [mm60_登録_FKAC167_設定_index] ON [mm60_登録_FKAC167_設定]
                (
                    [ＣＳＶ表示名]
                );

                -- 初期投入データ
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('1A010000000190111', '尿蛋白');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('1A020000000190111', '尿糖');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('1A030000000199901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('1A100000000190111', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('1A105160700166211', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('1A105160800166249', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('1B030000001599811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A010000001930101', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A020000001930101', '赤血球数');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A020161001930149', '貧血検査');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A030000001930101', '血色素量');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A040000001930102', 'ヘマトクリット値');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A050000001930101', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A060000001930101', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A070000001930101', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('2A080000001930101', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3A010000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3A015000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3A016000002327102', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3B035000002399901', 'GOT（ＡＳＴ）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3B045000002399901', 'GPT（ＡＬＴ）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3B070000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3B090000002399901', 'γ-GT(γ-GTP)');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3B339000002399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3C015000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3C020000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3D010000001999901', '空腹時血糖（電位差法）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3D010129901999901', '随時血糖（電位差法）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3D045000001999902', 'ＨｂＡ１ｃ（JDS値）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3D046000001999902', 'ＨｂＡ１ｃ（NGSP値）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3F015000002399901', '中性脂肪（トリグリセリド）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3F050000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3F070000002399901', 'ＨＤＬコレステロール');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3F077000002399901', 'ＬＤＬコレステロール');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('3J010000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5C070000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5C095000002399901', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5D305000002399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5E071000002399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5F016141002399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5F360145002399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5F360149502399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5F360149702399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5F360150002399811', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5H010000001999911', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('5H020000001999911', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('6A010160706170411', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('6A010160806170449', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('6A205000006171711', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('6A205165606171711', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('7A010000006143311', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('7A021165008543311', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('7A021165108543311', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('7A022000008543311', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9A110160700000011', '心電図');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9A110160800000049', '心電図２');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9A110161000000049', '心電図３');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9A755000000000001', '収縮期血圧');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9A765000000000001', '拡張期血圧');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9C310000000000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9C320000000000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9C330000000000002', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9C380000000000002', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9D100160900000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9D100163100000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9D100163200000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9D100163500000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9D100163600000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9D100164000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E100160900000049', '眼底検査２');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E100161000000049', '眼底検査３');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E100166000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E100166100000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E100166200000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E100166300000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E105162100000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E105162200000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E160162100000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E160162200000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E160162500000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9E160162600000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9F130160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9F130160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9F140160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9F140160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N001000000000001', '身長');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N006000000000001', '体重');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N011000000000001', 'ＢＭＩ');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N016160100000001', '腹囲');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N021000000000001', '内臓脂肪面積');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N026000000000002', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N051000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N056000000000011', '既往歴');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N056160400000049', '既往歴２');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N061000000000011', '自覚症状');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N061160800000049', '自覚症状２');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N066000000000011', '他覚症状');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N066160800000049', '他覚症状２');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N071000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N076000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N081000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N086000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N091000000000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N121000000000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N141000000000011', '採血時間（食後）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N201000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N206160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N206160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N211161100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N211161200000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N216000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N221160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N221160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N226161100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N226161200000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N251000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N251160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N251160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N251161100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N251161200000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N256160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N256160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N256161100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N256161200000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N261160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N261160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N261161100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N261161200000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N266160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N266160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N271160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N271160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N276160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N276160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N281160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N281160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N291160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N291160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N296160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N296160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N401000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N406000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N411000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N416000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N501000000000011', 'メタボリックシンドローム判定');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N506000000000011', '保健指導レベル');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N511000000000049', '医師の診断（判定）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N516000000000049', '健康診断を実施した医師の氏名');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N521000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N526000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N531000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N536000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N541000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N546000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N551000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N556000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N561000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N566000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N571000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N576000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N581161300000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N581161400000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N586000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N591161300000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N591161400000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N596000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N601161300000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N601161400000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N606000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N611161300000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N611161400000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N616000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N621161300000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N621161400000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N626000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N631161300000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N631161400000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N636000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N641000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N646000000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N701000000000011', '服薬１（血圧）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N701167000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N701167100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N702167200000049', '服薬確認者（血圧）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N706000000000011', '服薬２（血糖）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N706167000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N706167100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N707167200000049', '服薬確認者（血糖）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N711000000000011', '服薬３（脂質）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N711167000000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N711167100000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N712167200000049', '服薬確認者（脂質）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N716000000000011', '既往歴１（脳血管）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N721000000000011', '既往歴２（心血管）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N726000000000011', '既往歴３（腎不全・人工透析）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N731000000000011', '貧血');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N736000000000011', '喫煙');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N741000000000011', '２０歳からの体重変化');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N746000000000011', '３０分以上の運動習慣');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N751000000000011', '歩行又は身体活動');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N756000000000011', '歩行速度');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N761000000000011', '1年間の体重変化');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N766000000000011', '食べ方1（早食い等）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N771000000000011', '食べ方２（就寝前）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N776000000000011', '食べ方３（夜食/間食）');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N781000000000011', '食習慣');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N786000000000011', '飲酒');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N791000000000011', '飲酒量');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N796000000000011', '睡眠');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N801000000000011', '生活習慣の改善');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N806000000000011', '保健指導の希望');
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N811000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N816000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N821000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N826000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N831000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N836000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N841000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N846000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N851000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N856000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N861000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N866000000000001', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N871000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N876000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N881000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N886000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N891000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N896000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N901000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N906000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N911000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N916000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N921000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N926000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9N931000000000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9Z770160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9Z770160800000049', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9Z771160700000011', NULL);
                INSERT INTO [mm60_登録_FKAC167_設定] ([項目コード], [ＣＳＶ表示名]) VALUES ('9Z771160800000049', NULL);
            ";
            // Returns one string holding the CREATE TABLE, the index and every seed INSERT, so the
            // seed rows are only written when the table is created through this method. Running it
            // again fails because the table and its index already exist. A new code is added as
            // another INSERT line inside the second literal. Its value must fit varchar(17), since
            // a longer string is rejected with a truncation error under the default ANSI_WARNINGS
            // setting. A quote inside a display name would have to be doubled, because the values
            // are written straight into the SQL text.
            return ret;
        }
        /// <summary>
        /// mm60PlgSv連合会取込のためのログテーブル作成用SQLを取得する
        /// </summary>
        /// <returns>mm60PlgSv連合会取込のためのログテーブル作成用SQL</returns>
        public static string getLogTableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_ログ読み込み](
                    [id]         int identity NOT NULL ,
                    [fileKey]    nvarchar(10)          ,
                    [連番]       int                   ,
                    [行番号]     int                   ,
                    [列番号]     int                   ,
                    [列名]       varchar(50)           ,
                    [サイズ]     int                   ,
                    [ログ]       nvarchar(500)         ,
                    [補足]       nvarchar(500)         ,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [SYS_DUMMY]  int
                )
                CREATE NONCLUSTERED INDEX [mm60_登録_ログ読み込み_index] ON [mm60_登録_ログ読み込み]
                (
                    [fileKey],
                    [連番]
                )WITH (STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = OFF) ON [PRIMARY]
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Creates mm60_登録_ログ読み込み. Its id is an identity column that SQL Server fills on
            // insert, so INSERTs leave it out unless IDENTITY_INSERT is turned on. id is not a
            // primary key, and no unique constraint blocks duplicate log rows. The nonclustered
            // index on fileKey then 連番 supports lookups that filter on fileKey alone or on fileKey
            // with 連番. A filter on 連番 alone cannot seek on it. fileKey is nvarchar(10), the same
            // type as fileKey in mm60_登録_設定ファイル. The closing column here is named SYS_DUMMY
            // instead of dummy.
            return ret;
        }
        /// <summary>
        /// mm60PlgSv連合会取込のための設定ファイルテーブル作成用SQLを取得する
        /// </summary>
        /// <returns>mm60PlgSv連合会取込のための設定ファイルテーブル作成用SQL</returns>
        public static string getSettingTableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_設定ファイル](
                    [fileKey]     nvarchar(10),
                    [ファイル名]  nvarchar(256),
                    [状態]        int,
                    [保険者番号]  bigint,
                    [作成日時]    datetime,
                    [件数]        int,
                    [データ種別]  varchar(20),
                    [読み込み日]  datetime,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]       int
                )
                CREATE UNIQUE INDEX [UQ_mm60_登録_設定ファイル] ON [mm60_登録_設定ファイル]
                (
                    [fileKey]
                )WITH (STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = OFF) ON [PRIMARY]
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Creates mm60_登録_設定ファイル and a unique index on fileKey, so two rows with the same
            // fileKey are rejected. fileKey is nullable, and a SQL Server unique index treats
            // NULLs as equal, so at most one row may have a NULL fileKey. 保険者番号 is bigint here
            // while the import tables use int, so a value carried from this table into them must
            // stay within int's maximum of 2147483647. 作成日時 and 読み込み日 are datetime with no
            // default, so they stay NULL unless an INSERT supplies them.
            return ret;
        }
        /// <summary>
        /// mm60PlgSv連合会取込のための設定CSV割当作成用SQLを取得する
        /// </summary>
        /// <returns>mm60PlgSv連合会取込のための設定CSV割当作成用SQL</returns>
        public static string getSettingMapTableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_設定割当](
                    [no]      int                   ,
                    [列名]    nvarchar(50) NOT NULL ,
                    [割当列]  varchar(20)           ,
                    [推奨列]  varchar(20)           ,
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                [dummy]   int
                 CONSTRAINT [PK_mm60_登録_設定割当] PRIMARY KEY CLUSTERED 
                (
                    [列名]
                )WITH (PAD_INDEX  = OFF, IGNORE_DUP_KEY = OFF) ON [PRIMARY]
                ) ON [PRIMARY];

                -- 初期投入データ
                INSERT INTO [mm60_登録_設定割当] ([no], [列名], [割当列], [推奨列]) VALUES (1, '判定結果階層化', '健診_備考１２', '健診_備考１２');
                INSERT INTO [mm60_登録_設定割当] ([no], [列名], [割当列], [推奨列]) VALUES (2, '判定結果メタボ', '健診_備考１３', '健診_備考１３');
                INSERT INTO [mm60_登録_設定割当] ([no], [列名], [割当列], [推奨列]) VALUES (3, '行政区名称',     '個人_分類１',   '個人_分類１'  );
                INSERT INTO [mm60_登録_設定割当] ([no], [列名], [割当列], [推奨列]) VALUES (4, '地区名称',       '個人_分類２',   '個人_分類２'  );
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            // Creates mm60_登録_設定割当 with 列名 as the clustered primary key and seeds four rows in the
            // same string. 列名 is nvarchar(50) NOT NULL, so each name appears once, and a seed row
            // repeating a name fails with a key violation. Each seed row puts the same value in
            // 割当列 and 推奨列, for example '個人_分類１' for 行政区名称. The two columns start equal and differ
            // only if one is later updated. The four 列名 values are all column names of
            // mm60_登録_横並び. [no] is a nullable int with no uniqueness, so it orders rows only when
            // a query sorts by it.
            return ret;
        }
        /// <summary>
        /// mm60PlgSv連合会取込のための横並びテーブル作成用SQLを取得する
        /// </summary>
        /// <returns>mm60PlgSv連合会取込のための横並びテーブル作成用SQL</returns>
        public static string getYokonarabiTableSql()
        {
            //CREATE TABLEの()内 - start---------------------------------------------------
            string ret = @"
                CREATE TABLE [mm60_登録_横並び](
                    [保険者番号]        int,
                    [保険者名]          nvarchar(30),
                    [被保険者証記号]    nvarchar(20),
                    [被保険者証番号]    nvarchar(20),
                    [個人番号]          varchar(20),
                    [データ管理番号１]  bigint,
                    [氏名カナ]          nvarchar(40),
                    [被保険者名漢字]    nvarchar(40),
                    [性別]              int,
                    [生年月日]          datetime,
                    [年齢]              int,
                    [行政区名称]        nvarchar(20),
                    [地区名称]          nvarchar(20),
                    [郵便番号]          varchar(8),
                    [電話番号]          varchar(15),
                    [住所]              nvarchar(256),
                    [判定結果メタボ]    nvarchar(10),
                    [判定結果階層化]    nvarchar(10),
                    [健診実施年月日]    datetime,
                    [健診機関番号]      bigint,
                    [受診券整理番号]    varchar(11),
                    [利用券整理番号]    varchar(11),
               ";
            //CREATE TABLEの()内 - end-----------------------------------------------------

            //CREATE TABLEのオプション - start---------------------------------------------
            ret += @"
                /* {variable_item} */
                [新規重複]          nvarchar(2),
                [終端]              int
                 CONSTRAINT [PK_mm60_登録_横並び] PRIMARY KEY CLUSTERED 
                (
                    [保険者番号], [データ管理番号１], [健診実施年月日]
                )WITH (PAD_INDEX  = OFF, IGNORE_DUP_KEY = OFF) ON [PRIMARY]
                ) ON [PRIMARY];
            ";
            //CREATE TABLEのオプション - end-----------------------------------------------

            ret += @"
            ";
            return ret;
        }
        /// <summary>
        /// mm60PlgSv連合会取込のための健診結果ビュー作成用SQLを取得する
        /// </summary>
        /// <returns>mm60PlgSv連合会取込のための健診結果ビュー作成用SQL</returns>
        public static string getKenshinKKViewSql()
        {
            // The view stacks the rows of FKAC163 and FKAC164 whose 実施未実施区分コード is 0, and UNION ALL
            // keeps rows that appear in both tables. v is NULL when 測定不可能区分コード is 0. Otherwise
            // 結果情報タイプ picks the source: 'PQ' gives 測定値 cast to varchar (length 30 when none is
            // given), so 12.500 becomes '12.500'. 'CO' or 'CD' gives 検査結果コード, 'ST' gives 実施理由・所見,
            // and any other type gives NULL. dt casts the varchar(8) date, so '20230401' becomes
            // 2023-04-01, and a malformed date fails the query. CREATE VIEW must be alone in its
            // batch, and both tables must already exist.
            return @"
                create view mm60_登録_健診結果_v 
                as
                select
                 データ管理番号１,
                 cast(健診実施年月日 as datetime) dt,
                 検査項目コード,結果情報タイプ,
                 case 
                  when [測定不可能区分コード] = 0 then NULL
                  when [結果情報タイプ] = 'PQ' then cast(測定値 as varchar)
                  when [結果情報タイプ] in ('CO', 'CD') then cast([検査結果コード] as varchar)
                  when [結果情報タイプ] = 'ST' then [実施理由・所見]
                  else NULL 
                 end v
                from (
                 select データ管理番号１,健診実施年月日,検査項目コード,測定不可能区分コード,結果情報タイプ,測定値,検査結果コード,[実施理由・所見] from mm60_登録_FKAC163 where 実施未実施区分コード = 0
                 union all
                 select データ管理番号１,健診実施年月日,検査項目コード,測定不可能区分コード,結果情報タイプ,測定値,検査結果コード,[実施理由・所見] from mm60_登録_FKAC164 where 実施未実施区分コード = 0
                ) t0
            ";
        }
        /// <summary>
        /// mm60PlgSv連合会取込のための和暦変換関数を作るSQLを取得する
        /// </summary>
        /// <returns>mm60PlgSv連合会取込のための和暦変換関数を作るSQL</returns>
        public static string getWarekiChangeSql()
        {
            // mm和暦変換 turns an era code and a number into a datetime, reading the last six digits
            // of the number as yymmdd, since % 100 drops any higher digits. @wareki is varchar
            // with no length, which for a parameter means one character, so only the first
            // character of the argument is compared. Trace for 'R' and 50401: @d = 1, @m = 4, @y =
            // 5, then 5 + 2018 = 2023, and '2023/4/1' is cast. Each letter shares its offset with
            // one digit, so '5' acts like 'R'. An unlisted code leaves @y NULL, which makes the
            // result NULL. Day 32 raises a conversion error. CREATE FUNCTION must be alone in its
            // batch.
            return @"
                create function mm和暦変換(@wareki varchar, @rzdate int)
                returns datetime
                as
                begin
                 declare @g int;
                 declare @y int;
                 declare @m int;
                 declare @d int;

                 set @d = @rzdate % 100;
                 set @m = (@rzdate / 100) % 100;
                 set @y = (@rzdate / 10000) % 100;
                 set @y = case 
                 when @wareki = 'R' then @y + 2018
                 when @wareki = 'H' then @y + 1988
                 when @wareki = 'S' then @y + 1925
                 when @wareki = 'T' then @y + 1911 
                 when @wareki = 'M' then @y + 1867 
                 when @wareki = '5' then @y + 2018
                 when @wareki = '4' then @y + 1988
                 when @wareki = '3' then @y + 1925 
                 when @wareki = '2' then @y + 1911 
                 when @wareki = '1' then @y + 1867 
                 end  
                 return cast(
                     cast(@y as varchar)
                  + '/' + cast(@m as varchar)
                  + '/' + cast(@d as varchar) as datetime)
                end
            ";
        }
        /// <summary>
        /// mm60PlgSv連合会取込のためのゼロ埋め関数を作るSQLを取得する
        /// </summary>
        /// <returns>mm60PlgSv連合会取込のためのゼロ埋め関数を作るSQL</returns>
        public static string getZeroPaddingSql()
        {
            // mmゼロ埋め left-pads @str with '0' up to @n characters: '123' with 5 becomes '00123',
            // while '123456' with 5 is returned unchanged and never cut. LEN ignores trailing
            // spaces, so '12 ' with 5 counts as length 2, gets three zeros and gives '00012 '. A
            // NULL @str makes the comparison unknown, so the ELSE branch returns NULL. An @n of
            // zero or less also falls to ELSE. Input longer than 256 characters is cut to fit the
            // varchar(256) parameter before any padding. Like mm和暦変換, it must be created in a
            // batch of its own.
            return @"
                create function mmゼロ埋め(@str varchar(256), @n int) returns varchar(256)
                as
                begin
                return case 
                  when len(@str) < @n then REPLICATE('0', @n - len(@str)) + @str
                  else @str
                 end;
                end
            ";
        }
    }
}
