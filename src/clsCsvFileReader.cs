/*
 * Reads a Shift_JIS CSV import file whose name carries an insurer number and a data type separated
 * by underscores, and keeps one row per file path in the settings table. Construction runs
 * setProperties, readDb, readHeader, close and footer parsing in that order. readHeader checks the
 * header record and the title row against fixed title lists per type. nextData then returns detail
 * rows one at a time as dictionaries keyed by title. Most problems are recorded in ErrorMessage,
 * ErrorField, ErrorColNum and ErrorValue rather than thrown, and saveSetting writes the outcome
 * back to the settings table as an insert or an update.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace mm60PlgSv連合会取り込み
{
    class clsCsvFileReader
    {
        /// <summary>
        /// Expected title row for FKAC131, compared by exact string equality with the file's second
        /// line rejoined with commas, so spacing or an extra column fails the check.
        /// </summary>
        const string FKAC131HEADER = "保険者番号,ファイル通番,レコード通番,保険者名,実施年月日自元号,実施年月日自,実施年月日至元号,実施年月日至,被保険者証記号,被保険者証番号,個人番号,データ管理番号１,氏名カナ,被保険者名漢字,通称名使用フラグ,通称名カナ,通称名漢字,性別,性別名称,生年月日元号,生年月日,年齢,行政区コード,行政区名称,地区統計用コード,地区名称,郵便番号,電話番号,詳細健診有無区分,詳細健診実施区分,受診勧奨判定区分,受診勧奨対象者,判定結果Ａ,判定結果Ｂ,服薬１,服薬２,服薬３,服薬有無,受診日元号,受診日,健診機関番号,広域連合番号";

        const string FKAC163HEADER = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,ＣＤＡセクションコード,検査項目コード,実施未実施区分コード,測定不可能区分コード,一連検査グループコード,結果情報タイプ,検査結果コード,実施理由・所見,測定値,検査法コード,基準下限値,基準上限値,結果解釈コード,食後経過時間,判断医師氏名,受診券発行保険者,受診券整理番号,利用券発行保険者,利用券整理番号";

        /// <summary>
        /// Differs from FKAC163HEADER only in one title; setHeader accepts either one for FKAC163
        /// and FKAC164.
        /// </summary>
        const string FKAC163HEADER2 = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,ＣＤＡセクションコード,検査項目コード,実施未実施区分コード,測定不可能区分コード,一連検査グループコード,結果情報タイプ,検査結果コード,実施理由・所見,測定値,検査法コード,基準下限値,基準上限値,結果解釈コード,食後経過時間,判断医師氏名,健診実施保険者,受診券整理番号,利用券発行保険者,利用券整理番号";

        /// <summary>
        /// Repeats several titles (既往歴, 自覚症状, 心電図, 眼底検査), which HeaderData.setTitles turns into
        /// distinct keys with a full-width index.
        /// </summary>
        const string FKAC167HEADER = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,身長,体重,ＢＭＩ,内臓脂肪面積,腹囲,既往歴,既往歴,自覚症状,自覚症状,他覚症状,他覚症状,収縮期血圧,拡張期血圧,採血時間（食後）,中性脂肪（トリグリセリド）,ＨＤＬコレステロール,ＬＤＬコレステロール,GOT（ＡＳＴ）,GPT（ＡＬＴ）,γ-GT(γ-GTP),空腹時血糖（電位差法）,随時血糖（電位差法）,ＨｂＡ１ｃ（NGSP値）,ＨｂＡ１ｃ（JDS値）,尿糖,尿蛋白,ヘマトクリット値,血色素量,赤血球数,貧血検査,心電図,心電図,心電図,眼底検査,眼底検査,眼底検査,メタボリックシンドローム判定,保健指導レベル,医師の診断（判定）,健康診断を実施した医師の氏名,服薬１（血圧）,服薬確認者（血圧）,服薬２（血糖）,服薬確認者（血糖）,服薬３（脂質）,服薬確認者（脂質）,既往歴１（脳血管）,既往歴２（心血管）,既往歴３（腎不全・人工透析）,貧血,喫煙,２０歳からの体重変化,３０分以上の運動習慣,歩行又は身体活動,歩行速度,1年間の体重変化,食べ方1（早食い等）,食べ方２（就寝前）,食べ方３（夜食/間食）,食習慣,飲酒,飲酒量,睡眠,生活習慣の改善,保健指導の希望,健診実施保険者,受診券整理番号,利用券発行保険者,利用券整理番号,ＨＬ身長,ＨＬ体重,ＨＬＢＭＩ,ＨＬ内臓脂肪面積,ＨＬ腹囲,ＨＬ収縮期血圧,ＨＬ拡張期血圧,ＨＬ中性脂肪（トリグリセリド）,ＨＬＨＤＬコレステロール,ＨＬＬＤＬコレステロール,ＨＬGOT（ＡＳＴ）,ＨＬGPT（ＡＬＴ）,ＨＬγ-GT(γ-GTP),ＨＬ空腹時血糖（電位差法）,ＨＬ随時血糖（電位差法）,ＨＬＨｂＡ１ｃ（NGSP値）,ＨＬＨｂＡ１ｃ（JDS値）,ＨＬヘマトクリット値,ＨＬ血色素量,ＨＬ赤血球数";

        /// <summary>
        /// Shared title row for TKAB051, TKAB052, TKAB061 and TKAB062.
        /// </summary>
        const string TKAB051HEADER = "保険者番号,ファイル通番,レコード通番,郵便番号,住所外字フラグ,住所１,住所２,受診者氏名カナ,被保険者名漢字,被保険者名漢字外字フラグ,通称名使用フラグ,通称名カナ,通称名漢字,通称名漢字外字フラグ,被保険者証記号,被保険者証番号,個人番号,データ管理番号１,備考１,備考２,交付西暦年,交付年月日コード,交付年月日元号,交付年月日,受診券整理番号,性別,性別名称,生年月日西暦年,生年月日コード,生年月日元号,生年月日,年齢,有効期限西暦年,有効期限コード,有効期限元号,有効期限,基本項目個別負担区分,基本項目個別負担額,基本項目個別同時実施額,基本項目個別負担率,基本項目集団負担区分,基本項目集団負担額,基本項目集団同時実施額,基本項目集団負担率,貧血個別負担区分,貧血個別負担額,貧血個別同時実施額,貧血個別負担率,貧血集団負担区分,貧血集団負担額,貧血集団同時実施額,貧血集団負担率,心電図個別負担区分,心電図個別負担額,心電図個別同時実施額,心電図個別負担率,心電図集団負担区分,心電図集団負担額,心電図集団同時実施額,心電図集団負担率,眼底個別負担区分,眼底個別負担額,眼底個別負担率,眼底集団負担区分,眼底集団負担額,眼底集団負担率,生活機能チェック個別負担区分,生活機能チェック個別負担額,生活機能チェック個別負担率,生活機能チェック集団負担区分,生活機能チェック集団負担額,生活機能チェック集団負担率,生活機能検査個別負担区分,生活機能検査個別負担額,生活機能検査個別負担率,生活機能検査集団負担区分,生活機能検査集団負担額,生活機能検査集団負担率,追加項目個別負担区分,追加項目個別負担額,追加項目個別負担率,追加項目集団負担区分,追加項目集団負担額,追加項目集団負担率,人間ドック個別負担区分,人間ドック個別負担額,人間ドック個別負担率,人間ドック個別上限額,人間ドック集団負担区分,人間ドック集団負担額,人間ドック集団負担率,人間ドック集団上限額,公印区分,保険者所在地,住所漢字外字フラグ,保険者電話番号,保険者名称,保険者名漢字外字フラグ,契約とりまとめ機関名,支払代行機関番号,支払代行機関名,裁量区分,広域連合番号,市町村名,再発行事由,国保組合区分,集合契約参加都道府県";

        const string SETTING_TABLE = "mm60_登録_設定ファイル";

        /// <summary>
        /// Bit flags tested with clsFunc.isStatus against StatusBit values; loaded from the
        /// settings row and replaced in saveSetting.
        /// </summary>
        public int Status;
        public string FullName = "";
        public string Name = "";

        public string FileType = "";
        public bool ExistsDb;
        public bool ExistsFile;

        public string Hokenja = "";

        public string ErrorMessage = "";

        public HeaderData Header = new HeaderData();
        public FooterData Footer = new FooterData();

        //DB用情報
        public string FileKey = "";
        /// <summary>
        /// Overwritten by 読み込み日 whenever a settings row exists for this path.
        /// </summary>
        public DateTime ReadDate = DateTime.Now;

        /// <summary>
        /// LineSize and CreateDate are filled from the database only when the file no longer
        /// exists; otherwise Footer.LineSize and Header.CreateDate hold the file's values.
        /// </summary>
        public int LineSize;
        public DateTime CreateDate = DateTime.Now;

        /// <summary>
        /// Null whenever closed; isOpen relies on that.
        /// </summary>
        TextFieldParser reader;

        public string ErrorField = "";
        public string ErrorColNum = "";
        public string ErrorValue = "";

        /// <summary>
        /// For a path with no file on disk, the object is built only from the settings row, and the
        /// Error bit is always set.
        /// </summary>
        public clsCsvFileReader(string fullName)
        {

            if (File.Exists(fullName))
            {
                doInit(new FileInfo(fullName));
            }
            else
            {
                FullName = fullName;
                ExistsFile = false;
                ErrorMessage = clsConst.ERR_MSG_CSV_DELETE;

                // propertySet true fills Hokenja, LineSize, CreateDate and Name from the stored
                // row, because the file cannot be parsed.
                readDb(true);

                // Copies stored values into Header and Footer, which saveSetting reads, but only
                // for rows whose status has FileLoad or Yokonarabi.
                if ((clsFunc.isStatus(Status, StatusBit.FileLoad))||(clsFunc.isStatus(Status, StatusBit.Yokonarabi)))
                {
                    Header.CreateDate = CreateDate;
                    Footer.LineSize = LineSize;
                }
                
                Status |= StatusBit.Error;
            }
        }

        public clsCsvFileReader(FileInfo file)
        {
            doInit(file);
        }

        ~clsCsvFileReader()
        {
            close();
        }

        /// <summary>
        /// setProperties must run first: readDb uses FullName, and createFileKey uses FileType when
        /// no row exists. The parser is closed before Footer.doInit opens its own stream.
        /// Exceptions that reach the catch come from outside setHeader, such as the footer count
        /// failing to parse.
        /// </summary>
        private void doInit(FileInfo file)
        {

            try
            {
                setProperties(file);
                readDb(false);
                readHeader();
                close();
                Footer.doInit(file);
            }
            catch (Exception e)
            {
                ErrorMessage = clsConst.ERR_MSG_CSV_FILE_FORMAT;
                ErrorField = "ヘッダ 、フッダ";
                ErrorColNum = "0";
                
                ErrorValue = e.Message;
            }

        }


        /// <summary>
        /// The name is split on '_'. When the part count differs from
        /// clsConst.CSV_FILE_NAME_FIELD_SIZE, an error is set and Hokenja and FileType stay empty,
        /// so the later header comparison in checkHeader reports a data-type mismatch.
        /// </summary>
        private void setProperties(FileInfo file)
        {
            
            FullName = file.FullName;
            Name = file.Name;
            string[] nameParts = Name.Split('_');
            if (nameParts.Count() != clsConst.CSV_FILE_NAME_FIELD_SIZE)
            {
                ErrorMessage = clsConst.ERR_MSG_CSV_FILE_FORMAT;
                ErrorField = "明細行";
                ErrorColNum = "1";
                
                return;
            }

            Hokenja = nameParts[0];
            FileType = nameParts[1];
        }

        

        /// <summary>
        /// The first line must be the header record and the second the title row. Since &amp;&amp;
        /// binds tighter than ||, each clause reads "file is this type and titles match none of its
        /// expected rows". Types not listed accept any title row. Errors are caught here and
        /// reported as a header error, and false is returned.
        /// </summary>
        private bool setHeader()
        {
            bool ret = true;
            try
            {
                Header.setHeaderInfo(reader.ReadFields());

                string[] titles = reader.ReadFields();

                string strFields = string.Join(",", titles);
                if (clsConst.CSV_TYPE_FKAC131.Equals(FileType) && !FKAC131HEADER.Equals(strFields)
                 || clsConst.CSV_TYPE_FKAC163.Equals(FileType) && !FKAC163HEADER.Equals(strFields) && !FKAC163HEADER2.Equals(strFields)
                 || clsConst.CSV_TYPE_FKAC164.Equals(FileType) && !FKAC163HEADER.Equals(strFields) && !FKAC163HEADER2.Equals(strFields)
                 || clsConst.CSV_TYPE_FKAC167.Equals(FileType) && !FKAC167HEADER.Equals(strFields)
                 || ((clsConst.CSV_TYPE_TKAB051.Equals(FileType) || clsConst.CSV_TYPE_TKAB052.Equals(FileType) || clsConst.CSV_TYPE_TKAB061.Equals(FileType) || clsConst.CSV_TYPE_TKAB062.Equals(FileType)) && !TKAB051HEADER.Equals(strFields))
                    )
                {
                    throw new Exception();
                }

                Header.setTitles(titles);
            }
            catch (Exception)
            {
                ErrorMessage = clsConst.ERR_MSG_CSV_HEADER;
                ErrorField = "ヘッダ";
                ErrorColNum = "0";
                
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Checks in a fixed order: first the header's data type against the type from the file
        /// name, then insurer numbers, both normalized through clsFunc.getHokenjaNo. Only the first
        /// mismatch is recorded. readHeader ignores the return value, so callers check isError.
        /// </summary>
        private bool checkHeader() {

            bool ret = false;
            if (!Header.DataType.Equals(FileType))
            {
                ErrorMessage = String.Format(clsConst.ERR_MSG_CSV_UNMATCH_DATA, "データ種別");
                ErrorField = "データ種別";
                ErrorColNum = "2";
                ErrorValue = Header.DataType;
                
            } else if (!clsFunc.getHokenjaNo(Header.Hokenja).Equals(clsFunc.getHokenjaNo(Hokenja)))
            {
                ErrorMessage = String.Format(clsConst.ERR_MSG_CSV_UNMATCH_DATA, "保険者番号");
                ErrorField = "保険者番号";
                ErrorColNum = "1";
                ErrorValue = Header.Hokenja;
                
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// open does nothing on an open parser, so closing first restarts reading at the file's
        /// start. Afterwards the parser sits on the first detail row.
        /// </summary>
        public void readHeader()
        {
            close();
            open();
            setHeader();
            checkHeader();
        }

        /// <summary>
        /// Needs readHeader first so reader and Header.Titles are set. Returns null at end of data,
        /// and also for a row with a non-empty first field and no other non-empty field. For
        /// example, a footer line "120,,," has one non-empty field and ends reading. A row with
        /// fewer fields than titles yields a dictionary with fewer keys; a row with more fields
        /// throws.
        /// </summary>
        public Dictionary<string, string> nextData()
        {
            

            if (reader.EndOfData)
            {
                return null;
            }
            string[] fields = reader.ReadFields();
            
            if (!"".Equals(fields[0]))
            {
                if (fields.Count(s => !"".Equals(s)) == 1)
                {
                    return null;
                }
            }


            if (fields.Length > Header.Titles.Length)
            {
                
                throw new Exception(clsConst.ERR_MSG_CSV_DATA
                                    + string.Format("({0}列と{1}列)", Header.Titles.Length, fields.Length));
            }

            Dictionary<string, string> data = new Dictionary<string, string>();

            for (int i = 0; i < fields.Length; i++)
            {
                // 個人番号 values are normalized with clsFunc.getHankakuZeroTrim; every other column
                // is kept as read.
                if ("個人番号".Equals(Header.Titles[i])){
                    data.Add(Header.Titles[i], clsFunc.getHankakuZeroTrim(fields[i]));    
                } else {
                    data.Add(Header.Titles[i], fields[i]);
                }
            }

            return data;
        }

        /// <summary>
        /// True once any step has set ErrorMessage; the error text is the only signal, because
        /// Status is not changed here.
        /// </summary>
        public bool isError()
        {
            return ErrorMessage.Length > 0;
        }

        /// <summary>
        /// Delimiters come from clsConst.CSV_DELIMITERS; the encoding is fixed to Shift_JIS.
        /// </summary>
        public void open()
        {
            if (isOpen()) return;

            reader = new TextFieldParser(FullName, Encoding.GetEncoding("Shift_JIS"));
            reader.TextFieldType = FieldType.Delimited;

            reader.Delimiters = clsConst.CSV_DELIMITERS;
        }

        public bool isOpen()
        {
            return (reader != null);
        }

        /// <summary>
        /// Safe to call repeatedly; the finalizer and doInit both call it.
        /// </summary>
        public void close()
        {
            if (isOpen())
            {
                reader.Close();
                reader.Dispose();
            }
            reader = null;
        }

        /// <summary>
        /// Looks the file up by full path, with single quotes doubled because the name is placed
        /// into the SQL text. With no row, ExistsDb is false and a provisional FileKey is made.
        /// With a row, key, status, type and read date are always loaded, and the other columns
        /// only when propertySet is true.
        /// </summary>
        private void readDb(bool propertySet = false)
        {
            string sql = @"
                select 
                    [fileKey],
                    [状態],
                    [保険者番号],
                    [作成日時],
                    [件数],
                    [データ種別],
                    [読み込み日]
                from 
                    {table}
                where
                    [ファイル名] = '{fileName}'
            ";
            sql = sql.Replace("{table}", SETTING_TABLE);
            sql = sql.Replace("{fileName}", FullName.Replace("'", "''"));

            DataTable tbl = clsDataBase.getInstance().doSqlQuery(sql);
            if (tbl.Rows.Count == 0)
            {
                FileKey = createFileKey();
                ExistsDb = false;
                return;
            }

            //取ってくるやつ
            FileKey = tbl.Rows[0]["fileKey"].ToString();
            Status = mm50simple.mm40Database.sqlCInt(tbl.Rows[0]["状態"]);
            ReadDate = (DateTime)tbl.Rows[0]["読み込み日"];
            FileType = tbl.Rows[0]["データ種別"].ToString();
            ExistsDb = true;

            if (propertySet)
            {
                Hokenja = tbl.Rows[0]["保険者番号"].ToString();
                LineSize = mm50simple.mm40Database.sqlCInt(tbl.Rows[0]["件数"]);
                CreateDate = (DateTime)tbl.Rows[0]["作成日時"];

                FileInfo info = new FileInfo(FullName);
                Name = info.Name;

            }
        }

        /// <summary>
        /// Calls readDb again so that ExistsDb and FileKey reflect the table at save time before
        /// choosing between insert and update. When the status has the Error bit, the creation time
        /// becomes the current time instead of the header's. Returns the result of doExecuteQuery.
        /// </summary>
        public int saveSetting(int status)
        {

            Dictionary<string, string> data = new Dictionary<string, string>();

            readDb();

            DateTime createDate = Header.CreateDate;

            if (clsFunc.isStatus(status, StatusBit.Error))
            {
                createDate = DateTime.Now;
            }
            
            data.Add("ファイル名", FullName);
            data.Add("状態", status.ToString());
            data.Add("保険者番号", Hokenja);
            data.Add("作成日時", createDate.ToString("yyyy/MM/dd HH:mm:ss"));
            data.Add("件数", Footer.LineSize.ToString());
            data.Add("データ種別", FileType);

            // Placeholder; insertDb replaces it with a freshly counted key.
            data.Add("fileKey", FileKey);

            Status = status;
            if (!ExistsDb)
            {
                return insertDb(data);

            }
            else
            {
                return updateDb(data);
            }

        }

        /// <summary>
        /// The key is recomputed just before the insert, through the connectFlg path. For example,
        /// three existing rows of type FKAC131 give "FKAC131_4". 読み込み日 is set by the server's
        /// GETDATE().
        /// </summary>
        int insertDb(Dictionary<string, string> data)
        {
            string sql = @"insert into [{table}] (
                   [fileKey],
                   [ファイル名],
                   [状態],
                   [保険者番号],
                   [作成日時],
                   [件数],
                   [データ種別],
                   [読み込み日] )
               values (
                   @fileKey,
                   @ファイル名,
                   @状態,
                   @保険者番号,
                   @作成日時,
                   @件数,
                   @データ種別,
                   GETDATE() )";
            sql = sql.Replace("{table}", SETTING_TABLE);

            FileKey = createFileKey(true);
            data["fileKey"] = FileKey;

            return clsDataBase.getInstance().doExecuteQuery(sql, data);
        }

        /// <summary>
        /// Matches on fileKey and changes only status, count, creation time and read date; the
        /// other dictionary entries are passed but not referenced by the statement.
        /// </summary>
        int updateDb(Dictionary<string, string> data)
        {
            string sql = @"
                update [{table}] 
                set
                   [状態]       = @状態,
                   [件数]       = @件数,
                   [作成日時]   = @作成日時,
                   [読み込み日] = GETDATE()
                where
                   [fileKey]    = @fileKey";
            sql = sql.Replace("{table}", SETTING_TABLE);

            return clsDataBase.getInstance().doExecuteQuery(sql, data);
        }

        /// <summary>
        /// Counts settings rows with the same data type (NULL treated as '') and adds one.
        /// connectFlg picks between reading through createCommand and doSqlQueryCount. An empty
        /// type gives keys like "_1".
        /// </summary>
        string createFileKey(bool connectFlg = false)
        {
            string sql = @"
                select 
                    count(*)
                from 
                    {table}
                where
                    isnull([データ種別], '') = '{dataType}'
            ";
            sql = sql.Replace("{table}", SETTING_TABLE);
            sql = sql.Replace("{dataType}", FileType.Replace("'", "''"));
            int recordCount = 0;

            if (connectFlg)
            {
                using (SqlDataReader dataReader = clsDataBase.getInstance().createCommand(sql).ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        recordCount = dataReader.GetInt32(0) + 1;
                    }
                    dataReader.Close();
                }
            }
            else
            {
                recordCount = clsDataBase.getInstance().doSqlQueryCount(sql) + 1;
            }

            return string.Format("{0}_{1}", FileType, recordCount);
        }

        /// <summary>
        /// Holds the first header record and the normalized title row used as dictionary keys in
        /// nextData.
        /// </summary>
        internal class HeaderData
        {
            public string Hokenja = "";
            public string DataType = "";
            public DateTime CreateDate;
            public string[] Titles = new string[0];
            
            /// <summary>
            /// Expects insurer in field 0, type in field 1, and an 8-digit date plus a 6-digit time
            /// in fields 2 and 3, joined into yyyyMMddHHmmss. Any other shape throws, and setHeader
            /// catches it.
            /// </summary>
            internal void setHeaderInfo(string[] data)
            {
                this.Hokenja = data[0];
                this.DataType = data[1];
                this.CreateDate = DateTime.ParseExact((data[2] + data[3]), "yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None);
            }

            /// <summary>
            /// Titles that resolve to an empty string are dropped.
            /// </summary>
            internal void setTitles(string[] data)
            {
                HashSet<string> titles = new HashSet<string>();
                string title = "";

                foreach(string s in data){
                    title = getTitle(titles, s);
                    if(title.Length > 0){
                        titles.Add(title);
                    }
                }

                this.Titles = titles.ToArray();

            }

            /// <summary>
            /// Duplicates get a full-width suffix through recursion: three 心電図 columns become 心電図,
            /// 心電図２ and 心電図３. 受診券発行保険者 maps to 健診実施保険者 so both FKAC163 title rows give the same
            /// key. 利用券整理番号 always becomes 利用券整理番号２, with no duplicate check.
            /// </summary>
            string getTitle(HashSet<string> titles, string title, int idx = 1)
            {
                if (title.Equals("受診券発行保険者"))
                {
                    return "健診実施保険者";
                }
                
                if (title.Equals("利用券整理番号"))
                {
                    return title + "２";
                }
                
                string strTitle = title;
                if (idx > 1)
                {
                    strTitle = title + Microsoft.VisualBasic.Strings.StrConv(idx.ToString(), Microsoft.VisualBasic.VbStrConv.Wide);
                }

                if (titles.Contains(strTitle))
                {
                    strTitle = getTitle(titles, title, idx+1);
                }

                return strTitle;
            }
        }

        /// <summary>
        /// Reads the record count from the file's last line.
        /// </summary>
        internal class FooterData
        {
            public int LineSize;

            /// <summary>
            /// Reads at most the final 1024 bytes. A shorter file is read whole, because the seek
            /// offset then becomes 0.
            /// </summary>
            internal void doInit(FileInfo file)
            {
                byte[] buf = null;
                if (file.Length >= 1024)
                {
                    buf = new byte[1024];
                }
                else
                {
                    buf = new byte[file.Length];
                }


                string strFooter = "";
                using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    stream.Seek((file.Length - buf.Length), SeekOrigin.Begin);
                    stream.Read(buf, 0, buf.Length);
                    strFooter = Encoding.UTF8.GetString(buf);
                    strFooter = clsFunc.TrimCrLf(strFooter);

                    stream.Close();
                }


                {
                    // Takes the text after the last '\n', strips commas and parses it: "120,,,"
                    // gives 120. A non-numeric last line throws FormatException, which doInit
                    // catches.
                    string[] strFooters = strFooter.Split('\n');
                    strFooter = strFooters[strFooters.Length - 1];
                    strFooter = strFooter.Trim(',');
                    
                    LineSize = int.Parse(strFooter);
                }
            }

        }
    }
}
