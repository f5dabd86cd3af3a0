namespace mm60PlgSv連合会取り込み
{
    partial class ucRead
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lblFolder = new System.Windows.Forms.Label();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.cmdFolder = new System.Windows.Forms.Button();
            this.cmdReload = new System.Windows.Forms.Button();
            this.dgvFile = new System.Windows.Forms.DataGridView();
            this.colStatusImage = new System.Windows.Forms.DataGridViewImageColumn();
            this.colFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDataType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHokenja = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCreateDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLineSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStatusName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colErrCnt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colErrorMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colErrorList = new System.Windows.Forms.DataGridViewImageColumn();
            this.colClear = new System.Windows.Forms.DataGridViewImageColumn();
            this.colStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFileKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblMessage = new System.Windows.Forms.Label();
            this.cmdImport = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFile)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFolder
            // 
            this.lblFolder.AutoSize = true;
            this.lblFolder.Location = new System.Drawing.Point(0, 0);
            this.lblFolder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFolder.Name = "lblFolder";
            this.lblFolder.Size = new System.Drawing.Size(114, 19);
            this.lblFolder.TabIndex = 0;
            this.lblFolder.Text = "取り込みフォルダ";
            // 
            // txtFolder
            // 
            this.txtFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFolder.BackColor = System.Drawing.SystemColors.Window;
            this.txtFolder.Location = new System.Drawing.Point(0, 24);
            this.txtFolder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.ReadOnly = true;
            this.txtFolder.Size = new System.Drawing.Size(456, 27);
            this.txtFolder.TabIndex = 1;
            this.txtFolder.TabStop = false;
            // 
            // cmdFolder
            // 
            this.cmdFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdFolder.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.FolderOpen_48x48_72;
            this.cmdFolder.Location = new System.Drawing.Point(464, 0);
            this.cmdFolder.Name = "cmdFolder";
            this.cmdFolder.Size = new System.Drawing.Size(120, 56);
            this.cmdFolder.TabIndex = 2;
            this.cmdFolder.Text = "参照";
            this.cmdFolder.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdFolder.UseVisualStyleBackColor = true;
            this.cmdFolder.Click += new System.EventHandler(this.cmdFolder_Click);
            // 
            // cmdReload
            // 
            this.cmdReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdReload.Location = new System.Drawing.Point(590, 0);
            this.cmdReload.Name = "cmdReload";
            this.cmdReload.Size = new System.Drawing.Size(104, 56);
            this.cmdReload.TabIndex = 3;
            this.cmdReload.Text = "再読み込み";
            this.cmdReload.UseVisualStyleBackColor = true;
            this.cmdReload.Click += new System.EventHandler(this.cmdReload_Click);
            // 
            // dgvFile
            // 
            this.dgvFile.AllowUserToAddRows = false;
            this.dgvFile.AllowUserToDeleteRows = false;
            this.dgvFile.AllowUserToResizeRows = false;
            this.dgvFile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvFile.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvFile.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFile.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colStatusImage,
            this.colFileName,
            this.colDataType,
            this.colHokenja,
            this.colCreateDate,
            this.colLineSize,
            this.colStatusName,
            this.colErrCnt,
            this.colErrorMessage,
            this.colErrorList,
            this.colClear,
            this.colStatus,
            this.colFileKey});
            this.dgvFile.Location = new System.Drawing.Point(0, 64);
            this.dgvFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.dgvFile.MultiSelect = false;
            this.dgvFile.Name = "dgvFile";
            this.dgvFile.ReadOnly = true;
            this.dgvFile.RowHeadersVisible = false;
            this.dgvFile.RowTemplate.Height = 24;
            this.dgvFile.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvFile.Size = new System.Drawing.Size(694, 256);
            this.dgvFile.TabIndex = 4;
            this.dgvFile.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvFile_CellClick);
            // 
            // colStatusImage
            // 
            this.colStatusImage.HeaderText = "";
            this.colStatusImage.Name = "colStatusImage";
            this.colStatusImage.ReadOnly = true;
            this.colStatusImage.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colStatusImage.Width = 24;
            // 
            // colFileName
            // 
            this.colFileName.HeaderText = "ファイル名";
            this.colFileName.Name = "colFileName";
            this.colFileName.ReadOnly = true;
            this.colFileName.Width = 200;
            // 
            // colDataType
            // 
            this.colDataType.HeaderText = "データ種別";
            this.colDataType.Name = "colDataType";
            this.colDataType.ReadOnly = true;
            this.colDataType.Width = 80;
            // 
            // colHokenja
            // 
            this.colHokenja.HeaderText = "保険者番号";
            this.colHokenja.Name = "colHokenja";
            this.colHokenja.ReadOnly = true;
            this.colHokenja.Width = 90;
            // 
            // colCreateDate
            // 
            this.colCreateDate.HeaderText = "作成日時";
            this.colCreateDate.Name = "colCreateDate";
            this.colCreateDate.ReadOnly = true;
            this.colCreateDate.Width = 150;
            // 
            // colLineSize
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.colLineSize.DefaultCellStyle = dataGridViewCellStyle1;
            this.colLineSize.HeaderText = "件数";
            this.colLineSize.Name = "colLineSize";
            this.colLineSize.ReadOnly = true;
            this.colLineSize.Width = 56;
            // 
            // colStatusName
            // 
            this.colStatusName.HeaderText = "状態";
            this.colStatusName.Name = "colStatusName";
            this.colStatusName.ReadOnly = true;
            this.colStatusName.Width = 96;
            // 
            // colErrCnt
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.colErrCnt.DefaultCellStyle = dataGridViewCellStyle2;
            this.colErrCnt.HeaderText = "エラー件数";
            this.colErrCnt.Name = "colErrCnt";
            this.colErrCnt.ReadOnly = true;
            this.colErrCnt.Width = 86;
            // 
            // colErrorMessage
            // 
            this.colErrorMessage.HeaderText = "エラー内容";
            this.colErrorMessage.Name = "colErrorMessage";
            this.colErrorMessage.ReadOnly = true;
            this.colErrorMessage.Width = 280;
            // 
            // colErrorList
            // 
            this.colErrorList.HeaderText = "エラー一覧";
            this.colErrorList.Name = "colErrorList";
            this.colErrorList.ReadOnly = true;
            this.colErrorList.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colErrorList.ToolTipText = "エラー一覧をＣＳＶに出力します";
            this.colErrorList.Width = 90;
            // 
            // colClear
            // 
            this.colClear.HeaderText = "クリア";
            this.colClear.Name = "colClear";
            this.colClear.ReadOnly = true;
            this.colClear.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colClear.ToolTipText = "このデータ種別の取り込み済みデータをクリアします";
            this.colClear.Width = 60;
            // 
            // colStatus
            // 
            this.colStatus.HeaderText = "状態値";
            this.colStatus.Name = "colStatus";
            this.colStatus.ReadOnly = true;
            this.colStatus.Visible = false;
            // 
            // colFileKey
            // 
            this.colFileKey.HeaderText = "fileKey";
            this.colFileKey.Name = "colFileKey";
            this.colFileKey.ReadOnly = true;
            this.colFileKey.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(0, 332);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(476, 24);
            this.progressBar.TabIndex = 5;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.Location = new System.Drawing.Point(0, 364);
            this.lblMessage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(476, 24);
            this.lblMessage.TabIndex = 6;
            // 
            // cmdImport
            // 
            this.cmdImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdImport.Location = new System.Drawing.Point(488, 332);
            this.cmdImport.Name = "cmdImport";
            this.cmdImport.Size = new System.Drawing.Size(100, 56);
            this.cmdImport.TabIndex = 7;
            this.cmdImport.Text = "取り込み";
            this.cmdImport.UseVisualStyleBackColor = true;
            this.cmdImport.Click += new System.EventHandler(this.cmdImport_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Enabled = false;
            this.cmdCancel.Location = new System.Drawing.Point(594, 332);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(100, 56);
            this.cmdCancel.TabIndex = 8;
            this.cmdCancel.Text = "中断";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // ucRead
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdImport);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.dgvFile);
            this.Controls.Add(this.cmdReload);
            this.Controls.Add(this.cmdFolder);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.lblFolder);
            this.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "ucRead";
            this.Size = new System.Drawing.Size(694, 400);
            this.Load += new System.EventHandler(this.ucRead_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFile)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblFolder;
        private System.Windows.Forms.TextBox txtFolder;
        private System.Windows.Forms.Button cmdFolder;
        private System.Windows.Forms.Button cmdReload;
        private System.Windows.Forms.DataGridView dgvFile;
        private System.Windows.Forms.DataGridViewImageColumn colStatusImage;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDataType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colHokenja;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCreateDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLineSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn colStatusName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colErrCnt;
        private System.Windows.Forms.DataGridViewTextBoxColumn colErrorMessage;
        private System.Windows.Forms.DataGridViewImageColumn colErrorList;
        private System.Windows.Forms.DataGridViewImageColumn colClear;
        private System.Windows.Forms.DataGridViewTextBoxColumn colStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFileKey;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button cmdImport;
        private System.Windows.Forms.Button cmdCancel;
    }
}
