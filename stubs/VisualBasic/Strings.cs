// 代替品: Microsoft.VisualBasic.Strings.StrConv (Debian の Mono には Microsoft.VisualBasic が無いため)。
// Wide は半角を全角に、Narrow は全角を半角に変換します（英数記号・空白・カタカナ）。
using System.Text;

namespace Microsoft.VisualBasic
{
    /// <summary>
    /// Only None, Wide and Narrow are defined here, while the library's enum also has members such
    /// as UpperCase, LowerCase, Hiragana and Katakana.
    /// </summary>
    public enum VbStrConv
    {
        None = 0,
        Wide = 4,
        Narrow = 8
    }

    public static class Strings
    {
        private const string HALF_KANA = "｡｢｣､･ｦｧｨｩｪｫｬｭｮｯｰｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜﾝﾞﾟ";
        private const string WIDE_KANA = "。「」、・ヲァィゥェォャュョッーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン゛゜";
        private const string DAKUTEN_BASE = "カキクケコサシスセソタチツテトハヒフヘホウ";
        private const string DAKUTEN = "ガギグゲゴザジズゼゾダヂヅデドバビブベボヴ";
        private const string HANDAKUTEN_BASE = "ハヒフヘホ";
        private const string HANDAKUTEN = "パピプペポ";

        /// <summary>
        /// localeID is ignored here, whereas the library uses it for the mapping, and any
        /// conversion other than Wide or Narrow copies the text unchanged.
        /// </summary>
        public static string StrConv(string str, VbStrConv conversion, int localeID = 0)
        {
            if (str == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(str.Length);
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (conversion == VbStrConv.Wide)
                {
                    sb.Append(toWide(str, ref i));
                }
                else if (conversion == VbStrConv.Narrow)
                {
                    sb.Append(toNarrow(c));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private static string toWide(string str, ref int i)
        {
            char c = str[i];
            if (c == ' ')
            {
                return "　";
            }
            if (c >= '!' && c <= '~')
            {
                return ((char)(c + 0xFEE0)).ToString();
            }
            int k = HALF_KANA.IndexOf(c);
            if (k < 0)
            {
                return c.ToString();
            }
            char wide = WIDE_KANA[k];
            if (i + 1 < str.Length)
            {
                if (str[i + 1] == 'ﾞ' && DAKUTEN_BASE.IndexOf(wide) >= 0)
                {
                    i++;
                    return DAKUTEN[DAKUTEN_BASE.IndexOf(wide)].ToString();
                }
                if (str[i + 1] == 'ﾟ' && HANDAKUTEN_BASE.IndexOf(wide) >= 0)
                {
                    i++;
                    return HANDAKUTEN[HANDAKUTEN_BASE.IndexOf(wide)].ToString();
                }
            }
            return wide.ToString();
        }

        private static string toNarrow(char c)
        {
            if (c == '　')
            {
                return " ";
            }
            if (c >= '！' && c <= '～')
            {
                return ((char)(c - 0xFEE0)).ToString();
            }
            int k = DAKUTEN.IndexOf(c);
            if (k >= 0)
            {
                return HALF_KANA[WIDE_KANA.IndexOf(DAKUTEN_BASE[k])] + "ﾞ";
            }
            k = HANDAKUTEN.IndexOf(c);
            if (k >= 0)
            {
                return HALF_KANA[WIDE_KANA.IndexOf(HANDAKUTEN_BASE[k])] + "ﾟ";
            }
            k = WIDE_KANA.IndexOf(c);
            return k >= 0 ? HALF_KANA[k].ToString() : c.ToString();
        }
    }
}
