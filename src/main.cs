/*
 * Runs a two-page wizard for the plugin. The constructor calls doCreateTable for each work table
 * and view and replaceProcedure for two stored procedures. Load then copies the group and fiscal
 * year from the plugin into the form, both pages and a counting engine. Next moves from the read
 * page to the write page only after the error, unimported-data and data-count checks all pass, and
 * Back returns to the read page. Closing asks for confirmation and cancels both pages; the reset
 * link drops every work object, resets saved settings and closes the form, with doReset skipping
 * the close prompt.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using Norrevo.Multimarker.Utils.mm50filter;
using mm50simple;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.VisualBasic.FileIO;
using Norrevo.Multimarker.Utils.Logging;
using Norrevo.Multimarker.Utils;

namespace mm60PlgSv連合会取り込み
{
    public partial class FormMain : Form
    {

        /// <summary>
        /// Assigned by mmPlugin.doShow after construction and before Show; FormMain_Load
        /// dereferences it, so it must be set before the form loads.
        /// </summary>
        internal mmPlugin mmActivePlugin;

        /// <summary>
        /// mmPlugin.doShow copies this into its own status as soon as the non-modal Show call
        /// returns.
        /// </summary>
        internal int mmStatus;

        /// <summary>
        /// Filled in Load from the plugin and handed to ucWrite, ucRead and the counting engine, so
        /// all of them hold the same group object.
        /// </summary>
        mm50simple.mm団体 mmActive団体;

        #region メイン画面

        // メッセージ表示
        public string MainMessage { 
            // Public so code outside the form can put text in the red message label.
            get { return lblMainMessage.Text; }
            set { lblMainMessage.Text = value; }
        }

        // cmdNext Enabled変更
        public void cmdNextEnable(bool enabled)
        {
            cmdNext.Enabled = enabled;
        }

        // cmdBack Enabled変更
        public void cmdBackEnable(bool enabled)
        {
            cmdBack.Enabled = enabled;
        }

        #endregion


        /// <summary>
        /// Created in Load and given the active group; nothing else in this file calls it.
        /// </summary>
        private mmEngカウント mmEngCount;

        /// <summary>
        /// Set to true only by the reset link, just before Close, so FormMain_FormClosing skips its
        /// prompt and does not cancel the pages a second time after doAllReset.
        /// </summary>
        private bool doReset;

        /// <summary>
        /// Stays at the default DateTime until Load copies the year from the plugin.
        /// </summary>
        DateTime mm健診年度 = new DateTime();

        public FormMain()
        {
            InitializeComponent();

            // Runs after InitializeComponent has built the page controls but before Load; a
            // failure only shows a message box, and construction continues.
            doInit();

            doReset = false;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            this.Icon = 実行環境.AppIcon;
            this.BackColor = 実行環境.色設定.rz20テーマ色(1);
            this.panelLeft.BackColor = 実行環境.色設定.rz20テーマ色(2);

            // Throws NullReferenceException if mmActivePlugin was not assigned before the form
            // loads.
            this.labelVersion.Text = mmActivePlugin.Version;

            this.Text = mmActivePlugin.タイトル;
            this.labelタイトル.Text = this.Text;
            this.label説明.Text = mmActivePlugin.説明;
            // Back is moved onto Next's position and hidden; doPageChange then shows exactly one
            // of the two, so they share one spot.
            this.cmdBack.Left = this.cmdNext.Left;
            this.cmdBack.Visible = false;

            mmActive団体 = mmActivePlugin.xActive団体;
            this.mm健診年度 = mmActivePlugin.x健診年度;
            this.label団体.Text = mmActive団体.名称;

            this.ucWrite.mmActive団体 = mmActive団体;

            // メモリ集計作成
            mmEngCount = new mmEngカウント();
            mmEngCount.mmActive団体 = this.mmActive団体;

            this.ucRead.mmActive団体 = this.mmActive団体;

            mm50Log.doSave(mmActive団体, this.Text, "FormMain Load");
        }

        #region データ処理
        /// <summary>
        /// Calls doCreateTable with the false flag for each table, then replaceProcedure for the
        /// two procedures. There is no per-call catch, so the first exception skips every later
        /// object, and its message is shown.
        /// </summary>
        private void doInit()
        {
            try
            {
                clsDataAccess.doCreateTable(clsConst.TABLE_FKAC131, clsCreateTable.getFKAC131TableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_FKAC163, clsCreateTable.getFKAC163TableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_FKAC164, clsCreateTable.getFKAC164TableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_TKAB051, clsCreateTable.getTKAB051TableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_TKAB061, clsCreateTable.getTKAB061TableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_LOG, clsCreateTable.getLogTableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_SETTING, clsCreateTable.getSettingTableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_SETTING_MAP, clsCreateTable.getSettingMapTableSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_KENSHIN_KK_V, clsCreateTable.getKenshinKKViewSql(), false);
                clsDataAccess.doCreateTable(clsConst.TABLE_FKAC167_SETTING, clsCreateTable.getFKAC167SettingTableSql(), false);

                clsDataAccess.replaceProcedure(clsConst.SP_WAREKI_CHANGE, clsCreateTable.getWarekiChangeSql());
                clsDataAccess.replaceProcedure(clsConst.SP_ZERO_PADDING, clsCreateTable.getZeroPaddingSql());

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();

        }

        private void xShow()
        {
        }

        /// <summary>
        /// Guards run in this order: error statuses, then rows not yet imported, then minimum data.
        /// Each failed guard selects the matching rows or warns and returns before the page
        /// changes.
        /// </summary>
        private void cmdNext_Click(object sender, EventArgs e)
        {
            try
            {
                // エラーがある場合は、次へに処理を行わさせない
                if (clsFunc.existsError(6) || clsFunc.existsError(5) || clsFunc.existsError(StatusBit.Error))
                {
                    this.ucRead.selectErrorRow(5);
                    MessageBox.Show(string.Format("エラーがある為[{0}]処理は行えません{1}先にエラーを解決してください", cmdNext.Text, "\r\n"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // 未取り込みのデータが存在する場合もダメ
                if (clsFunc.existsError(StatusBit.Start))
                {
                    this.ucRead.selectErrorRow(StatusBit.Start);
                    MessageBox.Show(string.Format("未取り込みのデータが存在する為、[{0}]処理が行えません{1}先に[取り込み]を行ってください。", cmdNext.Text, "\r\n"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // 最低限のテーブル(FKAC・TKAB)が揃っていないと遷移させない
                if (!isNext())
                {
                    MessageBox.Show(string.Format("FKAC131 または {0}FKAC163 か FKAC167 が未取り込みの為、{0}[次へ]の処理は行えません{0}先に取り込みを行ってください。", "\r\n"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The page changes before createYoboData runs, so if it throws, the form stays on
                // the write page with the error shown.
                this.doPageChange(true);

                this.ucWrite.createYoboData();

            }
            catch (Exception ex) 
            { 
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        private void cmdBack_Click(object sender, EventArgs e)
        {
            doPageChange(false);
        }

        /// <summary>
        /// Passing true shows the write page and Back; false shows the read page and Next. In each
        /// pair exactly one is visible and enabled. The width fills the form minus 8: with Width
        /// 800 and a new Left of 88 it becomes 704.
        /// </summary>
        private void doPageChange(bool callNextBtnFlg)
        {
            this.ucWrite.Location = clsConst.PAGE_PANEL_LOCATION;
            this.ucWrite.Width = (this.Width - this.ucWrite.Left) - 8;

            this.cmdNext.Enabled = !callNextBtnFlg;
            this.cmdBack.Enabled = callNextBtnFlg;

            this.ucRead.Visible = !callNextBtnFlg;
            this.ucWrite.Visible = callNextBtnFlg;

            this.cmdNext.Visible = !callNextBtnFlg;
            this.cmdBack.Visible = callNextBtnFlg;
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // After a reset the pages were already cancelled in doAllReset, so the close goes
            // through without a prompt.
            if (doReset){
                return;
            }

            // Any answer other than Yes cancels the close and leaves both pages untouched.
            DialogResult result = MessageBox.Show(string.Format(clsConst.MSG_APP_CLOSE, this.Text), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

            if (result != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                // If either cancel throws, the error is shown but the form still closes; ucWrite
                // is skipped when ucRead throws.
                this.ucRead.doCancel();
                this.ucWrite.doCancel();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            GC.Collect(); // ガベージコレクタに不要なオブジェクトを回収させる 

        }

        /// <summary>
        /// Uses one count query for all types and needs FKAC131 plus FKAC163 or FKAC167. Example:
        /// counts 10, 0 and 3 give true; a FKAC131 count of 0 gives false whatever the others are.
        /// </summary>
        private bool isNext()
        {
            // ここで行わないとT/F判定他処理が行えない
            DataTable dt = clsDataAccess.getDataTypeCount();

            int cntFkac131 = clsFunc.getDataTypeCount(clsConst.CSV_TYPE_FKAC131, dt);

            int cntFkac163 = clsFunc.getDataTypeCount(clsConst.CSV_TYPE_FKAC163, dt);
            int cntFkac167 = clsFunc.getDataTypeCount(clsConst.CSV_TYPE_FKAC167, dt);

            return (cntFkac131 > 0 && (cntFkac163 > 0 || cntFkac167 > 0));

        }

        private void cmdInit_Click(object sender, EventArgs e)
        {
        }

        #region データ表示

        public void pnlSettingCommentVisible(bool visibled)
        {
        }

        #endregion

        private void chkAllowReset_CheckedChanged(object sender, EventArgs e)
        {
            // The link is disabled in the designer and is enabled only while the box is checked,
            // so a reset takes two deliberate actions.
            this.lnkReset.Enabled = this.chkAllowReset.Checked;
        }

        private void lnkReset_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The default button is Button2, so pressing Enter answers No.
            DialogResult result = MessageBox.Show(string.Format("全ての処理を終了して、初期状態に戻しますか？{1}初期に戻した場合は、画面も閉じられます", this.Text, "\r\n"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

            if (result != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // Even if the reset throws, doReset is set and the form closes without the close
                // prompt.
                doAllReset();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.doReset = true;

            this.Close();
                  
            
        }


        /// <summary>
        /// 初期に戻す（画面・処理・設定を初期化し、作業テーブルを削除）
        /// </summary>
        internal void doAllReset()
        {
                // 画面初期化
                doPageChange(false);

                // 処理初期化
                this.ucRead.doCancel();
                // Both pages are cancelled before their tables are dropped.
                this.ucWrite.doCancel();

                // 設定の初期化
                 Properties.Settings.Default.Reset();
                 // Reset returns FolderPath, SettingMode and SettingData to their defaults, and
                 // Save writes them, so the next run starts from the default folder path and mode.
                 Properties.Settings.Default.Save();

                // テーブル削除
                clsDataAccess.dropTable(clsConst.TABLE_FKAC131);
                // No drop has its own catch, so the first failure skips the rest, and
                // lnkReset_LinkClicked shows the error.
                clsDataAccess.dropTable(clsConst.TABLE_FKAC163);
                clsDataAccess.dropTable(clsConst.TABLE_FKAC164);
                clsDataAccess.dropTable(clsConst.TABLE_TKAB051);
                clsDataAccess.dropTable(clsConst.TABLE_TKAB061);
                clsDataAccess.dropTable(clsConst.TABLE_FKAC167);
                clsDataAccess.dropTable(clsConst.TABLE_FKAC167_SETTING);
                clsDataAccess.dropTable(clsConst.TABLE_LOG);
                clsDataAccess.dropTable(clsConst.TABLE_SETTING);
                clsDataAccess.dropTable(clsConst.TABLE_SETTING_MAP);

                // 一時テーブル削除
                clsDataAccess.dropTable(clsConst.TABLE_YOKONARABI);
                // The KENSHIN view and the two procedures are recreated by doInit the next time a
                // form is constructed.
                clsDataAccess.dropView(clsConst.TABLE_YOKONARABI_SAVE_V);
                clsDataAccess.dropView(clsConst.TABLE_YOKONARABI_VIEW_V);
                clsDataAccess.dropView(clsConst.TABLE_KENSHIN_KK_V);
                clsDataAccess.dropProcedure(clsConst.SP_WAREKI_CHANGE);
                clsDataAccess.dropProcedure(clsConst.SP_ZERO_PADDING);

        }
    }
}
