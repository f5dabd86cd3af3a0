/*
 * Builds the side-by-side data from the imported files, sorts its records into new, duplicate and
 * unknown, registers one of these groups against mmActive団体's tables, and exports the shown rows
 * to CSV. Long work goes through doStartThread: it attaches progress handlers to a
 * clsAbstractThread, disables the buttons and starts a background thread. The end handlers copy
 * the event values and pass them through clsFunc.doInvoke to doYokonarabiEnd or doRegisterEnd,
 * which call doEndThread to enable the controls again. Duplicate-key and assignment settings are
 * checked against each other, saved, and then doResort runs either a full merge or only a new
 * sort. After a successful register, doConfig sorts again while keepMessage keeps the register
 * message on screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace mm60PlgSv連合会取り込み
{
    /// <summary>
    /// 書き込み画面: 横並び（新規/重複/不明の選り分け）、新規と重複・割り当ての設定、登録、CSV出力
    /// </summary>
    public partial class ucWrite : UserControl
    {
        /// <summary>
        /// 登録先の団体
        /// </summary>
        internal mm50simple.mm団体 mmActive団体;

        #region 処理状態

        /// <summary>
        /// 実行中の処理（横並び／登録）
        /// </summary>
        private clsAbstractThread runThread;

        /// <summary>
        /// 実行中のスレッド
        /// </summary>
        private Thread workThread;

        /// <summary>
        /// 中断の指示
        /// </summary>
        private volatile bool isCancel;

        /// <summary>
        /// 処理の間も表示し続けるメッセージ（登録後の選り分けの間の、登録のメッセージ）
        /// </summary>
        private string keepMessage;

        /// <summary>
        /// 処理中かどうか
        /// </summary>
        internal bool IsRunning { get; private set; }

        /// <summary>
        /// 新規・重複・不明の件数（横並びの終了時の e.paramDic）
        /// </summary>
        internal Dictionary<string, object> CountDic { get; private set; }

        /// <summary>
        /// 自動補正ログのパス（作っていなければ空）
        /// </summary>
        internal string ConvertLogPath { get; private set; }

        /// <summary>
        /// 表示中の横並びデータ
        /// </summary>
        internal DataTable YokonarabiData { get; private set; }

        /// <summary>
        /// 登録が例外で終わったかどうか
        /// </summary>
        internal bool IsSaveError { get; private set; }

        /// <summary>
        /// 自動補正ログの出力先（空の場合は取り込みフォルダ）
        /// </summary>
        internal string OutputFolder = "";

        #endregion

        /// <summary>
        /// 個人識別項目に選べる連合会の項目（健診実施年月日は常に照合するので除く）
        /// </summary>
        private static readonly string[] KOJIN_INFO_ITEMS = clsConst.ITEM_CHANGE_DIC.Keys.Where(k => k != "[健診実施年月日]").ToArray();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ucWrite()
        {
            InitializeComponent();

            // ConvertLogPath starts as "", so doShowCount's Length check never meets null.
            ConvertLogPath = "";

            // A blank item comes first, so a row can show no choice. doShowDuplicate falls back to
            // "" when a saved value is not in the list.
            this.colDupSystem.Items.Add("");
            this.colDupSystem.Items.AddRange(clsConst.MULTI_MARKER_KEY);

            // The assignment combo has the same blank first item, which doShowWariate uses for
            // columns it does not recognize.
            this.colWariateSystem.Items.Add("");
            this.colWariateSystem.Items.AddRange(clsConst.SETTING_MAP_DATA);
        }

        /// <summary>
        /// メッセージボックスの題名（親画面の題名）
        /// </summary>
        private string Title
        {
            get
            {
                // Returns an empty title while the control is not on a form.
                Form frm = this.FindForm();
                return frm == null ? "" : frm.Text;
            }
        }

        #region 横並び

        /// <summary>
        /// 画面を開いて、横並びデータを作成する（FormMain の[次へ]）
        /// </summary>
        public void createYoboData()
        {
            // The page is reset before the merge starts. This clears CountDic and the grid and
            // shows zero counts while the thread runs.
            doInitPage();
            doMerge();
        }

        /// <summary>
        /// 取り込んだファイルを横並びにまとめて、新規/重複/不明に選り分ける
        /// </summary>
        internal void doMerge()
        {
            // Runs the full doRun of a new thread. Its end goes to doYokonarabiEnd, which stores
            // the counts.
            clsYokonarabiThread th = getYokonarabiThread();
            doStartThread(th, th.doRun, yokonarabi_processEnd);
        }

        /// <summary>
        /// 今の設定で新規/重複/不明を選り分け直す
        /// </summary>
        /// <param name="keepMessage">選り分けの間も表示し続けるメッセージ</param>
        internal void doConfig(string keepMessage = null)
        {
            // Runs only the sorting step, with the current settings, on a new thread object.
            clsYokonarabiThread th = getYokonarabiThread();
            doStartThread(th, th.doConfig, yokonarabi_processEnd, keepMessage);
        }

        /// <summary>
        /// 設定を変えた後に選り分け直す（まだ横並びが無い場合は横並びから）
        /// </summary>
        private void doResort()
        {
            // CountDic is set only when a merge ends with counts. While it is null, there is
            // nothing to sort again, so the full merge runs.
            if (CountDic == null)
            {
                doMerge();
            }
            else
            {
                doConfig();
            }
        }

        /// <summary>
        /// 横並び処理を設定して取得
        /// </summary>
        /// <returns></returns>
        private clsYokonarabiThread getYokonarabiThread()
        {
            // getDuplicateDic can throw in Default mode. This happens before any thread starts, so
            // the caller's catch shows the message.
            clsYokonarabiThread th = new clsYokonarabiThread();
            th.DuplicateDic = getDuplicateDic();
            th.TblKenshin = mmActive団体.Tables.sql健診;
            th.TblKyotsu_v = mmActive団体.Tables.sql共通;
            th.OutputFolder = getOutputFolder();
            return th;
        }

        /// <summary>
        /// 自動補正ログの出力先を取得
        /// </summary>
        /// <returns></returns>
        private string getOutputFolder()
        {
            // The output folder is chosen in order: OutputFolder, then the saved import folder,
            // then the system temp folder.
            if (OutputFolder.Length > 0)
            {
                return OutputFolder;
            }
            if (!string.IsNullOrEmpty(Properties.Settings.Default.FolderPath))
            {
                return Properties.Settings.Default.FolderPath;
            }
            return Path.GetTempPath();
        }

        /// <summary>
        /// 横並び処理の終了（処理スレッド）
        /// </summary>
        private void yokonarabi_processEnd(object sender, clsProgressEvent e)
        {
            // The message and parameters are copied from the event before the switch to the UI
            // thread.
            string message = e.Message;
            Dictionary<string, object> param = e.paramDic;
            clsFunc.doInvoke(this, () => doYokonarabiEnd(message, param));
        }

        /// <summary>
        /// 横並び処理の終了: メッセージ、件数、補正ログ、データを表示
        /// </summary>
        /// <param name="message">終了メッセージ</param>
        /// <param name="param">件数（エラー・中断の場合はnull）</param>
        private void doYokonarabiEnd(string message, Dictionary<string, object> param)
        {
            try
            {
                // The end message is shown first; doEndThread may replace it with keepMessage.
                this.lblMessage.Text = message;

                // A null param leaves the previous counts and grid unchanged.
                if (param != null)
                {
                    CountDic = param;
                    // If the result has no convertLog entry, the previous log path is kept.
                    ConvertLogPath = param.ContainsKey("convertLog") ? param["convertLog"].ToString() : ConvertLogPath;
                    // The counts are shown before doEndThread, because doControlEnable reads them
                    // to decide the Insert and Update buttons.
                    doShowCount();
                    doShowData();
                }
            }
            catch (Exception ex)
            {
                // A failure while showing data is reported on the label; doEndThread still runs
                // below.
                this.lblMessage.Text = ex.Message;
            }

            // Called outside the try block, so the controls are enabled again even when showing
            // the data fails.
            doEndThread();
        }

        #endregion

        #region 登録

        /// <summary>
        /// 新規分（DUP_INSERT）または重複分（DUP_UPDATE）をマルチマーカーに登録する
        /// </summary>
        /// <param name="kbn">clsDBSaveThread.DUP_INSERT / DUP_UPDATE</param>
        internal void doRegister(string kbn)
        {
            // A new save thread is made for each register, with the duplicate keys taken from the
            // current settings.
            clsDBSaveThread th = new clsDBSaveThread();
            th.DuplicateDic = getDuplicateDic();
            th.TblKenshin = mmActive団体.Tables.sql健診;
            // The monshin table name is derived from the selected group's 団体番号.
            th.TblMonshin = clsFunc.getMonshinTableName(mmActive団体.団体番号);
            th.DuplicateKbn = kbn;

            // The error label and flag are reset before the run, so a failure from an earlier run
            // is not shown again.
            this.lblError.Visible = false;
            IsSaveError = false;

            doStartThread(th, th.doRun, dbSave_processEnd);
        }

        /// <summary>
        /// 登録の終了（処理スレッド）
        /// </summary>
        private void dbSave_processEnd(object sender, clsProgressEvent e)
        {
            // The values are copied before the switch to the UI thread.
            string message = e.Message;
            bool isException = e.IsException;
            clsFunc.doInvoke(this, () => doRegisterEnd(message, isException));
        }

        /// <summary>
        /// 登録の終了: メッセージを表示し、登録できた場合は登録後のデータで選り分け直す
        /// </summary>
        /// <param name="message">終了メッセージ</param>
        /// <param name="isException">例外で終わったか</param>
        private void doRegisterEnd(string message, bool isException)
        {
            // isCancel is read before doConfig, because the next doStartThread resets it to false.
            bool canceled = isCancel;

            this.lblMessage.Text = message;
            // doEndThread must run before doConfig. Run afterwards, it would clear runThread and
            // IsRunning for the sorting run that has just started.
            doEndThread();

            // An exception after a cancel does not count as a save error. In both cases the data
            // is not sorted again.
            if (isException)
            {
                if (!canceled)
                {
                    IsSaveError = true;
                    this.lblError.Text = clsConst.ERR_MSG_DATA_SAVE;
                    this.lblError.Visible = true;
                }
                return;
            }

            // 登録した行が次は重複になるよう、選り分け直す（登録のメッセージは表示したまま）
            try
            {
                // The register message is passed as the kept message, so progress updates during
                // the sort leave it on the label.
                doConfig(message);
            }
            catch (Exception ex)
            {
                this.lblMessage.Text = ex.Message;
            }
        }

        #endregion

        #region 処理スレッド

        /// <summary>
        /// 処理をスレッドで開始する
        /// </summary>
        /// <param name="th">処理</param>
        /// <param name="run">スレッドで実行するメソッド</param>
        /// <param name="endHandler">終了イベント</param>
        /// <param name="keep">処理の間も表示し続けるメッセージ</param>
        private void doStartThread(clsAbstractThread th, ThreadStart run, clsAbstractThread.EndEventHandler endHandler, string keep = null)
        {
            // The handle must exist before the worker calls doInvoke on this control.
            if (!this.IsHandleCreated)
            {
                this.CreateHandle();
            }

            // The shared state is set before the thread starts, so handlers and doCancel see the
            // current run.
            isCancel = false;
            keepMessage = keep;
            IsRunning = true;
            runThread = th;

            // Each run uses a new thread object, so the handlers are attached to it once.
            th.processStart += thread_processStart;
            th.processStatus += thread_processStatus;
            th.processEnd += endHandler;

            // Buttons are disabled before the thread starts, so a second run cannot begin in
            // between.
            doControlEnable(false);

            // This catch handles exceptions that escape run without passing through the end event.
            // It still sets the message and calls doEndThread on the UI thread.
            workThread = new Thread(() =>
            {
                try
                {
                    run();
                }
                catch (Exception ex)
                {
                    // 処理の外で起きた例外も画面に返す
                    string message = ex.Message;
                    clsFunc.doInvoke(this, () =>
                    {
                        this.lblMessage.Text = message;
                        doEndThread();
                    });
                }
            });
            // As a background thread, the worker does not keep the process alive when the
            // application closes.
            workThread.IsBackground = true;
            workThread.Start();
        }

        /// <summary>
        /// 処理の開始（処理スレッド）
        /// </summary>
        private void thread_processStart(object sender, clsProgressEvent e)
        {
            // 開始時に中断フラグが戻されるので、開始前の中断の指示を立て直す
            if (isCancel)
            {
                ((clsAbstractThread)sender).CancelFlg = true;
            }
            // Start events may carry a new TotalCount, so they update the progress bar the same
            // way as status events.
            doShowProgressAsync(e);
        }

        /// <summary>
        /// 処理の状況（処理スレッド）
        /// </summary>
        private void thread_processStatus(object sender, clsProgressEvent e)
        {
            doShowProgressAsync(e);
        }

        /// <summary>
        /// 進捗を画面スレッドで表示する
        /// </summary>
        /// <param name="e">進捗イベント</param>
        private void doShowProgressAsync(clsProgressEvent e)
        {
            int count = e.Count;
            int total = e.TotalCount;
            string message = e.Message;
            clsFunc.doInvoke(this, () =>
            {
                // A total of 0 becomes 1. The count is clamped into the range: 120 out of 100
                // shows 100.
                this.progressBar.Maximum = Math.Max(total, 1);
                this.progressBar.Value = Math.Max(0, Math.Min(count, this.progressBar.Maximum));
                // While keepMessage is set, every progress message is replaced by it.
                this.lblMessage.Text = keepMessage ?? message;
            });
        }


        /// <summary>
        /// 処理の終了
        /// </summary>
        private void doEndThread()
        {
            // Restores the kept message over any end message. After a register followed by a sort,
            // the label still shows the register result.
            if (keepMessage != null)
            {
                this.lblMessage.Text = keepMessage;
            }
            runThread = null;
            IsRunning = false;
            // The bar is reset to empty rather than left full.
            this.progressBar.Value = 0;
            doControlEnable(true);
        }

        /// <summary>
        /// 実行中の横並び・登録を確認なしで中断し、終わるのを待つ
        /// </summary>
        public void doCancel()
        {
            // isCancel is set first. If the worker has not reached processStart yet,
            // thread_processStart sets CancelFlg when it does.
            isCancel = true;

            clsAbstractThread th = runThread;
            if (th != null)
            {
                th.CancelFlg = true;
            }

            Thread t = workThread;
            // The join is skipped when called on the worker itself, and it waits without a
            // timeout.
            if (t != null && t.IsAlive && t != Thread.CurrentThread)
            {
                t.Join();
            }
        }

        #endregion

        #region 新規と重複

        /// <summary>
        /// 今の設定の重複判定項目を取得する（"[横並びの列]" → "[マルチマーカーの列]"）
        /// </summary>
        /// <returns></returns>
        internal Dictionary<string, string> getDuplicateDic()
        {
            // Builds the duplicate keys from the saved mode and the saved SettingData, not from
            // what is currently shown.
            return getDuplicateDic(clsFunc.getDuplicateProperty(), getSettingDataDic(Properties.Settings.Default.SettingData));
        }

        /// <summary>
        /// 重複判定項目を取得する
        /// </summary>
        /// <param name="mode">重複チェック判定</param>
        /// <param name="kojinInfo">個人識別項目（KojinInfo の場合）</param>
        /// <returns></returns>
        private Dictionary<string, string> getDuplicateDic(Duplicate mode, Dictionary<string, string> kojinInfo)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            switch (mode)
            {
                case Duplicate.KojinNo:
                    // Personal-number mode compares only the 個人番号 mapping.
                    dic.Add("[個人番号]", clsConst.ITEM_CHANGE_DIC["[個人番号]"]);
                    break;

                case Duplicate.KojinInfo:
                    // Copies the user's pairs as they are; checkDuplicateSetting has already
                    // checked them.
                    foreach (KeyValuePair<string, string> pair in kojinInfo)
                    {
                        dic.Add(pair.Key, pair.Value);
                    }
                    break;

                default:
                    // 団体の個人識別キー（マルチマーカーの列）を連合会の項目に置き換える
                    string[] keys = getKojinShikibetsuKey();
                    foreach (string key in keys)
                    {
                        // Searches ITEM_CHANGE_DIC by value: key X matches the entry whose value
                        // is "[X]". When no entry matches, the default pair has a null Key.
                        KeyValuePair<string, string> pair = clsConst.ITEM_CHANGE_DIC.FirstOrDefault(x => x.Value == "[" + key + "]");
                        if (pair.Key == null)
                        {
                            // One unmapped key empties the whole dictionary, so a partial key set
                            // is never used and the exception below is raised.
                            dic.Clear();
                            break;
                        }
                        dic[pair.Key] = pair.Value;
                    }
                    // An empty key list from the database also ends here and throws.
                    if (dic.Count <= 0)
                    {
                        throw new Exception(string.Format("団体の個人識別キー（{0}）では連合会のデータと照合できません。\r\n[新規と重複]の設定を変えてください。", string.Join("+", keys)));
                    }
                    break;
            }

            return dic;
        }

        /// <summary>
        /// 団体の個人識別キー（マルチマーカーの列名）を取得
        /// </summary>
        /// <returns></returns>
        private string[] getKojinShikibetsuKey()
        {
            // Spaces and surrounding brackets are stripped, so " [A] " becomes "A". Empty entries
            // are dropped.
            return clsDataAccess.getKojinShikibetsuKey(mmActive団体.団体番号)
                .Select(k => k.Trim().TrimStart('[').TrimEnd(']'))
                .Where(k => k.Length > 0)
                .ToArray();
        }

        /// <summary>
        /// 保存した個人識別項目（"[横並びの列],[マルチマーカーの列]"）を辞書に
        /// </summary>
        /// <param name="settingData">Settings.Default.SettingData</param>
        /// <returns></returns>
        private Dictionary<string, string> getSettingDataDic(StringCollection settingData)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // If nothing has been saved yet, the result is an empty dictionary.
            if (settingData == null)
            {
                return dic;
            }

            foreach (string data in settingData)
            {
                // An entry like "[a],[b]" maps "[a]" to "[b]". Entries without exactly one comma
                // are skipped, and the first entry for a key wins.
                string[] pair = data.Split(',');
                if (pair.Length == 2 && !dic.ContainsKey(pair[0]))
                {
                    dic.Add(pair[0], pair[1]);
                }
            }
            return dic;
        }

        /// <summary>
        /// 新規と重複の設定をチェックする
        /// </summary>
        /// <param name="mode">重複チェック判定</param>
        /// <param name="kojinInfo">選択した個人識別項目（"[横並びの列]" → "[マルチマーカーの列]"、未選択は空）</param>
        /// <returns>エラーメッセージ（正常は空）</returns>
        internal string checkDuplicateSetting(Duplicate mode, Dictionary<string, string> kojinInfo)
        {
            // The checks run in order: a missing column, then no selection at all, then one column
            // chosen twice. Only the first failure is reported.
            if (mode == Duplicate.KojinInfo)
            {
                if (kojinInfo.Values.Any(v => string.IsNullOrEmpty(v)))
                {
                    return clsConst.ERR_MSG_SELECT_DUPLICATE;
                }
                if (kojinInfo.Count <= 0)
                {
                    return clsConst.ERR_MSG_NO_SELECT_DUPLICATE;
                }
                if (kojinInfo.Values.Distinct().Count() != kojinInfo.Count)
                {
                    return clsConst.ERR_MSG_KOJIN_DUPLICATE;
                }
            }

            // 割り当てと同じ項目
            HashSet<string> wariate = new HashSet<string>(clsDataAccess.getSettingMapData().Rows.Cast<DataRow>().Select(r => "[" + r["割当列"].ToString() + "]"));
            // Also checks the keys of the personal-number and Default modes. Assignment columns
            // get brackets so they compare with the dictionary's bracketed values.
            if (getDuplicateDic(mode, kojinInfo).Values.Any(v => wariate.Contains(v)))
            {
                return clsConst.ERR_MSG_DUPLICATE;
            }

            return "";
        }

        /// <summary>
        /// 新規と重複の設定を保存して、選り分け直す
        /// </summary>
        /// <param name="mode">重複チェック判定</param>
        /// <param name="kojinInfo">選択した個人識別項目</param>
        internal void doDuplicateSave(Duplicate mode, Dictionary<string, string> kojinInfo)
        {
            // SettingData is replaced only in KojinInfo mode. Other modes keep the earlier
            // selection, so it shows again if the user switches back.
            Properties.Settings.Default.SettingMode = (int)mode;
            if (mode == Duplicate.KojinInfo)
            {
                StringCollection data = new StringCollection();
                foreach (KeyValuePair<string, string> pair in kojinInfo)
                {
                    data.Add(pair.Key + "," + pair.Value);
                }
                Properties.Settings.Default.SettingData = data;
            }
            Properties.Settings.Default.Save();

            // The new settings are used at once by sorting again, or by merging if no merge has
            // finished yet.
            doResort();
        }

        /// <summary>
        /// 画面で選んだ重複チェック判定
        /// </summary>
        /// <returns></returns>
        private Duplicate getDuplicateMode()
        {
            // If no radio button is checked, Default is used.
            if (this.rdoKojinNo.Checked)
            {
                return Duplicate.KojinNo;
            }
            if (this.rdoKojinInfo.Checked)
            {
                return Duplicate.KojinInfo;
            }
            return Duplicate.Default;
        }

        /// <summary>
        /// 画面で選んだ個人識別項目
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> getDuplicateSelect()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (DataGridViewRow row in this.dgvDuplicate.Rows)
            {
                // Convert.ToBoolean returns false for a null cell, so a row the user never touched
                // counts as not selected.
                if (!Convert.ToBoolean(row.Cells[this.colDupSelect.Index].Value))
                {
                    continue;
                }
                string system = Convert.ToString(row.Cells[this.colDupSystem.Index].Value);
                // The item name gets brackets. A blank combo gives "", which checkDuplicateSetting
                // reports.
                dic.Add("[" + row.Cells[this.colDupItem.Index].Value + "]", system.Length > 0 ? "[" + system + "]" : "");
            }
            return dic;
        }

        #endregion

        #region 割り当て

        /// <summary>
        /// 割り当てをチェックする
        /// </summary>
        /// <param name="wariate">データ管理システムの列 → マルチマーカーの列</param>
        /// <returns>エラーメッセージ（正常は空）</returns>
        internal string checkWariate(Dictionary<string, string> wariate)
        {
            // The checks run in order: an unset column, then a column assigned twice, then overlap
            // with the duplicate keys.
            if (wariate.Values.Any(v => string.IsNullOrEmpty(v)))
            {
                return clsConst.ERR_MSG_WARIATE_NO_SET;
            }
            if (wariate.Values.Distinct().Count() != wariate.Count)
            {
                return clsConst.ERR_MSG_WARIATE_DUPLICATE;
            }

            // 新規と重複と同じ項目
            HashSet<string> duplicate = new HashSet<string>(getDuplicateDic().Values);
            // Assignment values have no brackets, so brackets are added before comparing with the
            // bracketed duplicate columns.
            if (wariate.Values.Any(v => duplicate.Contains("[" + v + "]")))
            {
                return clsConst.ERR_MSG_DUPLICATE;
            }

            return "";
        }

        /// <summary>
        /// 割り当てを保存して、横並びのビューを作り直す
        /// </summary>
        /// <param name="wariate">データ管理システムの列 → マルチマーカーの列</param>
        internal void doWariateSave(Dictionary<string, string> wariate)
        {
            // The assignment is saved first, so the sort or merge that follows uses it.
            clsDataAccess.doWariateSet(wariate);
            doResort();
        }

        /// <summary>
        /// 割り当てを推奨に戻して、横並びのビューを作り直す
        /// </summary>
        internal void doWariateReset()
        {
            // The grid is redrawn from the reset data before sorting again, so the screen shows
            // the recommended values.
            clsDataAccess.doWariateReset();
            doShowWariate();
            doResort();
        }

        /// <summary>
        /// 画面の割り当て
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> getWariateSelect()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (DataGridViewRow row in this.dgvWariate.Rows)
            {
                // Convert.ToString turns an empty combo cell into "", which checkWariate reports
                // as unset.
                dic.Add(Convert.ToString(row.Cells[this.colWariateItem.Index].Value), Convert.ToString(row.Cells[this.colWariateSystem.Index].Value));
            }
            return dic;
        }

        #endregion

        #region CSV出力

        /// <summary>
        /// 表示中のデータをCSVに出力する
        /// </summary>
        /// <param name="path">出力先</param>
        internal void doOutputCsv(string path)
        {
            // The Csv button is enabled only while YokonarabiData is set.
            clsFunc.outputCsv(path, YokonarabiData);
        }

        #endregion

        #region データ表示

        /// <summary>
        /// 画面の初期化
        /// </summary>
        private void doInitPage()
        {
            // Clears the results of any earlier run, so the buttons and labels start from zero.
            CountDic = null;
            ConvertLogPath = "";
            YokonarabiData = null;
            IsSaveError = false;

            this.dgvData.DataSource = null;
            this.lblMessage.Text = "";
            this.lblError.Visible = false;
            // The data tab is brought to the front, so progress and results are visible.
            this.tabMain.SelectedTab = this.tabData;

            doShowCount();
            doShowDuplicate();
            doShowWariate();
        }

        /// <summary>
        /// 件数と補正ログを表示
        /// </summary>
        private void doShowCount()
        {
            // These keys must match the keys in the merge result's paramDic. A count of 1234 shows
            // as "新規：1,234件".
            this.lblInsert.Text = string.Format("新規：{0:#,0}件", getCount(clsDBSaveThread.DUP_INSERT));
            this.lblUpdate.Text = string.Format("重複：{0:#,0}件", getCount(clsDBSaveThread.DUP_UPDATE));
            this.lblUnknown.Text = string.Format("不明：{0:#,0}件", getCount("不明"));

            // The log label stays blank until a merge reports a log path.
            this.lblConvertLog.Text = ConvertLogPath.Length > 0 ? "補正ログ：" + ConvertLogPath : "";
        }

        /// <summary>
        /// 件数を取得
        /// </summary>
        /// <param name="kbn">新規/重複/不明</param>
        /// <returns></returns>
        private int getCount(string kbn)
        {
            // A missing CountDic or key counts as 0, so the buttons stay disabled.
            if (CountDic == null || !CountDic.ContainsKey(kbn))
            {
                return 0;
            }
            return mm50simple.mm40Database.sqlCInt(CountDic[kbn]);
        }

        /// <summary>
        /// 横並びデータを表示
        /// </summary>
        private void doShowData()
        {
            string sql = clsFunc.getSqlYokonarabiV_data();
            // The placeholder in the shared query is filled with the view name.
            sql = sql.Replace("{table}", clsConst.TABLE_YOKONARABI_VIEW_V);

            YokonarabiData = clsDataBase.getInstance().doSqlQuery(sql);
            this.dgvData.DataSource = YokonarabiData;

            // If the 新規重複 column is present, it is moved first for display; the column order in
            // the DataTable does not change.
            if (this.dgvData.Columns.Contains("新規重複"))
            {
                this.dgvData.Columns["新規重複"].DisplayIndex = 0;
            }
        }

        /// <summary>
        /// 新規と重複の設定を表示
        /// </summary>
        private void doShowDuplicate()
        {
            switch (clsFunc.getDuplicateProperty())
            {
                case Duplicate.KojinNo:
                    this.rdoKojinNo.Checked = true;
                    break;
                case Duplicate.KojinInfo:
                    this.rdoKojinInfo.Checked = true;
                    break;
                default:
                    this.rdoDefault.Checked = true;
                    break;
            }

            // Shows the group's own key columns joined with "+", for example "A+B".
            this.lblKojinKey.Text = string.Join("+", getKojinShikibetsuKey());

            Dictionary<string, string> setting = getSettingDataDic(Properties.Settings.Default.SettingData);

            this.dgvDuplicate.Rows.Clear();
            // A saved row is shown checked with its saved column. Other rows show
            // ITEM_CHANGE_DIC's default column, unchecked.
            foreach (string item in KOJIN_INFO_ITEMS)
            {
                string system = "";
                bool selected = setting.ContainsKey(item);
                if (selected)
                {
                    system = setting[item];
                }
                else
                {
                    system = clsConst.ITEM_CHANGE_DIC[item];
                }
                // Brackets are removed to match the combo items. A value that is not in the list
                // becomes blank, so the combo cell does not hold an unknown item.
                system = system.Replace("[", "").Replace("]", "");
                if (!this.colDupSystem.Items.Contains(system))
                {
                    system = "";
                }
                this.dgvDuplicate.Rows.Add(selected, item.Replace("[", "").Replace("]", ""), system);
            }

            // The item grid can be edited only in KojinInfo mode.
            this.dgvDuplicate.Enabled = this.rdoKojinInfo.Checked;
        }

        /// <summary>
        /// 割り当てを表示
        /// </summary>
        private void doShowWariate()
        {
            this.dgvWariate.Rows.Clear();
            foreach (DataRow row in clsDataAccess.getCsvSettingMapData().Rows)
            {
                // An unknown マルチマーカー column is shown blank, so the user must choose one again
                // before saving.
                string system = row["マルチマーカー"].ToString();
                if (!this.colWariateSystem.Items.Contains(system))
                {
                    system = "";
                }
                this.dgvWariate.Rows.Add(row["データ管理システム"].ToString(), system);
            }
        }

        /// <summary>
        /// 処理中はボタンを使えなくする
        /// </summary>
        /// <param name="enabled"></param>
        private void doControlEnable(bool enabled)
        {
            // Cancel is enabled only while a run is active. Insert and Update also need a count
            // above 0 from the last merge.
            this.cmdCancel.Enabled = !enabled;

            this.cmdInsert.Enabled = enabled && getCount(clsDBSaveThread.DUP_INSERT) > 0;
            this.cmdUpdate.Enabled = enabled && getCount(clsDBSaveThread.DUP_UPDATE) > 0;
            this.cmdCsv.Enabled = enabled && YokonarabiData != null;
            this.cmdDuplicateSave.Enabled = enabled;
            this.cmdWariateSave.Enabled = enabled;
            this.cmdWariateReset.Enabled = enabled;

            // The Back button of FormMain follows the same state, so the user cannot leave the
            // page during a run.
            FormMain frm = this.FindForm() as FormMain;
            if (frm != null)
            {
                frm.cmdBackEnable(enabled);
            }
        }

        #endregion

        #region イベント

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // The default is No, so pressing Enter does not stop the run.
            DialogResult result = MessageBox.Show(clsConst.MSG_STOP, this.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // doCancel waits for the worker to finish, so the screen stays busy until the run
                // has ended.
                doCancel();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdInsert_Click(object sender, EventArgs e)
        {
            try
            {
                // Errors thrown before the thread starts, such as from getDuplicateDic, are shown
                // here.
                doRegister(clsDBSaveThread.DUP_INSERT);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                doRegister(clsDBSaveThread.DUP_UPDATE);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdCsv_Click(object sender, EventArgs e)
        {
            try
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    // The default name uses today's date as yyyyMMdd.
                    dlg.Filter = "CSVファイル(*.csv)|*.csv";
                    dlg.FileName = string.Format("{0:yyyyMMdd}_横並び.csv", DateTime.Now);
                    dlg.InitialDirectory = getOutputFolder();
                    // The built-in overwrite prompt is turned off because the check below asks
                    // with the application's own message.
                    dlg.OverwritePrompt = false;

                    if (dlg.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    if (File.Exists(dlg.FileName))
                    {
                        DialogResult result = MessageBox.Show(string.Format(clsConst.MSG_CSV_FILE_EXISTS, dlg.FileName), this.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (result != DialogResult.Yes)
                        {
                            return;
                        }
                    }

                    doOutputCsv(dlg.FileName);

                    MessageBox.Show(string.Format(clsConst.MSG_CSV_FILE_SAVE, dlg.FileName), this.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void rdoKojinInfo_CheckedChanged(object sender, EventArgs e)
        {
            this.dgvDuplicate.Enabled = this.rdoKojinInfo.Checked;
        }

        private void cmdDuplicateSave_Click(object sender, EventArgs e)
        {
            try
            {
                // EndEdit commits the cell being edited, so getDuplicateSelect reads the value
                // shown on screen.
                this.dgvDuplicate.EndEdit();

                Duplicate mode = getDuplicateMode();
                Dictionary<string, string> kojinInfo = getDuplicateSelect();

                // Nothing is saved while a check fails; only the warning is shown.
                string error = checkDuplicateSetting(mode, kojinInfo);
                if (error.Length > 0)
                {
                    MessageBox.Show(error, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                doDuplicateSave(mode, kojinInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdWariateSave_Click(object sender, EventArgs e)
        {
            try
            {
                // EndEdit commits a combo still being edited before the assignment is read.
                this.dgvWariate.EndEdit();

                Dictionary<string, string> wariate = getWariateSelect();

                // Nothing is saved while a check fails.
                string error = checkWariate(wariate);
                if (error.Length > 0)
                {
                    MessageBox.Show(error, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                doWariateSave(wariate);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdWariateReset_Click(object sender, EventArgs e)
        {
            try
            {
                // Errors from resetting or redrawing are shown in a message box.
                doWariateReset();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void dgvDuplicate_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // チェックボックス・コンボボックスの選択をすぐに確定する
            if (this.dgvDuplicate.IsCurrentCellDirty)
            {
                this.dgvDuplicate.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        #endregion
    }
}
