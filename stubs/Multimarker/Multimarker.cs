// 代替品: ホストプログラム Multimarker の、プラグインが呼ぶ型とメンバーだけ。
// Multimarker そのものは作り直しません。データベースはプラグインの clsDataBase と同じサーバー・データベースを使います。
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using mm50simple;

namespace Norrevo.Multimarker.Utils
{
    /// <summary>プラグインの基底クラス</summary>
    public abstract class mmPluginBase
    {
        public abstract void doExec(mmPluginParameter pa, int nType);
        public abstract void doInit();
        public abstract void doShow(mmPluginParameter pa);
    }

    /// <summary>ホストがプラグインに渡すパラメータ</summary>
    public class mmPluginParameter
    {
        public object 親フォーム;
        public mm団体 団体;
        public DateTime 健診年度;
    }

    /// <summary>呼び出し元アセンブリの属性を返します</summary>
    public static class mm50DllUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string myAppTitle()
        {
            var a = Assembly.GetCallingAssembly().GetCustomAttribute<AssemblyTitleAttribute>();
            return a == null ? "" : a.Title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string myAppDescription()
        {
            var a = Assembly.GetCallingAssembly().GetCustomAttribute<AssemblyDescriptionAttribute>();
            return a == null ? "" : a.Description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string myAppVersion()
        {
            return "Ver " + Assembly.GetCallingAssembly().GetName().Version.ToString();
        }
    }

    /// <summary>実行環境（アイコン・テーマ色）</summary>
    public static class 実行環境
    {
        public static Icon AppIcon
        {
            get { return SystemIcons.Application; }
        }

        public static class 色設定
        {
            public static Color rz20テーマ色(int no)
            {
                return no == 2 ? Color.FromArgb(0, 102, 153) : Color.FromArgb(240, 244, 248);
            }
        }
    }
}

namespace Norrevo.Multimarker.Utils.mm50filter
{
    /// <summary>名前付きの抽出条件</summary>
    public class mm名前付き条件
    {
        public string Title { get; set; }
        public string Sql { get; set; }
    }
}

namespace Norrevo.Multimarker.Utils.Logging
{
    /// <summary>操作ログ（MM_LOG か一時フォルダの mm50.log に1行ずつ追記）</summary>
    public static class mm50Log
    {
        public static string LogPath = Environment.GetEnvironmentVariable("MM_LOG") ?? Path.Combine(Path.GetTempPath(), "mm50.log");

        public static void doSave(mm団体 団体, string title, string message)
        {
            File.AppendAllText(LogPath, string.Format("{0:yyyy/MM/dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.Now, 団体 == null ? "" : 団体.名称, title, message, Environment.NewLine));
        }
    }
}

namespace mm50simple
{
    /// <summary>団体（健診データのテーブル群を持つ単位）</summary>
    public class mm団体
    {
        public int 団体番号;
        public string 名称;
        public mm団体Tables Tables;
        public mm保健指導Tables Tables保健指導;

        public mm団体(int no, string name)
        {
            団体番号 = no;
            名称 = name;
            Tables = new mm団体Tables(no);
            Tables保健指導 = new mm保健指導Tables(no);
        }

        /// <summary>mm40_団体 から団体を読みます</summary>
        public static mm団体 getInstance(int no)
        {
            DataTable dt = mm40Database.doSqlQuery("select [名称] from [mm40_団体] where [団体番号] = " + no);
            return new mm団体(no, mm40Database.sqlCString(dt.Rows[0][0]));
        }
    }

    public class mm団体Tables
    {
        public string sql健診;
        public string sql共通;

        public mm団体Tables(int no)
        {
            sql健診 = string.Format("mm40_d{0:D3}_健診", no);
            sql共通 = string.Format("mm40_d{0:D3}_共通_v", no);
        }
    }

    public class mm保健指導Tables
    {
        public string sql保健指導;

        public mm保健指導Tables(int no)
        {
            sql保健指導 = string.Format("mm40_d{0:D3}_保健指導", no);
        }
    }

    /// <summary>Multimarker データベースへの問い合わせ</summary>
    public static class mm40Database
    {
        public static string ConnectionString = "Data Source=localhost\\MULTIMARKER2010;Initial Catalog=multimarker;User ID=multimarker;Password=multimarker;Connection Timeout=0";

        public static DataTable doSqlQuery(string sql)
        {
            using (SqlConnection con = new SqlConnection(ConnectionString))
            using (SqlDataAdapter da = new SqlDataAdapter(sql, con))
            {
                da.SelectCommand.CommandTimeout = 0;
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        public static int doSqlExec(string sql)
        {
            using (SqlConnection con = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(sql, con))
            {
                command.CommandTimeout = 0;
                con.Open();
                return command.ExecuteNonQuery();
            }
        }

        public static int sqlCInt(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return 0;
            }
            int ret;
            return int.TryParse(value.ToString(), out ret) ? ret : (int)Convert.ToDouble(value);
        }

        public static string sqlCString(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }
    }
}

namespace mm50toolbox
{
    /// <summary>ヘルプボタン（ヘルプの場所と題名を示すだけの代役）</summary>
    public class ucHelp : UserControl
    {
        private readonly Label label = new Label();

        public string mmHelpPath { get; set; }
        public string mmTitle { get; set; }

        public ucHelp()
        {
            label.Text = "?";
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Click += (s, e) => MessageBox.Show(Path.Combine(mmHelpPath ?? "", (mmTitle ?? "") + ".pdf"), mmTitle);
            Controls.Add(label);
        }
    }
}
