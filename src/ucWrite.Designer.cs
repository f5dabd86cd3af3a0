namespace mm60PlgSv連合会取り込み
{
    partial class ucWrite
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
            this.lblMessage = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.lblInsert = new System.Windows.Forms.Label();
            this.lblUpdate = new System.Windows.Forms.Label();
            this.lblUnknown = new System.Windows.Forms.Label();
            this.lblConvertLog = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabData = new System.Windows.Forms.TabPage();
            this.dgvData = new System.Windows.Forms.DataGridView();
            this.cmdInsert = new System.Windows.Forms.Button();
            this.cmdUpdate = new System.Windows.Forms.Button();
            this.cmdCsv = new System.Windows.Forms.Button();
            this.tabDuplicate = new System.Windows.Forms.TabPage();
            this.rdoDefault = new System.Windows.Forms.RadioButton();
            this.lblKojinKey = new System.Windows.Forms.Label();
            this.rdoKojinNo = new System.Windows.Forms.RadioButton();
            this.rdoKojinInfo = new System.Windows.Forms.RadioButton();
            this.dgvDuplicate = new System.Windows.Forms.DataGridView();
            this.colDupSelect = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colDupItem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDupSystem = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.cmdDuplicateSave = new System.Windows.Forms.Button();
            this.tabWariate = new System.Windows.Forms.TabPage();
            this.dgvWariate = new System.Windows.Forms.DataGridView();
            this.colWariateItem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colWariateSystem = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.cmdWariateSave = new System.Windows.Forms.Button();
            this.cmdWariateReset = new System.Windows.Forms.Button();
            this.tabMain.SuspendLayout();
            this.tabData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            this.tabDuplicate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDuplicate)).BeginInit();
            this.tabWariate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvWariate)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Location = new System.Drawing.Point(0, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(0, 19);
            this.lblMessage.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(0, 24);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(584, 14);
            this.progressBar.TabIndex = 1;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Enabled = false;
            this.cmdCancel.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.delete_16x;
            this.cmdCancel.Location = new System.Drawing.Point(596, 0);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(96, 40);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "中断";
            this.cmdCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // lblInsert
            // 
            this.lblInsert.AutoSize = true;
            this.lblInsert.Location = new System.Drawing.Point(0, 40);
            this.lblInsert.Name = "lblInsert";
            this.lblInsert.Size = new System.Drawing.Size(75, 19);
            this.lblInsert.TabIndex = 3;
            this.lblInsert.Text = "新規：0件";
            // 
            // lblUpdate
            // 
            this.lblUpdate.AutoSize = true;
            this.lblUpdate.Location = new System.Drawing.Point(112, 40);
            this.lblUpdate.Name = "lblUpdate";
            this.lblUpdate.Size = new System.Drawing.Size(75, 19);
            this.lblUpdate.TabIndex = 4;
            this.lblUpdate.Text = "重複：0件";
            // 
            // lblUnknown
            // 
            this.lblUnknown.AutoSize = true;
            this.lblUnknown.Location = new System.Drawing.Point(224, 40);
            this.lblUnknown.Name = "lblUnknown";
            this.lblUnknown.Size = new System.Drawing.Size(75, 19);
            this.lblUnknown.TabIndex = 5;
            this.lblUnknown.Text = "不明：0件";
            // 
            // lblConvertLog
            // 
            this.lblConvertLog.AutoSize = true;
            this.lblConvertLog.Location = new System.Drawing.Point(0, 62);
            this.lblConvertLog.Name = "lblConvertLog";
            this.lblConvertLog.Size = new System.Drawing.Size(0, 19);
            this.lblConvertLog.TabIndex = 6;
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(0, 84);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(0, 19);
            this.lblError.TabIndex = 7;
            this.lblError.Visible = false;
            // 
            // tabMain
            // 
            this.tabMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMain.Controls.Add(this.tabData);
            this.tabMain.Controls.Add(this.tabDuplicate);
            this.tabMain.Controls.Add(this.tabWariate);
            this.tabMain.Location = new System.Drawing.Point(0, 106);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(692, 294);
            this.tabMain.TabIndex = 8;
            // 
            // tabData
            // 
            this.tabData.Controls.Add(this.dgvData);
            this.tabData.Controls.Add(this.cmdInsert);
            this.tabData.Controls.Add(this.cmdUpdate);
            this.tabData.Controls.Add(this.cmdCsv);
            this.tabData.Location = new System.Drawing.Point(4, 28);
            this.tabData.Name = "tabData";
            this.tabData.Padding = new System.Windows.Forms.Padding(3);
            this.tabData.Size = new System.Drawing.Size(684, 262);
            this.tabData.TabIndex = 0;
            this.tabData.Text = "データ";
            this.tabData.UseVisualStyleBackColor = true;
            // 
            // dgvData
            // 
            this.dgvData.AllowUserToAddRows = false;
            this.dgvData.AllowUserToDeleteRows = false;
            this.dgvData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvData.Location = new System.Drawing.Point(4, 4);
            this.dgvData.Name = "dgvData";
            this.dgvData.ReadOnly = true;
            this.dgvData.RowHeadersVisible = false;
            this.dgvData.RowTemplate.Height = 21;
            this.dgvData.Size = new System.Drawing.Size(676, 210);
            this.dgvData.TabIndex = 0;
            // 
            // cmdInsert
            // 
            this.cmdInsert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdInsert.Enabled = false;
            this.cmdInsert.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.StatusAnnotations_Complete_and_ok_16xLG_color;
            this.cmdInsert.Location = new System.Drawing.Point(4, 218);
            this.cmdInsert.Name = "cmdInsert";
            this.cmdInsert.Size = new System.Drawing.Size(136, 40);
            this.cmdInsert.TabIndex = 1;
            this.cmdInsert.Text = "新規を登録";
            this.cmdInsert.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdInsert.UseVisualStyleBackColor = true;
            this.cmdInsert.Click += new System.EventHandler(this.cmdInsert_Click);
            // 
            // cmdUpdate
            // 
            this.cmdUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdUpdate.Enabled = false;
            this.cmdUpdate.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.StatusAnnotations_Complete_and_ok_16xLG_color;
            this.cmdUpdate.Location = new System.Drawing.Point(148, 218);
            this.cmdUpdate.Name = "cmdUpdate";
            this.cmdUpdate.Size = new System.Drawing.Size(136, 40);
            this.cmdUpdate.TabIndex = 2;
            this.cmdUpdate.Text = "重複を登録";
            this.cmdUpdate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdUpdate.UseVisualStyleBackColor = true;
            this.cmdUpdate.Click += new System.EventHandler(this.cmdUpdate_Click);
            // 
            // cmdCsv
            // 
            this.cmdCsv.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCsv.Enabled = false;
            this.cmdCsv.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.Office_InfoPath_Application_16xLG;
            this.cmdCsv.Location = new System.Drawing.Point(544, 218);
            this.cmdCsv.Name = "cmdCsv";
            this.cmdCsv.Size = new System.Drawing.Size(136, 40);
            this.cmdCsv.TabIndex = 3;
            this.cmdCsv.Text = "CSV出力";
            this.cmdCsv.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdCsv.UseVisualStyleBackColor = true;
            this.cmdCsv.Click += new System.EventHandler(this.cmdCsv_Click);
            // 
            // tabDuplicate
            // 
            this.tabDuplicate.Controls.Add(this.rdoDefault);
            this.tabDuplicate.Controls.Add(this.lblKojinKey);
            this.tabDuplicate.Controls.Add(this.rdoKojinNo);
            this.tabDuplicate.Controls.Add(this.rdoKojinInfo);
            this.tabDuplicate.Controls.Add(this.dgvDuplicate);
            this.tabDuplicate.Controls.Add(this.cmdDuplicateSave);
            this.tabDuplicate.Location = new System.Drawing.Point(4, 28);
            this.tabDuplicate.Name = "tabDuplicate";
            this.tabDuplicate.Padding = new System.Windows.Forms.Padding(3);
            this.tabDuplicate.Size = new System.Drawing.Size(684, 262);
            this.tabDuplicate.TabIndex = 1;
            this.tabDuplicate.Text = "新規と重複";
            this.tabDuplicate.UseVisualStyleBackColor = true;
            // 
            // rdoDefault
            // 
            this.rdoDefault.AutoSize = true;
            this.rdoDefault.Checked = true;
            this.rdoDefault.Location = new System.Drawing.Point(8, 6);
            this.rdoDefault.Name = "rdoDefault";
            this.rdoDefault.Size = new System.Drawing.Size(157, 23);
            this.rdoDefault.TabIndex = 0;
            this.rdoDefault.TabStop = true;
            this.rdoDefault.Text = "団体の個人識別キー";
            this.rdoDefault.UseVisualStyleBackColor = true;
            // 
            // lblKojinKey
            // 
            this.lblKojinKey.AutoSize = true;
            this.lblKojinKey.Location = new System.Drawing.Point(184, 8);
            this.lblKojinKey.Name = "lblKojinKey";
            this.lblKojinKey.Size = new System.Drawing.Size(0, 19);
            this.lblKojinKey.TabIndex = 1;
            // 
            // rdoKojinNo
            // 
            this.rdoKojinNo.AutoSize = true;
            this.rdoKojinNo.Location = new System.Drawing.Point(8, 32);
            this.rdoKojinNo.Name = "rdoKojinNo";
            this.rdoKojinNo.Size = new System.Drawing.Size(87, 23);
            this.rdoKojinNo.TabIndex = 2;
            this.rdoKojinNo.Text = "個人番号";
            this.rdoKojinNo.UseVisualStyleBackColor = true;
            // 
            // rdoKojinInfo
            // 
            this.rdoKojinInfo.AutoSize = true;
            this.rdoKojinInfo.Location = new System.Drawing.Point(8, 58);
            this.rdoKojinInfo.Name = "rdoKojinInfo";
            this.rdoKojinInfo.Size = new System.Drawing.Size(157, 23);
            this.rdoKojinInfo.TabIndex = 3;
            this.rdoKojinInfo.Text = "個人識別項目を選ぶ";
            this.rdoKojinInfo.UseVisualStyleBackColor = true;
            this.rdoKojinInfo.CheckedChanged += new System.EventHandler(this.rdoKojinInfo_CheckedChanged);
            // 
            // dgvDuplicate
            // 
            this.dgvDuplicate.AllowUserToAddRows = false;
            this.dgvDuplicate.AllowUserToDeleteRows = false;
            this.dgvDuplicate.AllowUserToResizeRows = false;
            this.dgvDuplicate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDuplicate.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDuplicate.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDupSelect,
            this.colDupItem,
            this.colDupSystem});
            this.dgvDuplicate.Enabled = false;
            this.dgvDuplicate.Location = new System.Drawing.Point(28, 84);
            this.dgvDuplicate.Name = "dgvDuplicate";
            this.dgvDuplicate.RowHeadersVisible = false;
            this.dgvDuplicate.RowTemplate.Height = 21;
            this.dgvDuplicate.Size = new System.Drawing.Size(504, 174);
            this.dgvDuplicate.TabIndex = 4;
            this.dgvDuplicate.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvDuplicate_CurrentCellDirtyStateChanged);
            // 
            // colDupSelect
            // 
            this.colDupSelect.HeaderText = "選択";
            this.colDupSelect.Name = "colDupSelect";
            this.colDupSelect.Width = 56;
            // 
            // colDupItem
            // 
            this.colDupItem.HeaderText = "個人識別項目";
            this.colDupItem.Name = "colDupItem";
            this.colDupItem.ReadOnly = true;
            this.colDupItem.Width = 200;
            // 
            // colDupSystem
            // 
            this.colDupSystem.HeaderText = "システムのデータ項目";
            this.colDupSystem.Name = "colDupSystem";
            this.colDupSystem.Width = 224;
            // 
            // cmdDuplicateSave
            // 
            this.cmdDuplicateSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDuplicateSave.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.StatusAnnotations_Complete_and_ok_16xLG_color;
            this.cmdDuplicateSave.Location = new System.Drawing.Point(544, 218);
            this.cmdDuplicateSave.Name = "cmdDuplicateSave";
            this.cmdDuplicateSave.Size = new System.Drawing.Size(136, 40);
            this.cmdDuplicateSave.TabIndex = 5;
            this.cmdDuplicateSave.Text = "反映";
            this.cmdDuplicateSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdDuplicateSave.UseVisualStyleBackColor = true;
            this.cmdDuplicateSave.Click += new System.EventHandler(this.cmdDuplicateSave_Click);
            // 
            // tabWariate
            // 
            this.tabWariate.Controls.Add(this.dgvWariate);
            this.tabWariate.Controls.Add(this.cmdWariateSave);
            this.tabWariate.Controls.Add(this.cmdWariateReset);
            this.tabWariate.Location = new System.Drawing.Point(4, 28);
            this.tabWariate.Name = "tabWariate";
            this.tabWariate.Padding = new System.Windows.Forms.Padding(3);
            this.tabWariate.Size = new System.Drawing.Size(684, 262);
            this.tabWariate.TabIndex = 2;
            this.tabWariate.Text = "割り当て";
            this.tabWariate.UseVisualStyleBackColor = true;
            // 
            // dgvWariate
            // 
            this.dgvWariate.AllowUserToAddRows = false;
            this.dgvWariate.AllowUserToDeleteRows = false;
            this.dgvWariate.AllowUserToResizeRows = false;
            this.dgvWariate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvWariate.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvWariate.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colWariateItem,
            this.colWariateSystem});
            this.dgvWariate.Location = new System.Drawing.Point(8, 6);
            this.dgvWariate.Name = "dgvWariate";
            this.dgvWariate.RowHeadersVisible = false;
            this.dgvWariate.RowTemplate.Height = 21;
            this.dgvWariate.Size = new System.Drawing.Size(524, 252);
            this.dgvWariate.TabIndex = 0;
            // 
            // colWariateItem
            // 
            this.colWariateItem.HeaderText = "データ管理システム";
            this.colWariateItem.Name = "colWariateItem";
            this.colWariateItem.ReadOnly = true;
            this.colWariateItem.Width = 240;
            // 
            // colWariateSystem
            // 
            this.colWariateSystem.HeaderText = "マルチマーカー";
            this.colWariateSystem.Name = "colWariateSystem";
            this.colWariateSystem.Width = 240;
            // 
            // cmdWariateSave
            // 
            this.cmdWariateSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdWariateSave.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.StatusAnnotations_Complete_and_ok_16xLG_color;
            this.cmdWariateSave.Location = new System.Drawing.Point(544, 218);
            this.cmdWariateSave.Name = "cmdWariateSave";
            this.cmdWariateSave.Size = new System.Drawing.Size(136, 40);
            this.cmdWariateSave.TabIndex = 2;
            this.cmdWariateSave.Text = "保存";
            this.cmdWariateSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdWariateSave.UseVisualStyleBackColor = true;
            this.cmdWariateSave.Click += new System.EventHandler(this.cmdWariateSave_Click);
            // 
            // cmdWariateReset
            // 
            this.cmdWariateReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdWariateReset.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.arrow_back_color_32xLG;
            this.cmdWariateReset.Location = new System.Drawing.Point(544, 174);
            this.cmdWariateReset.Name = "cmdWariateReset";
            this.cmdWariateReset.Size = new System.Drawing.Size(136, 40);
            this.cmdWariateReset.TabIndex = 1;
            this.cmdWariateReset.Text = "推奨に戻す";
            this.cmdWariateReset.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdWariateReset.UseVisualStyleBackColor = true;
            this.cmdWariateReset.Click += new System.EventHandler(this.cmdWariateReset_Click);
            // 
            // ucWrite
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.lblInsert);
            this.Controls.Add(this.lblUpdate);
            this.Controls.Add(this.lblUnknown);
            this.Controls.Add(this.lblConvertLog);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.tabMain);
            this.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ucWrite";
            this.Size = new System.Drawing.Size(692, 400);
            this.tabMain.ResumeLayout(false);
            this.tabData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            this.tabDuplicate.ResumeLayout(false);
            this.tabDuplicate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDuplicate)).EndInit();
            this.tabWariate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvWariate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Label lblInsert;
        private System.Windows.Forms.Label lblUpdate;
        private System.Windows.Forms.Label lblUnknown;
        private System.Windows.Forms.Label lblConvertLog;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabData;
        private System.Windows.Forms.DataGridView dgvData;
        private System.Windows.Forms.Button cmdInsert;
        private System.Windows.Forms.Button cmdUpdate;
        private System.Windows.Forms.Button cmdCsv;
        private System.Windows.Forms.TabPage tabDuplicate;
        private System.Windows.Forms.RadioButton rdoDefault;
        private System.Windows.Forms.Label lblKojinKey;
        private System.Windows.Forms.RadioButton rdoKojinNo;
        private System.Windows.Forms.RadioButton rdoKojinInfo;
        private System.Windows.Forms.DataGridView dgvDuplicate;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colDupSelect;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDupItem;
        private System.Windows.Forms.DataGridViewComboBoxColumn colDupSystem;
        private System.Windows.Forms.Button cmdDuplicateSave;
        private System.Windows.Forms.TabPage tabWariate;
        private System.Windows.Forms.DataGridView dgvWariate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colWariateItem;
        private System.Windows.Forms.DataGridViewComboBoxColumn colWariateSystem;
        private System.Windows.Forms.Button cmdWariateSave;
        private System.Windows.Forms.Button cmdWariateReset;
    }
}
