// 代替品: Microsoft.VisualBasic.FileIO.TextFieldParser (Debian の Mono には Microsoft.VisualBasic が無いため)。
// プラグインが呼ぶメンバーだけを持ち、区切り文字とダブルクォートで囲まれた項目を読み分けます。
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.VisualBasic.FileIO
{
    public enum FieldType
    {
        Delimited = 0,
        FixedWidth = 1
    }

    public class TextFieldParser : IDisposable
    {
        private TextReader reader;

        /// <summary>
        /// TextFieldType is only stored here, so FixedWidth input is still split on delimiters,
        /// unlike the real class.
        /// </summary>
        public FieldType TextFieldType { get; set; }

        public string[] Delimiters { get; set; }

        public TextFieldParser(string path, Encoding defaultEncoding)
        {
            reader = new StreamReader(path, defaultEncoding);
            // The real class starts with no delimiters and throws on ReadFields until they are
            // set, whereas this stub starts with a comma.
            Delimiters = new string[] { "," };
        }

        public bool EndOfData
        {
            get { return reader == null || reader.Peek() < 0; }
        }

        /// <summary>
        /// 1レコード分の項目を返します（クォート内の区切り文字・改行・"" を扱います）
        /// </summary>
        public string[] ReadFields()
        {
            // Unlike the real class, this stub returns a blank line as one empty field instead of
            // skipping it, and trims no white space from fields.
            if (EndOfData)
            {
                return null;
            }

            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            bool atStart = true;
            string line = reader.ReadLine();
            int i = 0;
            while (true)
            {
                if (i >= line.Length)
                {
                    if (quoted && reader.Peek() >= 0)
                    {
                        field.Append("\n");
                        line = reader.ReadLine();
                        i = 0;
                        continue;
                    }
                    fields.Add(field.ToString());
                    break;
                }

                char c = line[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            field.Append('"');
                            i += 2;
                            continue;
                        }
                        quoted = false;
                        i++;
                        continue;
                    }
                    field.Append(c);
                    i++;
                    continue;
                }

                string delimiter = getDelimiterAt(line, i);
                if (delimiter != null)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    atStart = true;
                    i += delimiter.Length;
                    continue;
                }

                if (c == '"' && atStart && field.ToString().Trim().Length == 0)
                {
                    field.Clear();
                    quoted = true;
                    atStart = false;
                    i++;
                    continue;
                }

                atStart = false;
                field.Append(c);
                i++;
            }
            return fields.ToArray();
        }

        private string getDelimiterAt(string line, int index)
        {
            foreach (string delimiter in Delimiters)
            {
                if (string.CompareOrdinal(line, index, delimiter, 0, delimiter.Length) == 0)
                {
                    return delimiter;
                }
            }
            return null;
        }

        public void Close()
        {
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
