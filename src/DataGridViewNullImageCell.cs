/*
 * Defines bit flags for a file's import status, and an image cell whose formatted value and
 * new-row value are always null, so the grid has no image to paint for it.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace mm60PlgSv連合会取り込み
{
    /// <summary>
    /// Each value is its own bit, so one status can hold several at once; clsFunc.isStatus tests a
    /// flag with a bitwise AND, which for Start (0) is always false.
    /// </summary>
    public class StatusBit{
        public const int Start      = 0;   // 始まり
        public const int FileLoad   = 1;   // ファイル読み込みOK
        public const int Yokonarabi = 2;   // 横並び反映OK
        public const int Error      = 4;   // エラー
    }

    public class DataGridViewNullImageCell : DataGridViewImageCell
    {
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return null;
        }

        public override object DefaultNewRowValue
        {
            get
            {
                return null;
            }
        }
    }
}
