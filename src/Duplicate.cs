/*
 * Defines a three-member enum; Default is zero, so unset fields and variables of this type hold
 * it.
 */
#region

using mm60PlgSv連合会取り込み.Properties;

#endregion

namespace mm60PlgSv連合会取り込み
{
    #region

    #endregion

    public enum Duplicate
    {
        Default = 0,
        KojinNo = 1,
        KojinInfo = 2
    }
}
