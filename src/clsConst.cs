/*
 * Holds constants shared across the import: dialog and error message templates with string.Format
 * placeholders, table and stored-procedure names, CSV name patterns and expected header lines,
 * column-name maps, and progress, layout and SQL fragment values. Everything is const or static
 * readonly. The one computed value, SETTING_MAP_DATA, is built once when the type initialises,
 * using Microsoft.VisualBasic to produce full-width digits.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.VisualBasic;

namespace mm60PlgSv連合会取り込み
{
    public static class clsConst
    {
        #region メッセージ

        public const string MSG_FOLDER_DIALOG = "連合会データが格納されているフォルダを選択してください";
        public const string MSG_APP_CLOSE = "{0}を終了してもよろしいですか？";
        public const string MSG_ALL_CANCEL = "全ての処理を終了して、初期状態に戻しますか？\r\n初期に戻した場合は、画面も閉じられます";
        public const string MSG_PROGRESS_READ = "{0:#,0}/{1:#,0}　{2:#,0}件目処理中";
        public const string MSG_PROGRESS_CANCEL = "中断しました";
        public const string MSG_PROGRESS_END = "{0}が完了しました";
        public const string MSG_DATA_TYPE_CLEAR = "{0}のデータをクリアしますか？";
        /// <summary>
        /// The embedded \r\n sequences break the dialog text onto separate lines, and the {0} value
        /// is shown on a line of its own.
        /// </summary>
        public const string MSG_CHANGE_FOLDER = "取り込みフォルダが変更されたか、ファイルが削除されました。\r\n{0}\r\nのデータをクリアします、宜しいですか？";
        public const string MSG_FOLDER_CHANGE = "正しいフォルダを選択するか、再読み込みを押してください";
        public const string MSG_MULTI_HOKENJA = "保険者番号が複数存在しています、取り込みファイルを見直してください";
        public const string MSG_CSV_FILE_EXISTS = "{0}\r\n\r\nは既に存在します。上書きしますか？";
        public const string MSG_CSV_FILE_SAVE = "保存しました。\r\n\r\n{0}";
        public const string MSG_STOP = "中断を行うと、処理中のデータを全て元に戻します。\r\n中断しますか？";



        public const string ERR_MSG_CSV_UNMATCH_DATA = "{0}が一致しません";
        /// <summary>
        /// ERR_MSG_CSV_HEADER and ERR_MSG_CSV_FILE_FORMAT hold the same text but are separate
        /// constants, so editing one does not change the other.
        /// </summary>
        public const string ERR_MSG_CSV_HEADER = "ファイルの形式が連合会と一致しません";
        public const string ERR_MSG_CSV_FILE_FORMAT = "ファイルの形式が連合会と一致しません";
        public const string ERR_MSG_CSV_DATA = "ヘッダとデータが一致していません。";
        public const string ERR_MSG_CSV_DATA_COUNT = "実データ件数とフッタのデータ件数が一致しないか、または、エラーで読み込めない行がありました";
        public const string ERR_MSG_CSV_NO_FIELD = "存在しない項目が設定されています";
        public const string ERR_MSG_CSV_REQUIRED = "必須項目が設定されてません";
        public const string ERR_MSG_CSV_FIELD_TYPE = "型が一致しません";
        public const string ERR_MSG_CSV_LENGTH_OVER = "桁数がオーバーしています";
        public const string ERR_MSG_CSV_HOKENJA = "保険者番号が一致しません";
        public const string ERR_MSG_CSV_DELETE = "ファイルが削除されています";
        /// <summary>
        /// {0} is placed inside square brackets in the shown message, so callers pass the bare
        /// process name.
        /// </summary>
        public const string ERR_MSG_NEXT_PROCESS = "エラーがある為[{0}]処理は行えません\r\n先にエラーを解決してください";
        public const string ERR_MSG_NO_TORIKOMI = "未取り込みのデータが存在する為、[{0}]処理が行えません\r\n先に[取り込み]を行ってください。";
        public const string ERR_MSG_YOKO_CREATE_TABLE = "横並びテーブルの作成に失敗しました";
        public const string ERR_MSG_YOKO_HOKENJANO = "保険者番号の取得に失敗しました";
        /// <summary>
        /// The three CSV type codes are written literally into this text, so renaming a CSV_TYPE_
        /// constant does not update it.
        /// </summary>
        public const string ERR_MSG_DATE_TYPE_READ = "FKAC131 または \r\nFKAC163 か FKAC167 が未取り込みの為、\r\n[次へ]の処理は行えません\r\n先に取り込みを行ってください。";
        public const string ERR_MSG_SELECT_DUPLICATE = "個人識別項目 を選択している場合は、システムのデータ項目を選択してください";
        public const string ERR_MSG_NO_SELECT_DUPLICATE = "システムのデータ項目が１つも選択されていません。\r\n１つ以上選択してください";
        public const string ERR_MSG_KOJIN_DUPLICATE = "システムのデータ項目に同じ項目が選択されています。\r\n同じ項目は、選択できません。";
        public const string ERR_MSG_WARIATE_DUPLICATE = "マルチマーカーに同じ項目が選択されています。\r\n同じ項目は、選択できません。";
        public const string ERR_MSG_WARIATE_NO_SET = "選択されていない項目があります。";
        public const string ERR_MSG_DUPLICATE = "[新規と重複]と[割り当て]で同じ項目が選択されています\r\n同じ項目は、選択できません。";
        public const string ERR_MSG_DATA_SAVE = "データ内にエラーがあります。CSV出力機能を使用してください。";
        

        #endregion

        #region テーブル
        /// <summary>
        /// Table names are stored without square brackets, unlike the values in ITEM_CHANGE_DIC.
        /// </summary>
        public const string TABLE_FKAC131 = "mm60_登録_FKAC131";
        public const string TABLE_FKAC163 = "mm60_登録_FKAC163";
        public const string TABLE_FKAC164 = "mm60_登録_FKAC164";
        public const string TABLE_TKAB051 = "mm60_登録_TKAB051";
        public const string TABLE_TKAB061 = "mm60_登録_TKAB061";
        public const string TABLE_FKAC167 = "mm60_登録_FKAC167";
        public const string TABLE_FKAC167_SETTING = "mm60_登録_FKAC167_設定";
        public const string TABLE_LOG = "mm60_登録_ログ読み込み";
        public const string TABLE_SETTING = "mm60_登録_設定ファイル";
        public const string TABLE_SETTING_MAP = "mm60_登録_設定割当";
        public const string TABLE_YOKONARABI = "mm60_登録_横並び";
        public const string TABLE_YOKONARABI_SAVE_V = "mm60_登録_横並び_登録用_v";
        public const string TABLE_YOKONARABI_VIEW_V = "mm60_登録_横並び_表示用_v";
        public const string TABLE_KENSHIN_KK_V = "mm60_登録_健診結果_v";

        /// <summary>
        /// These two names use prefixes different from the mm60_登録_ tables above.
        /// </summary>
        public const string TABLE_KENSA_KOMOKU = "mm50SP_m検査項目コード対応";
        public const string TABLE_KENSA = "mm50_m検査項目コード";
        #endregion

        #region SP
        public const string SP_WAREKI_CHANGE = "mm和暦変換";
        public const string SP_ZERO_PADDING = "mmゼロ埋め";
        #endregion

        #region CSV
        /// <summary>
        /// The {0} slot takes a CSV_TYPE_ code; for example, string.Format(CSV_FILE_TYPE,
        /// CSV_TYPE_FKAC163) gives "*FKAC163*.csv", a pattern matching any .csv name that contains
        /// the code.
        /// </summary>
        public const string CSV_FILE_TYPE = "*{0}*.csv";
        /// <summary>
        /// TKAB052 and TKAB062 have type codes here but no matching TABLE_ constant, while TKAB051
        /// and TKAB061 have both.
        /// </summary>
        public const string CSV_TYPE_FKAC131 = "FKAC131";
        public const string CSV_TYPE_FKAC163 = "FKAC163";
        public const string CSV_TYPE_FKAC164 = "FKAC164";
        public const string CSV_TYPE_FKAC167 = "FKAC167";
        public const string CSV_TYPE_TKAB051 = "TKAB051";
        public const string CSV_TYPE_TKAB052 = "TKAB052";
        public const string CSV_TYPE_TKAB061 = "TKAB061";
        public const string CSV_TYPE_TKAB062 = "TKAB062";

        /// <summary>
        /// Both sizes are 4 but are kept as separate constants, so either can change without
        /// touching the other.
        /// </summary>
        public const int CSV_FILE_NAME_FIELD_SIZE = 4;
        public const int CSV_HEADER_FIELD_SIZE = 4;

        /// <summary>
        /// This is an array because string.Split has an overload taking string[]. readonly fixes
        /// only the reference, so a write into the array would change it for every user.
        /// </summary>
        public static readonly string[] CSV_DELIMITERS = new string[] { "," };

        /// <summary>
        /// The square brackets are part of both keys and values, so a lookup needs the bracketed
        /// form: "[性別]" gives "[個人_性別]", while "性別" finds nothing. The default comparer is ordinal
        /// and case-sensitive. The first entry maps to itself.
        /// </summary>
        public static readonly Dictionary<string, string> ITEM_CHANGE_DIC = new Dictionary<string, string>() {
                                                                { "[個人番号]", "[個人番号]" }
                                                                ,{ "[保険者番号]", "[個人_保険者番号]" }
                                                                ,{ "[被保険者証記号]", "[個人_被保険者証等記号]" }
                                                                ,{ "[被保険者証番号]", "[個人_被保険者証等番号]" }
                                                                ,{ "[データ管理番号１]", "[個人_整理用番号２]" }
                                                                ,{ "[氏名カナ]", "[個人_名前カナ]" }
                                                                ,{ "[被保険者名漢字]", "[個人_名前漢字]" }
                                                                ,{ "[性別]", "[個人_性別]" }
                                                                ,{ "[生年月日]", "[個人_生年月日]" }
                                                                ,{ "[年齢]", "[個人_年度末年齢]" }
                                                                ,{ "[郵便番号]", "[個人_郵便番号]" }
                                                                ,{ "[電話番号]", "[個人_電話]" }
                                                                ,{ "[住所]", "[個人_住所]" }
                                                                ,{ "[健診実施年月日]", "[実施年月日]" }
                                                                ,{ "[受診券整理番号]", "[個人_受診券整理番号]" }
                                                                ,{ "[利用券整理番号]", "[個人_利用券整理番号]" }
                                                            };

        /// <summary>
        /// Holds 14 names without brackets. Several of them are ITEM_CHANGE_DIC values with the
        /// brackets removed, and 個人_分類１ to ３ also appear in SETTING_MAP_DATA.
        /// </summary>
        public static readonly string[] MULTI_MARKER_KEY = new string[] { "個人番号", "個人_名前漢字", "個人_名前カナ", "個人_性別", "個人_生年月日", "個人_保険者番号", "個人_被保険者証等記号", "個人_被保険者証等番号", "個人_家族コード", "個人_分類１", "個人_分類２", "個人_分類３", "個人_整理用番号１", "個人_整理用番号２" };

        #region ヘッダ

        #region FKAC131
        /// <summary>
        /// This is a single comma-joined line; splitting it with CSV_DELIMITERS gives the field
        /// names in file order.
        /// </summary>
        public const string FKAC131_HEADER = "保険者番号,ファイル通番,レコード通番,保険者名,実施年月日自元号,実施年月日自,実施年月日至元号,実施年月日至,被保険者証記号,被保険者証番号,個人番号,データ管理番号１,氏名カナ,被保険者名漢字,通称名使用フラグ,通称名カナ,通称名漢字,性別,性別名称,生年月日元号,生年月日,年齢,行政区コード,行政区名称,地区統計用コード,地区名称,郵便番号,電話番号,詳細健診有無区分,詳細健診実施区分,受診勧奨判定区分,受診勧奨対象者,判定結果Ａ,判定結果Ｂ,服薬１,服薬２,服薬３,服薬有無,受診日元号,受診日,健診機関番号,広域連合番号";

        #endregion

        #region FKAC163
        /// <summary>
        /// The two FKAC163 headers differ only in field 28 (受診券発行保険者 here, 健診実施保険者 in the _2 form).
        /// In both, 受診券整理番号 appears at fields 10 and 29, so a name-keyed lookup would collide.
        /// </summary>
        public const string FKAC163_1_HEADER = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,ＣＤＡセクションコード,検査項目コード,実施未実施区分コード,測定不可能区分コード,一連検査グループコード,結果情報タイプ,検査結果コード,実施理由・所見,測定値,検査法コード,基準下限値,基準上限値,結果解釈コード,食後経過時間,判断医師氏名,受診券発行保険者,受診券整理番号,利用券発行保険者,利用券整理番号";
        public const string FKAC163_2_HEADER = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,ＣＤＡセクションコード,検査項目コード,実施未実施区分コード,測定不可能区分コード,一連検査グループコード,結果情報タイプ,検査結果コード,実施理由・所見,測定値,検査法コード,基準下限値,基準上限値,結果解釈コード,食後経過時間,判断医師氏名,健診実施保険者,受診券整理番号,利用券発行保険者,利用券整理番号";
        #endregion

        #region FKAC164
        /// <summary>
        /// FKAC164_1_HEADER and FKAC164_2_HEADER repeat the text of FKAC163_1_HEADER and
        /// FKAC163_2_HEADER exactly.
        /// </summary>
        public const string FKAC164_1_HEADER = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,ＣＤＡセクションコード,検査項目コード,実施未実施区分コード,測定不可能区分コード,一連検査グループコード,結果情報タイプ,検査結果コード,実施理由・所見,測定値,検査法コード,基準下限値,基準上限値,結果解釈コード,食後経過時間,判断医師氏名,受診券発行保険者,受診券整理番号,利用券発行保険者,利用券整理番号";
        public const string FKAC164_2_HEADER = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,ＣＤＡセクションコード,検査項目コード,実施未実施区分コード,測定不可能区分コード,一連検査グループコード,結果情報タイプ,検査結果コード,実施理由・所見,測定値,検査法コード,基準下限値,基準上限値,結果解釈コード,食後経過時間,判断医師氏名,健診実施保険者,受診券整理番号,利用券発行保険者,利用券整理番号";
        #endregion

        #region FKAC167
        /// <summary>
        /// Names repeat here (既往歴, 自覚症状 and 他覚症状 twice each, 心電図 and 眼底検査 three times), so only
        /// field position identifies a column.
        /// </summary>
        public const string FKAC167_HEADER = "保険者番号,広域連合番号,被保険者証記号,被保険者証番号,生年月日元号,生年月日,性別,個人番号,データ管理番号１,受診券整理番号,健診実施年月日,健診機関コード,身長,体重,ＢＭＩ,内臓脂肪面積,腹囲,既往歴,既往歴,自覚症状,自覚症状,他覚症状,他覚症状,収縮期血圧,拡張期血圧,採血時間（食後）,中性脂肪（トリグリセリド）,ＨＤＬコレステロール,ＬＤＬコレステロール,GOT（ＡＳＴ）,GPT（ＡＬＴ）,γ-GT(γ-GTP),空腹時血糖（電位差法）,随時血糖（電位差法）,ＨｂＡ１ｃ（NGSP値）,ＨｂＡ１ｃ（JDS値）,尿糖,尿蛋白,ヘマトクリット値,血色素量,赤血球数,貧血検査,心電図,心電図,心電図,眼底検査,眼底検査,眼底検査,メタボリックシンドローム判定,保健指導レベル,医師の診断（判定）,健康診断を実施した医師の氏名,服薬１（血圧）,服薬確認者（血圧）,服薬２（血糖）,服薬確認者（血糖）,服薬３（脂質）,服薬確認者（脂質）,既往歴１（脳血管）,既往歴２（心血管）,既往歴３（腎不全・人工透析）,貧血,喫煙,２０歳からの体重変化,３０分以上の運動習慣,歩行又は身体活動,歩行速度,1年間の体重変化,食べ方1（早食い等）,食べ方２（就寝前）,食べ方３（夜食/間食）,食習慣,飲酒,飲酒量,睡眠,生活習慣の改善,保健指導の希望,健診実施保険者,受診券整理番号,利用券発行保険者,利用券整理番号,ＨＬ身長,ＨＬ体重,ＨＬＢＭＩ,ＨＬ内臓脂肪面積,ＨＬ腹囲,ＨＬ収縮期血圧,ＨＬ拡張期血圧,ＨＬ中性脂肪（トリグリセリド）,ＨＬＨＤＬコレステロール,ＨＬＬＤＬコレステロール,ＨＬGOT（ＡＳＴ）,ＨＬGPT（ＡＬＴ）,ＨＬγ-GT(γ-GTP),ＨＬ空腹時血糖（電位差法）,ＨＬ随時血糖（電位差法）,ＨＬＨｂＡ１ｃ（NGSP値）,ＨＬＨｂＡ１ｃ（JDS値）,ＨＬヘマトクリット値,ＨＬ血色素量,ＨＬ赤血球数";

        /// <summary>
        /// Holds 16 names. The last ones, 受診券整理番号２ and 利用券整理番号２, carry a ２ suffix that
        /// FKAC167_HEADER does not have, so matching against that header by name must account for
        /// the suffix.
        /// </summary>
        public static readonly string[] FKAC167_FIX_COL = new string[] {"保険者番号","広域連合番号","被保険者証記号","被保険者証番号","生年月日元号","生年月日","性別","個人番号","データ管理番号１","受診券整理番号","健診実施年月日","健診機関コード","健診実施保険者","受診券整理番号２","利用券発行保険者","利用券整理番号２"};

        /// <summary>
        /// Each value is a 17-character code kept as a string.
        /// </summary>
        public const string JLAC10_SHINDENZU_UMU = "9A110160700000011";
        public const string JLAC10_ISHI_SHINDAN = "9N511000000000049";
        public const string JLAC10_HBA1C_NGSP = "3D046000001999902";
        public const string JLAC10_HBA1C_JDS = "3D045000001999902";

        /// <summary>
        /// A static initializer fills this field through CreateSettingMapData. The method reads no
        /// other static field, so where it sits in textual initialisation order does not matter.
        /// </summary>
        public static readonly string[] SETTING_MAP_DATA = CreateSettingMapData();

        /// <summary>
        /// Builds 23 names: 健診_備考 with 1 to 20, then 個人_分類 with 1 to 3. StrConv Wide turns every
        /// digit full-width, so 1 gives "健診_備考１" and 12 gives "健診_備考１２". This matches the
        /// full-width 個人_分類１ in MULTI_MARKER_KEY.
        /// </summary>
        private static string[] CreateSettingMapData()
        {
            List<string> colNames = new List<string>();
            for (int i = 1; i <= 20; i++)
            {
                colNames.Add(string.Format("健診_備考{0}", Strings.StrConv(i.ToString(), VbStrConv.Wide, 0)));
            }
            for (int i = 1; i <= 3; i++)
            {
                colNames.Add(string.Format("個人_分類{0}", Strings.StrConv(i.ToString(), VbStrConv.Wide, 0)));
            }
            return colNames.ToArray();
        }

        #endregion

        #region TKAB0XX(FKAB0XX)
        /// <summary>
        /// This is the only header constant in the TKAB region; no separate header exists for
        /// TKAB051, TKAB052, TKAB061 or TKAB062.
        /// </summary>
        public const string TKAB0XX_HEADER = "保険者番号,ファイル通番,レコード通番,郵便番号,住所外字フラグ,住所１,住所２,受診者氏名カナ,被保険者名漢字,被保険者名漢字外字フラグ,通称名使用フラグ,通称名カナ,通称名漢字,通称名漢字外字フラグ,被保険者証記号,被保険者証番号,個人番号,データ管理番号１,備考１,備考２,交付西暦年,交付年月日コード,交付年月日元号,交付年月日,受診券整理番号,性別,性別名称,生年月日西暦年,生年月日コード,生年月日元号,生年月日,年齢,有効期限西暦年,有効期限コード,有効期限元号,有効期限,基本項目個別負担区分,基本項目個別負担額,基本項目個別同時実施額,基本項目個別負担率,基本項目集団負担区分,基本項目集団負担額,基本項目集団同時実施額,基本項目集団負担率,貧血個別負担区分,貧血個別負担額,貧血個別同時実施額,貧血個別負担率,貧血集団負担区分,貧血集団負担額,貧血集団同時実施額,貧血集団負担率,心電図個別負担区分,心電図個別負担額,心電図個別同時実施額,心電図個別負担率,心電図集団負担区分,心電図集団負担額,心電図集団同時実施額,心電図集団負担率,眼底個別負担区分,眼底個別負担額,眼底個別負担率,眼底集団負担区分,眼底集団負担額,眼底集団負担率,生活機能チェック個別負担区分,生活機能チェック個別負担額,生活機能チェック個別負担率,生活機能チェック集団負担区分,生活機能チェック集団負担額,生活機能チェック集団負担率,生活機能検査個別負担区分,生活機能検査個別負担額,生活機能検査個別負担率,生活機能検査集団負担区分,生活機能検査集団負担額,生活機能検査集団負担率,追加項目個別負担区分,追加項目個別負担額,追加項目個別負担率,追加項目集団負担区分,追加項目集団負担額,追加項目集団負担率,人間ドック個別負担区分,人間ドック個別負担額,人間ドック個別負担率,人間ドック個別上限額,人間ドック集団負担区分,人間ドック集団負担額,人間ドック集団負担率,人間ドック集団上限額,公印区分,保険者所在地,住所漢字外字フラグ,保険者電話番号,保険者名称,保険者名漢字外字フラグ,契約とりまとめ機関名,支払代行機関番号,支払代行機関名,裁量区分,広域連合番号,市町村名,再発行事由,国保組合区分,集合契約参加都道府県";
        #endregion


        #endregion
        #endregion

        #region 検索関連

        /// <summary>
        /// The verbatim string keeps the backslash literal; for example,
        /// string.Format(ERROR_LIST_FILE_NAME, @"D:\work", "FKAC131") gives
        /// D:\work\error_FKAC131.csv.
        /// </summary>
        public const string ERROR_LIST_FILE_NAME = @"{0}\error_{1}.csv";
        public const int PROGRESS_SHOW_COUNT = 500;
        /// <summary>
        /// This is an encoding name string, the form that Encoding.GetEncoding accepts.
        /// </summary>
        public const string ERR_CSV_ENCODING = "UTF-8";
        #endregion

        #region 横並び

        /// <summary>
        /// As set, YOKO_TOTAL_COUNT equals YOKO_PROG_STEP × YOKO_PROG_COUNT (2 × 8 = 16). Nothing
        /// here computes that relation, so editing one value leaves the others unchanged.
        /// </summary>
        public const int YOKO_PROG_STEP = 2;
        public const int YOKO_PROG_COUNT = 8;
        public const int YOKO_TOTAL_COUNT = 16;

        #endregion
        /// <summary>
        /// Point is a struct, so every read of this readonly field yields a copy, and callers
        /// cannot alter the stored location.
        /// </summary>
        public static readonly Point PAGE_PANEL_LOCATION = new Point(88, 112);

        public const string XML_DATA_TYPE_STRING = "ST";

        #region SQL文

        /// <summary>
        /// {0} is a column name, and the brackets are added here; for example,
        /// string.Format(SQL_CREATE_ITEM_TEMP_ST, "個人_性別") gives "[個人_性別] nvarchar(256),\r\n". Each
        /// fragment ends in a comma, so the last one joined into a column list leaves a trailing
        /// comma.
        /// </summary>
        public const string SQL_CREATE_ITEM_TEMP = "[{0}]  varchar(256),\r\n";
        /// <summary>
        /// nvarchar stores Unicode text regardless of collation code page, while varchar depends on
        /// it, which matters for Japanese values.
        /// </summary>
        public const string SQL_CREATE_ITEM_TEMP_ST = "[{0}] nvarchar(256),\r\n";

        #endregion
         
    }
}
