// 起動用の代役: ホスト Multimarker の役だけを行う短いホストプログラム。
// ホスト画面を開き、団体を Multimarker データベースから読んで、プラグインの doShow を呼びます。
using System;
using System.Drawing;
using System.Windows.Forms;
using mm50simple;
using Norrevo.Multimarker.Utils;

namespace MultimarkerHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form host = new Form { Text = "Multimarker", Size = new Size(1100, 760) };
            host.Controls.Add(new Label { Text = "Multimarker（代役のホスト）", AutoSize = true, Location = new Point(12, 12) });
            host.Shown += (s, e) =>
            {
                DateTime today = DateTime.Today;
                mmPluginParameter pa = new mmPluginParameter();
                pa.親フォーム = host;
                pa.団体 = mm団体.getInstance(args.Length > 0 ? int.Parse(args[0]) : 1);
                pa.健診年度 = new DateTime(today.Month < 4 ? today.Year - 1 : today.Year, 4, 1);
                new mm60PlgSv連合会取り込み.mmPlugin().doShow(pa);
            };
            Application.Run(host);
        }
    }
}
