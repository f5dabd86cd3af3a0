/*
 * Lists the import files of a chosen folder alongside files already recorded in the setting table,
 * records files with header, footer or name errors, and imports the pending files on a background
 * thread. readFolder and doReadFolder build the grid: getReaders merges the files on disk with the
 * recorded names, and each row keeps its clsCsvFileReader in Tag, with hidden status and fileKey
 * cells that later clicks read back. doImport groups rows still in Start status by data type and
 * hands them to a clsCsvSaveThread. That thread's start, status and end events copy their values
 * into locals and pass a closure to clsFunc.doInvoke; the run finishes in endImport, which rereads
 * the folder. IsImporting, changed only through setImporting, blocks grid actions and a second
 * import while a run is active.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace mm60PlgSv連合会取り込み
{
    /// <summary>
    /// 読み込み画面（連合会ファイルのフォルダ選択・一覧・取り込み）
    /// </summary>
    public partial class ucRead : UserControl
    {
        /// <summary>
        /// 選択中の団体（FormMain が設定します）
        /// </summary>
        internal mm50simple.mm団体 mmActive団体;

        /// <summary>
        /// 一覧に読み込んでいるフォルダ
        /// </summary>
        private string readFolderPath = "";

        /// <summary>
        /// 取り込みスレッド
        /// </summary>
        private clsCsvSaveThread saveThread;

        /// <summary>
        /// Worker thread that runs runSaveThread. It is not cleared when the run ends, so doCancel
        /// checks IsAlive rather than relying on null.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// 中断が求められたか（スレッドはファイルごとの開始時に CancelFlg を戻すため、ここで覚えておく）
        /// </summary>
        private volatile bool cancelRequested;

        /// <summary>
        /// 取り込み中か（終了イベントを画面側で処理し終えるまで true）
        /// </summary>
        internal bool IsImporting { get; private set; }

        public ucRead()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the saved folder as soon as the control loads, so the grid is filled before the
        /// user does anything.
        /// </summary>
        private void ucRead_Load(object sender, EventArgs e)
        {
            // In the designer host, returns before touching settings or running database queries.
            if (this.DesignMode)
            {
                return;
            }

            // Errors from reading the folder are shown in a message box and not thrown out of the
            // Load event.
            try
            {
                this.txtFolder.Text = Properties.Settings.Default.FolderPath;
                readFolder(Properties.Settings.Default.FolderPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, getTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region メイン画面

        /// <summary>
        /// 画面のタイトル（メッセージボックス用）
        /// </summary>
        /// <returns></returns>
        private string getTitle()
        {
            // FindForm returns null while the control is not yet placed on a form; the title is
            // then empty.
            Form frm = this.FindForm();
            return frm == null ? "" : frm.Text;
        }

        /// <summary>
        /// FormMain のメッセージ表示
        /// </summary>
        /// <param name="message"></param>
        private void setMainMessage(string message)
        {
            // When the control is hosted by a form other than FormMain, the message is dropped.
            FormMain frm = this.FindForm() as FormMain;
            if (frm != null)
            {
                frm.MainMessage = message;
            }
        }

        /// <summary>
        /// FormMain の[次へ]の Enabled 変更
        /// </summary>
        /// <param name="enabled"></param>
        private void setNextEnable(bool enabled)
        {
            FormMain frm = this.FindForm() as FormMain;
            if (frm != null)
            {
                frm.cmdNextEnable(enabled);
            }
        }

        #endregion

        #region ボタン

        /// <summary>
        /// フォルダ選択
        /// </summary>
        private void cmdFolder_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog opens at the saved folder. An empty result means the user cancelled,
                // and the saved folder stays unchanged.
                string folder = clsFunc.showFolderDialog(this.Handle, Properties.Settings.Default.FolderPath);
                if (folder.Length == 0)
                {
                    return;
                }

                // The new folder is saved before it is read, so Reload and the next start use it
                // even if readFolder throws.
                Properties.Settings.Default.FolderPath = folder;
                Properties.Settings.Default.Save();
                this.txtFolder.Text = folder;

                readFolder(folder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, getTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 再読み込み
        /// </summary>
        private void cmdReload_Click(object sender, EventArgs e)
        {
            try
            {
                // Reload also resets the text box to the saved path and discards anything typed
                // into it.
                this.txtFolder.Text = Properties.Settings.Default.FolderPath;
                readFolder(Properties.Settings.Default.FolderPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, getTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 取り込み
        /// </summary>
        private void cmdImport_Click(object sender, EventArgs e)
        {
            try
            {
                doImport();
            }
            catch (Exception ex)
            {
                // endImport runs here too, so the buttons are enabled again and the grid is reread
                // even when doImport throws before the thread starts.
                endImport(ex.Message);
                MessageBox.Show(ex.Message, getTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 中断
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // The button can still receive a click when no run is active or when the thread object
            // has not been created yet.
            if (!this.IsImporting || this.saveThread == null)
            {
                return;
            }

            // The default button is No, so pressing Enter does not stop the import.
            DialogResult result = MessageBox.Show(clsConst.MSG_STOP, getTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result != DialogResult.Yes)
            {
                return;
            }

            // The volatile flag is set together with CancelFlg. saveThread_processStart reads it
            // and raises CancelFlg again when the next file begins.
            this.cancelRequested = true;
            this.saveThread.CancelFlg = true;
        }

        /// <summary>
        /// 一覧のクリック（エラー一覧・クリア）
        /// </summary>
        private void dgvFile_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header click gives RowIndex -1. Clicks during an import are ignored, because
            // refreshRow replaces rows while the run is in progress.
            if (e.RowIndex < 0 || this.IsImporting)
            {
                return;
            }

            DataGridViewRow row = this.dgvFile.Rows[e.RowIndex];
            // Only rows built by createRow carry a reader in Tag; any other row is ignored.
            clsCsvFileReader reader = row.Tag as clsCsvFileReader;
            if (reader == null)
            {
                return;
            }

            try
            {
                // Both checks match the icons createRow draws: the error list icon appears only
                // when the count is above 0, and the clear icon only when the status is not Start.
                if (e.ColumnIndex == this.colErrorList.Index && getErrCnt(row) > 0)
                {
                    outputErrorList(getFileKey(row));
                }
                else if (e.ColumnIndex == this.colClear.Index && getStatus(row) != StatusBit.Start)
                {
                    // A clear removes every imported file of the row's data type, not just the
                    // clicked file.
                    clearDataType(reader.FileType);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, getTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region 一覧

        /// <summary>
        /// フォルダを読み込み、取り込み済みのデータと食い違う場合はクリアを問い合わせます
        /// </summary>
        /// <param name="folder"></param>
        private void readFolder(string folder)
        {
            // A null result means the imported data matches this folder and nothing was deleted,
            // so no question is needed.
            string importedFolder = doReadFolder(folder);
            if (importedFolder == null)
            {
                return;
            }

            // The default is No. Declining keeps the mismatched list on screen and puts a notice
            // in FormMain's message area.
            DialogResult result = MessageBox.Show(string.Format(clsConst.MSG_CHANGE_FOLDER, importedFolder), getTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result != DialogResult.Yes)
            {
                setMainMessage(clsConst.MSG_FOLDER_CHANGE);
                return;
            }

            // After the clear the folder is read again so the grid shows the cleared state. The
            // second result is not checked, so the question is not repeated.
            doClearAll();
            doReadFolder(folder);
        }

        /// <summary>
        /// フォルダのファイルと、設定ファイルに記録されているファイルを一覧に表示します。
        /// ヘッダ・フッタ・ファイル名に誤りがあるファイルは状態４（エラー）で記録します。
        /// </summary>
        /// <param name="folder">読み込むフォルダ</param>
        /// <returns>取り込み済みのデータが別フォルダのものか、ファイルが削除されている場合はそのフォルダ、それ以外は null</returns>
        internal string doReadFolder(string folder)
        {
            // A null folder becomes "", so the Length checks in getReaders and isSameFolder still
            // work.
            this.readFolderPath = folder ?? "";

            List<clsCsvFileReader> readers = getReaders(this.readFolderPath);

            // ファイルの誤りを記録
            foreach (clsCsvFileReader reader in readers)
            {
                // A file error is saved only once. Readers already in Error status are skipped,
                // and so are deleted files, whose rows come from the setting table.
                if (reader.isError() && !isDeleted(reader) && !clsFunc.isStatus(reader.Status, StatusBit.Error))
                {
                    doSaveFileError(reader);
                }
            }

            // 一覧表示
            Dictionary<string, int> errCntDic = getErrCntDic(clsDataAccess.getDataSettingAndErrorCount());

            // The grid is rebuilt from scratch on every read, which discards any selection.
            this.dgvFile.Rows.Clear();
            foreach (clsCsvFileReader reader in readers)
            {
                int errCnt = 0;
                string fileKey = "";
                // Only files known to the database, or saved as errors just above, get a fileKey
                // and an error count. A new file gets an empty key and 0, so it shows no
                // error-list icon.
                if (reader.ExistsDb || clsFunc.isStatus(reader.Status, StatusBit.Error))
                {
                    fileKey = reader.FileKey;
                    errCntDic.TryGetValue(fileKey, out errCnt);
                }
                this.dgvFile.Rows.Add(createRow(reader, reader.Status, fileKey, errCnt));
            }

            // 保険者番号の確認
            setMainMessage(isMultiHokenja(readers) ? clsConst.MSG_MULTI_HOKENJA : "");

            return getChangedFolder(this.readFolderPath, readers);
        }

        /// <summary>
        /// フォルダのファイルと、設定ファイルにあってフォルダに無いファイルの読み込み
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private List<clsCsvFileReader> getReaders(string folder)
        {
            // The set compares without case, so a disk file and a recorded name that differ only
            // in letter case give a single reader.
            List<clsCsvFileReader> readers = new List<clsCsvFileReader>();
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // A missing or empty folder adds no files, but the recorded files below are still
            // listed.
            if (folder.Length > 0 && Directory.Exists(folder))
            {
                foreach (FileInfo file in clsFunc.getFileInfos(folder))
                {
                    if (names.Add(file.FullName))
                    {
                        readers.Add(new clsCsvFileReader(file));
                    }
                }
            }

            // 記録済みでフォルダに無いファイル（ファイルが削除されています）
            DataTable tbl = clsDataAccess.getDataSettingAndErrorCount();
            // Recorded names not found on disk are appended after the folder files, so disk files
            // come first in the grid.
            foreach (DataRow row in tbl.Rows)
            {
                string fullName = row["ファイル名"].ToString();
                if (names.Add(fullName))
                {
                    readers.Add(new clsCsvFileReader(fullName));
                }
            }

            return readers;
        }

        /// <summary>
        /// ファイルの誤りを状態４で記録し、理由をログに残します
        /// </summary>
        /// <param name="reader"></param>
        private void doSaveFileError(clsCsvFileReader reader)
        {
            try
            {
                // The Error status and the log rows are written in one transaction. On failure
                // both are rolled back and the exception reaches the caller.
                clsDataBase.getInstance().BeginTran();

                reader.saveSetting(StatusBit.Error);
                clsFunc.saveLogErrorMessage(reader);

                clsDataBase.getInstance().Commit();
            }
            catch (Exception)
            {
                clsDataBase.getInstance().Rollback();
                throw;
            }
        }

        /// <summary>
        /// 一覧の行を作成します
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="status">状態</param>
        /// <param name="fileKey">記録済みの場合の fileKey</param>
        /// <param name="errCnt">エラー件数</param>
        /// <returns></returns>
        private DataGridViewRow createRow(clsCsvFileReader reader, int status, string fileKey, int errCnt)
        {
            // Header values take precedence. When the header field is empty, the reader's own
            // FileType or Hokenja is shown instead. A CreateDate of DateTime.MinValue is shown as
            // blank.
            string dataType = reader.Header.DataType.Length > 0 ? reader.Header.DataType : reader.FileType;
            string hokenja = reader.Header.Hokenja.Length > 0 ? reader.Header.Hokenja : reader.Hokenja;
            string createDate = reader.Header.CreateDate == DateTime.MinValue ? "" : reader.Header.CreateDate.ToString("yyyy/MM/dd HH:mm:ss");

            // 画像の無い行は DataGridViewNullImageCell にして何も表示しない
            // （行に入れた後のセルの差し替えは Mono では行えない為、行を作る時に決める）
            DataGridViewRow row = new DataGridViewRow();
            // Cells must be added in the grid's column order. getStatus, getErrCnt and getFileKey
            // read the status, count and fileKey cells back by their column indexes.
            row.Cells.Add(createImageCell(getStatusImage(reader, status)));
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = reader.Name });
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = dataType });
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = hokenja });
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = createDate });
            // The "#,0" format adds thousands separators, so a LineSize of 12345 shows as
            // "12,345".
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = string.Format("{0:#,0}", reader.Footer.LineSize) });
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = getStatusName(status) });
            // A count of 0 shows as blank. getErrCnt strips the separators again, so "1,234" reads
            // back as 1234.
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = errCnt > 0 ? string.Format("{0:#,0}", errCnt) : "" });
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = reader.ErrorMessage });
            // The icon is shown only when there are errors, which matches the errCnt check in
            // dgvFile_CellClick.
            row.Cells.Add(createImageCell(errCnt > 0 ? Properties.Resources.Office_InfoPath_Application_16xLG : null));
            // A file still in Start status has nothing to clear, so it gets an empty cell.
            row.Cells.Add(createImageCell(status != StatusBit.Start ? Properties.Resources.delete_16x : null));
            // The raw status value is kept in a cell so that later clicks and selectErrorRow can
            // read it without reloading the data.
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = status });
            row.Cells.Add(new DataGridViewTextBoxCell() { Value = fileKey });
            // The Tag links the row back to its reader for refreshRow, doImport and the click
            // handler.
            row.Tag = reader;

            return row;
        }

        private DataGridViewCell createImageCell(Image image)
        {
            if (image == null)
            {
                return new DataGridViewNullImageCell();
            }
            return new DataGridViewImageCell() { Value = image };
        }

        /// <summary>
        /// 状態の画像
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private Image getStatusImage(clsCsvFileReader reader, int status)
        {
            // Checks run in a fixed order: a deleted file shows a warning even if its status also
            // has Error set, and Error wins over the loaded states. Start shows no icon.
            if (isDeleted(reader))
            {
                return Properties.Resources.Warning;
            }
            if (clsFunc.isStatus(status, StatusBit.Error))
            {
                return Properties.Resources.StatusAnnotations_Critical_16xLG_color;
            }
            if (clsFunc.isStatus(status, StatusBit.FileLoad) || clsFunc.isStatus(status, StatusBit.Yokonarabi))
            {
                return Properties.Resources.StatusAnnotations_Complete_and_ok_16xLG_color;
            }
            return null;
        }

        /// <summary>
        /// 状態の名称
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        internal static string getStatusName(int status)
        {
            // The checks run in order, so when isStatus matches several states, the earlier name
            // wins. For example, a status with both Yokonarabi and FileLoad set shows 横並び反映済.
            if (clsFunc.isStatus(status, StatusBit.Error))
            {
                return "エラー";
            }
            if (clsFunc.isStatus(status, StatusBit.Yokonarabi))
            {
                return "横並び反映済";
            }
            if (clsFunc.isStatus(status, StatusBit.FileLoad))
            {
                return "取り込み済";
            }
            return "未取り込み";
        }

        /// <summary>
        /// ファイルが削除されているか
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private bool isDeleted(clsCsvFileReader reader)
        {
            // A deleted file is recognized only by its error message being exactly equal to the
            // constant.
            return clsConst.ERR_MSG_CSV_DELETE.Equals(reader.ErrorMessage);
        }

        /// <summary>
        /// fileKey ごとのエラー件数
        /// </summary>
        /// <param name="tbl"></param>
        /// <returns></returns>
        private Dictionary<string, int> getErrCntDic(DataTable tbl)
        {
            // If a fileKey appears more than once, the last row's count overwrites the earlier
            // ones.
            Dictionary<string, int> dic = new Dictionary<string, int>();
            foreach (DataRow row in tbl.Rows)
            {
                dic[row["fileKey"].ToString()] = mm50simple.mm40Database.sqlCInt(row["errCnt"]);
            }
            return dic;
        }

        /// <summary>
        /// 保険者番号が複数存在するか
        /// </summary>
        /// <param name="readers"></param>
        /// <returns></returns>
        private bool isMultiHokenja(List<clsCsvFileReader> readers)
        {
            // Numbers of 0 or less from getHokenjaNo are ignored. Two files with 123 give false;
            // files with 123 and 456 give true.
            HashSet<int> set = new HashSet<int>();
            foreach (clsCsvFileReader reader in readers)
            {
                int hokenja = clsFunc.getHokenjaNo(reader.Header.Hokenja.Length > 0 ? reader.Header.Hokenja : reader.Hokenja);
                if (hokenja > 0)
                {
                    set.Add(hokenja);
                }
            }
            return set.Count > 1;
        }

        /// <summary>
        /// 取り込み済みのデータが別のフォルダのものか、ファイルが削除されているか
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="readers"></param>
        /// <returns>取り込み済みのデータのフォルダ（食い違いが無い場合は null）</returns>
        private string getChangedFolder(string folder, List<clsCsvFileReader> readers)
        {
            // An empty setting table means nothing has been imported, so the new folder never
            // conflicts.
            DataTable tbl = clsDataAccess.getCsvFileNameFromSettingTbl();
            if (tbl.Rows.Count == 0)
            {
                return null;
            }

            // Only the first recorded file's directory is used as the imported folder.
            // GetDirectoryName returns null for a root path, which becomes "".
            string importedFolder = Path.GetDirectoryName(tbl.Rows[0]["ファイル名"].ToString()) ?? "";

            // A missing file counts only if it had been imported or merged. A deleted file that
            // never got past Start does not trigger the question.
            bool deleted = readers.Any(r => isDeleted(r)
                                         && (clsFunc.isStatus(r.Status, StatusBit.FileLoad) || clsFunc.isStatus(r.Status, StatusBit.Yokonarabi)));

            // isSameFolder returns false when either path is empty, so an empty imported folder is
            // also reported as a mismatch.
            if (deleted || !isSameFolder(importedFolder, folder))
            {
                return importedFolder;
            }
            return null;
        }

        private bool isSameFolder(string folder1, string folder2)
        {
            // An empty path never matches, even when both paths are empty.
            if (folder1.Length == 0 || folder2.Length == 0)
            {
                return false;
            }
            // Both paths are made absolute, trailing separators are trimmed, and the comparison
            // ignores case. For example, "C:\in\" and "c:\IN" match.
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            return string.Equals(Path.GetFullPath(folder1).TrimEnd(separators), Path.GetFullPath(folder2).TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 1ファイル分の行を設定ファイルから再表示します
        /// </summary>
        /// <param name="fileKey"></param>
        private void refreshRow(string fileKey)
        {
            // The row is rebuilt from the setting table, not from the reader. If no setting row
            // exists for the fileKey, the grid is left as it is.
            DataTable tbl = clsDataAccess.getSettingData(fileKey);
            if (tbl.Rows.Count == 0)
            {
                return;
            }
            DataRow data = tbl.Rows[0];
            string fullName = data["ファイル名"].ToString();

            foreach (DataGridViewRow row in this.dgvFile.Rows)
            {
                clsCsvFileReader reader = row.Tag as clsCsvFileReader;
                // Rows are matched by full path, ignoring case, which is the same rule getReaders
                // uses.
                if (reader == null || !string.Equals(reader.FullName, fullName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The whole row is removed and a new one inserted at the same index, because
                // createRow decides the image cells only when a row is built. The selection is
                // restored afterwards.
                int index = row.Index;
                bool selected = row.Selected;
                DataGridViewRow newRow = createRow(reader,
                                                   mm50simple.mm40Database.sqlCInt(data["状態"]),
                                                   data["fileKey"].ToString(),
                                                   mm50simple.mm40Database.sqlCInt(data["errCnt"]));
                this.dgvFile.Rows.RemoveAt(index);
                this.dgvFile.Rows.Insert(index, newRow);
                this.dgvFile.Rows[index].Selected = selected;
                return;
            }
        }

        private int getStatus(DataGridViewRow row)
        {
            // Reads the hidden status cell through sqlCInt.
            return mm50simple.mm40Database.sqlCInt(row.Cells[this.colStatus.Index].Value);
        }

        private int getErrCnt(DataGridViewRow row)
        {
            int errCnt = 0;
            // If parsing fails, as with a blank count, the result is 0. The separators are removed
            // first, so "1,234" gives 1234.
            int.TryParse(mm50simple.mm40Database.sqlCString(row.Cells[this.colErrCnt.Index].Value).Replace(",", ""), out errCnt);
            return errCnt;
        }

        private string getFileKey(DataGridViewRow row)
        {
            return mm50simple.mm40Database.sqlCString(row.Cells[this.colFileKey.Index].Value);
        }

        /// <summary>
        /// 指定の状態の最初の行を選択して表示します（エラーの状態を指定した場合はエラーの行）
        /// </summary>
        /// <param name="status">状態（5:エラー、0:未取り込み）</param>
        public void selectErrorRow(int status)
        {
            // Selects only the first match. When the requested status has the Error bit, any row
            // with the Error bit counts as a match, not only rows with the same exact value.
            foreach (DataGridViewRow row in this.dgvFile.Rows)
            {
                int rowStatus = getStatus(row);
                if (rowStatus == status
                    || (clsFunc.isStatus(status, StatusBit.Error) && clsFunc.isStatus(rowStatus, StatusBit.Error)))
                {
                    this.dgvFile.ClearSelection();
                    row.Selected = true;
                    // Setting CurrentCell to the file-name cell also scrolls the grid so the row
                    // is visible.
                    this.dgvFile.CurrentCell = row.Cells[this.colFileName.Index];
                    return;
                }
            }
        }

        #endregion

        #region 取り込み

        /// <summary>
        /// 未取り込みのファイルを、データ種別ごとにまとめて別スレッドで取り込みます
        /// </summary>
        internal void doImport()
        {
            // A second import cannot start while IsImporting is still true.
            if (this.IsImporting)
            {
                return;
            }

            // Every data type from getDataTypes gets a list, even if it stays empty, and the whole
            // dictionary goes to the thread.
            Dictionary<string, List<clsCsvFileReader>> dataDic = new Dictionary<string, List<clsCsvFileReader>>();
            foreach (string dataType in clsFunc.getDataTypes())
            {
                dataDic.Add(dataType, new List<clsCsvFileReader>());
            }

            int totalFileCount = 0;
            foreach (DataGridViewRow row in this.dgvFile.Rows)
            {
                clsCsvFileReader reader = row.Tag as clsCsvFileReader;
                // Only rows in Start status without a file error are imported. Deleted, errored
                // and already imported files are skipped.
                if (reader == null || reader.Status != StatusBit.Start || reader.isError())
                {
                    continue;
                }

                // Files whose mapped data type is not in getDataTypes are skipped and not counted
                // in totalFileCount.
                string dataType = clsFunc.getDataType(reader.FileType);
                if (!dataDic.ContainsKey(dataType))
                {
                    continue;
                }
                dataDic[dataType].Add(reader);
                totalFileCount++;
            }

            // The handle must exist so that doInvoke from the worker can reach the control, even
            // if the import starts before the control has been shown.
            if (!this.IsHandleCreated)
            {
                this.CreateHandle();
            }

            // A new thread object is made for each import, so the handlers are attached to it only
            // once.
            this.saveThread = new clsCsvSaveThread();
            this.saveThread.SaveDataDic = dataDic;
            this.saveThread.TotalFileCount = totalFileCount;
            this.saveThread.Folder = this.readFolderPath;
            this.saveThread.processStart += saveThread_processStart;
            this.saveThread.processStatus += saveThread_processStatus;
            this.saveThread.processEnd += saveThread_processEnd;

            // The cancel flag is cleared before the run, so a request left from an earlier run is
            // not applied again.
            this.cancelRequested = false;
            setImporting(true);
            this.progressBar.Value = 0;
            this.lblMessage.Text = "";

            this.thread = new Thread(new ThreadStart(runSaveThread));
            // As a background thread, the worker does not keep the process alive after the forms
            // close.
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        /// <summary>
        /// 取り込みを問い合わせ無しで中断し、スレッドの終了を待ちます（FormMain の終了・初期化から呼ばれます）
        /// </summary>
        public void doCancel()
        {
            // The field is copied to a local so the loop keeps waiting on the same thread object.
            Thread th = this.thread;
            if (th == null || this.saveThread == null)
            {
                return;
            }

            // CancelFlg is set again on every 100 ms wait. If the thread clears it when a file
            // starts, the next pass sets it again until the thread ends.
            this.cancelRequested = true;
            while (th.IsAlive)
            {
                this.saveThread.CancelFlg = true;
                th.Join(100);
            }
        }

        /// <summary>
        /// スレッドの本体
        /// </summary>
        private void runSaveThread()
        {
            // Exceptions that escape doRun are passed to endImport, so the screen always leaves
            // the importing state.
            try
            {
                this.saveThread.doRun();
            }
            catch (Exception ex)
            {
                // The message is copied before the closure, so the exception object itself is not
                // passed to the UI thread.
                string message = ex.Message;
                clsFunc.doInvoke(this, () => endImport(message));
            }
        }

        private void saveThread_processStart(object sender, clsProgressEvent e)
        {
            // 開始時にスレッドが CancelFlg を戻すため、中断が求められていれば立て直す
            if (this.cancelRequested)
            {
                ((clsAbstractThread)sender).CancelFlg = true;
            }

            // The event values are copied into locals, because the closure runs later on the UI
            // thread.
            int totalCount = e.TotalCount;
            string message = e.Message;
            clsFunc.doInvoke(this, () =>
            {
                // Maximum is kept at 1 or more. A TotalCount of 0 becomes 1, so a Value of 0 stays
                // within the range.
                this.progressBar.Maximum = Math.Max(totalCount, 1);
                this.progressBar.Value = 0;
                // An empty message leaves the previous text on the label.
                if (message.Length > 0)
                {
                    this.lblMessage.Text = message;
                }
            });
        }

        private void saveThread_processStatus(object sender, clsProgressEvent e)
        {
            int count = e.Count;
            string message = e.Message;
            string fileKey = e.FileKey;
            clsFunc.doInvoke(this, () =>
            {
                // The count is clamped into range: 150 with a maximum of 100 shows 100, and -1
                // shows 0.
                this.progressBar.Value = Math.Max(0, Math.Min(count, this.progressBar.Maximum));
                if (message.Length > 0)
                {
                    this.lblMessage.Text = message;
                }
                // A non-empty fileKey marks a file whose state changed, so only that row is
                // redrawn.
                if (fileKey.Length > 0)
                {
                    refreshRow(fileKey);
                }
            });
        }

        private void saveThread_processEnd(object sender, clsProgressEvent e)
        {
            string message = e.Message;
            clsFunc.doInvoke(this, () => endImport(message));
        }

        /// <summary>
        /// 取り込みの終了（画面スレッド）
        /// </summary>
        /// <param name="message"></param>
        private void endImport(string message)
        {
            // The end event can arrive after the control has been disposed; nothing is touched
            // then.
            if (this.IsDisposed)
            {
                return;
            }

            try
            {
                // The bar is filled even after a cancel or an error, before the list is read
                // again.
                this.progressBar.Value = this.progressBar.Maximum;

                // 中断したファイルは元に戻っている為、一覧を読み直す
                doReadFolder(this.readFolderPath);
            }
            catch (Exception ex)
            {
                // If rereading fails, its error replaces the end message on the label.
                message = ex.Message;
            }
            finally
            {
                // The finally block makes sure the buttons and FormMain's Next button are enabled
                // again, even if rereading fails.
                this.lblMessage.Text = message;
                setImporting(false);
            }
        }

        /// <summary>
        /// 取り込み中の画面の状態
        /// </summary>
        /// <param name="importing"></param>
        private void setImporting(bool importing)
        {
            // IsImporting is set before the buttons change, so the click guards already see the
            // new state.
            this.IsImporting = importing;

            this.cmdFolder.Enabled = !importing;
            this.cmdReload.Enabled = !importing;
            this.cmdImport.Enabled = !importing;
            this.cmdCancel.Enabled = importing;

            // Next stays disabled during an import so FormMain cannot move on while files are
            // still being written.
            setNextEnable(!importing);
        }


        #endregion

        #region クリア

        /// <summary>
        /// データ種別のクリア（問い合わせ）
        /// </summary>
        /// <param name="fileType"></param>
        private void clearDataType(string fileType)
        {
            // The file type is mapped to its data type, which names the whole group of files the
            // clear will remove.
            string dataType = clsFunc.getDataType(fileType);

            // The default is No, so pressing Enter does not clear data.
            DialogResult result = MessageBox.Show(string.Format(clsConst.MSG_DATA_TYPE_CLEAR, dataType), getTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result != DialogResult.Yes)
            {
                return;
            }

            // readFolder is used rather than doReadFolder, so any folder mismatch left after the
            // clear is still asked about.
            doClear(dataType);
            readFolder(this.readFolderPath);
        }

        /// <summary>
        /// データ種別の取り込み済みデータ（作業テーブル・設定ファイル・ログ読み込み）をクリアします
        /// </summary>
        /// <param name="dataType">データ種別（TKAB052 は TKAB051、TKAB062 は TKAB061 と共にクリア）</param>
        internal void doClear(string dataType)
        {
            // A null value is treated as "". Passing either a file type or a data type gives the
            // same mapped type.
            string type = clsFunc.getDataType(dataType ?? "");

            // 作業テーブル
            string table = clsFunc.getDataTypeTable(type);
            // Data types without a work table, or whose table does not exist, skip the truncate
            // but still get their rows deleted below.
            if (table.Length > 0 && clsDataAccess.existsTable(table))
            {
                clsDataAccess.truncateTable(table);
            }

            // 同じテーブルに入るデータ種別
            List<string> types = clsFunc.getAllDataTypes().Where(t => clsFunc.getDataType(t).Equals(type)).ToList();
            // The filter covers every data type that maps to the same type. For example, types A
            // and B give [データ種別] in ('A','B').
            string where = "";
            // If no known type maps to this one, an empty type matches rows with a null or empty
            // data type. Any other type is matched literally, with its quotes doubled.
            if (types.Count == 0)
            {
                // ファイル名からデータ種別が取れなかったもの
                where = type.Length == 0
                    ? "([データ種別] is null or [データ種別] = '')"
                    : "[データ種別] = '" + type.Replace("'", "''") + "'";
            }
            else
            {
                where = "[データ種別] in ('" + string.Join("','", types.ToArray()) + "')";
            }

            // Log rows must be deleted first, because the subquery finds their fileKeys through
            // the setting rows that the next statement removes.
            string sql = @"delete from [{tbl_log}] where [fileKey] in (select [fileKey] from [{tbl_setting}] where {where})";
            sql = sql.Replace("{tbl_log}", clsConst.TABLE_LOG);
            sql = sql.Replace("{tbl_setting}", clsConst.TABLE_SETTING);
            sql = sql.Replace("{where}", where);
            clsDataBase.getInstance().doSqlExec(sql);

            sql = @"delete from [{tbl_setting}] where {where}";
            sql = sql.Replace("{tbl_setting}", clsConst.TABLE_SETTING);
            sql = sql.Replace("{where}", where);
            clsDataBase.getInstance().doSqlExec(sql);
        }

        /// <summary>
        /// 全てのデータ種別の取り込み済みデータをクリアします
        /// </summary>
        internal void doClearAll()
        {
            // Unlike doClear, this truncates every data type's table that exists, and then empties
            // the log and setting tables completely.
            foreach (string dataType in clsFunc.getDataTypes())
            {
                string table = clsFunc.getDataTypeTable(dataType);
                if (clsDataAccess.existsTable(table))
                {
                    clsDataAccess.truncateTable(table);
                }
            }
            clsDataAccess.truncateTable(clsConst.TABLE_LOG);
            clsDataAccess.truncateTable(clsConst.TABLE_SETTING);
        }

        #endregion

        #region エラー一覧

        /// <summary>
        /// エラー一覧の出力（出力先の選択・上書きの問い合わせ）
        /// </summary>
        /// <param name="fileKey"></param>
        private void outputErrorList(string fileKey)
        {
            string folder = "";
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "エラー一覧の出力先フォルダを選択してください";
                // 取り込みフォルダに出力すると一覧に並ぶ為、その親フォルダを初期表示
                string parent = this.readFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // The dialog starts at the parent of the import folder: "C:\in\data\" is trimmed
                // to "C:\in\data" and gives "C:\in". With no import folder, the dialog opens at
                // its default.
                dlg.SelectedPath = parent.Length > 0 ? (Path.GetDirectoryName(parent) ?? "") : "";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                folder = dlg.SelectedPath;
            }

            // The check uses the same name that doOutputErrorList will write, so the overwrite
            // question refers to the real target file.
            string csvFile = getErrorListFileName(fileKey, folder);
            if (File.Exists(csvFile))
            {
                DialogResult result = MessageBox.Show(string.Format(clsConst.MSG_CSV_FILE_EXISTS, csvFile), getTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result != DialogResult.Yes)
                {
                    return;
                }
            }

            // The path returned by the write is the one shown in the confirmation.
            csvFile = doOutputErrorList(fileKey, folder);

            MessageBox.Show(string.Format(clsConst.MSG_CSV_FILE_SAVE, csvFile), getTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// ファイルのエラー（ログ読み込み）をＣＳＶに出力します
        /// </summary>
        /// <param name="fileKey"></param>
        /// <param name="folder">出力先フォルダ</param>
        /// <returns>出力したファイル</returns>
        internal string doOutputErrorList(string fileKey, string folder)
        {
            // Rows are ordered by id, so the CSV lists the errors in the order they were logged.
            string sql = @"
                select
                    [fileKey],
                    [行番号],
                    [列番号],
                    [列名],
                    [サイズ],
                    [ログ],
                    [補足]
                from
                    [{table}]
                where
                    [fileKey] = '{fileKey}'
                order by
                    [id]";
            sql = sql.Replace("{table}", clsConst.TABLE_LOG);
            // Quotes in the fileKey are doubled, so the key stays inside the string literal.
            sql = sql.Replace("{fileKey}", fileKey.Replace("'", "''"));
            DataTable tbl = clsDataBase.getInstance().doSqlQuery(sql);

            // The name is built again from the same fileKey and folder as in outputErrorList.
            string csvFile = getErrorListFileName(fileKey, folder);
            clsFunc.outputCsv(csvFile, tbl);

            return csvFile;
        }

        /// <summary>
        /// エラー一覧のファイル名
        /// </summary>
        /// <param name="fileKey"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        private string getErrorListFileName(string fileKey, string folder)
        {
            // ERROR_LIST_FILE_NAME の区切りは \ の為、実行環境の区切りに合わせる
            return string.Format(clsConst.ERROR_LIST_FILE_NAME, folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), fileKey)
                         .Replace('\\', Path.DirectorySeparatorChar);
        }

        #endregion
    }
}
