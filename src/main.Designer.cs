namespace mm60PlgSv連合会取り込み
{
    partial class FormMain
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

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.label説明 = new System.Windows.Forms.Label();
            this.labelタイトル = new System.Windows.Forms.Label();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.labelVersion = new System.Windows.Forms.Label();
            this.label団体名 = new System.Windows.Forms.Label();
            this.label団体 = new System.Windows.Forms.Label();
            this.ucHelp1 = new mm50toolbox.ucHelp();
            this.lblMainMessage = new System.Windows.Forms.Label();
            this.chkAllowReset = new System.Windows.Forms.CheckBox();
            this.lnkReset = new System.Windows.Forms.LinkLabel();
            this.ucWrite = new mm60PlgSv連合会取り込み.ucWrite();
            this.ucRead = new mm60PlgSv連合会取り込み.ucRead();
            this.cmdBack = new System.Windows.Forms.Button();
            this.cmdNext = new System.Windows.Forms.Button();
            this.labelIcon = new System.Windows.Forms.Label();
            this.panelLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // label説明
            // 
            this.label説明.AutoSize = true;
            this.label説明.Location = new System.Drawing.Point(80, 48);
            this.label説明.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label説明.Name = "label説明";
            this.label説明.Size = new System.Drawing.Size(53, 19);
            this.label説明.TabIndex = 59;
            this.label説明.Text = "(説明)";
            // 
            // labelタイトル
            // 
            this.labelタイトル.AutoSize = true;
            this.labelタイトル.Font = new System.Drawing.Font("Meiryo UI", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelタイトル.Location = new System.Drawing.Point(72, 0);
            this.labelタイトル.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelタイトル.Name = "labelタイトル";
            this.labelタイトル.Size = new System.Drawing.Size(176, 41);
            this.labelタイトル.TabIndex = 58;
            this.labelタイトル.Text = "（タイトル）";
            // 
            // panelLeft
            // 
            this.panelLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.panelLeft.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.panelLeft.Controls.Add(this.labelVersion);
            this.panelLeft.Controls.Add(this.label団体名);
            this.panelLeft.Location = new System.Drawing.Point(0, 88);
            this.panelLeft.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(80, 472);
            this.panelLeft.TabIndex = 64;
            // 
            // labelVersion
            // 
            this.labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(0, 452);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(60, 19);
            this.labelVersion.TabIndex = 73;
            this.labelVersion.Text = "0.0.0.0";
            // 
            // label団体名
            // 
            this.label団体名.AutoSize = true;
            this.label団体名.Location = new System.Drawing.Point(0, 0);
            this.label団体名.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label団体名.Name = "label団体名";
            this.label団体名.Size = new System.Drawing.Size(54, 19);
            this.label団体名.TabIndex = 46;
            this.label団体名.Text = "団体名";
            // 
            // label団体
            // 
            this.label団体.AutoSize = true;
            this.label団体.Location = new System.Drawing.Point(88, 88);
            this.label団体.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label団体.Name = "label団体";
            this.label団体.Size = new System.Drawing.Size(54, 19);
            this.label団体.TabIndex = 69;
            this.label団体.Text = "＊＊＊";
            // 
            // ucHelp1
            // 
            this.ucHelp1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ucHelp1.BackColor = System.Drawing.Color.Transparent;
            this.ucHelp1.Location = new System.Drawing.Point(736, 0);
            this.ucHelp1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ucHelp1.mmHelpPath = ".";
            this.ucHelp1.mmTitle = "取り込み_連合会形式";
            this.ucHelp1.Name = "ucHelp1";
            this.ucHelp1.Size = new System.Drawing.Size(48, 48);
            this.ucHelp1.TabIndex = 82;
            // 
            // lblMainMessage
            // 
            this.lblMainMessage.AutoSize = true;
            this.lblMainMessage.ForeColor = System.Drawing.Color.Red;
            this.lblMainMessage.Location = new System.Drawing.Point(355, 48);
            this.lblMainMessage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMainMessage.Name = "lblMainMessage";
            this.lblMainMessage.Size = new System.Drawing.Size(0, 19);
            this.lblMainMessage.TabIndex = 87;
            // 
            // chkAllowReset
            // 
            this.chkAllowReset.AutoSize = true;
            this.chkAllowReset.Location = new System.Drawing.Point(168, 536);
            this.chkAllowReset.Name = "chkAllowReset";
            this.chkAllowReset.Size = new System.Drawing.Size(58, 23);
            this.chkAllowReset.TabIndex = 74;
            this.chkAllowReset.Text = "許可";
            this.chkAllowReset.UseVisualStyleBackColor = true;
            this.chkAllowReset.CheckedChanged += new System.EventHandler(this.chkAllowReset_CheckedChanged);
            // 
            // lnkReset
            // 
            this.lnkReset.AutoSize = true;
            this.lnkReset.Enabled = false;
            this.lnkReset.Location = new System.Drawing.Point(88, 536);
            this.lnkReset.Name = "lnkReset";
            this.lnkReset.Size = new System.Drawing.Size(79, 19);
            this.lnkReset.TabIndex = 126;
            this.lnkReset.TabStop = true;
            this.lnkReset.Text = "初期に戻す";
            this.lnkReset.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkReset_LinkClicked);
            // 
            // ucWrite
            // 
            this.ucWrite.Font = new System.Drawing.Font("Meiryo UI", 11.25F);
            this.ucWrite.Location = new System.Drawing.Point(284, 112);
            this.ucWrite.Margin = new System.Windows.Forms.Padding(0);
            this.ucWrite.Name = "ucWrite";
            this.ucWrite.Size = new System.Drawing.Size(692, 400);
            this.ucWrite.TabIndex = 2;
            this.ucWrite.Visible = false;
            // 
            // ucRead
            // 
            this.ucRead.Font = new System.Drawing.Font("Meiryo UI", 11.25F);
            this.ucRead.Location = new System.Drawing.Point(88, 112);
            this.ucRead.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ucRead.Name = "ucRead";
            this.ucRead.Size = new System.Drawing.Size(694, 400);
            this.ucRead.TabIndex = 1;
            // 
            // cmdBack
            // 
            this.cmdBack.Enabled = false;
            this.cmdBack.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.arrow_back_color_32xLG;
            this.cmdBack.Location = new System.Drawing.Point(608, 520);
            this.cmdBack.Name = "cmdBack";
            this.cmdBack.Size = new System.Drawing.Size(96, 40);
            this.cmdBack.TabIndex = 3;
            this.cmdBack.Text = "戻る";
            this.cmdBack.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cmdBack.UseVisualStyleBackColor = true;
            this.cmdBack.Click += new System.EventHandler(this.cmdBack_Click);
            // 
            // cmdNext
            // 
            this.cmdNext.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.arrow_Forward_color_32xLG;
            this.cmdNext.Location = new System.Drawing.Point(688, 520);
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new System.Drawing.Size(96, 40);
            this.cmdNext.TabIndex = 4;
            this.cmdNext.Text = "次へ";
            this.cmdNext.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.cmdNext.UseVisualStyleBackColor = true;
            this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
            // 
            // labelIcon
            // 
            this.labelIcon.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.labelIcon.Font = new System.Drawing.Font("MS UI Gothic", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelIcon.Image = global::mm60PlgSv連合会取り込み.Properties.Resources.Workflow_32xLG;
            this.labelIcon.Location = new System.Drawing.Point(0, 0);
            this.labelIcon.Name = "labelIcon";
            this.labelIcon.Size = new System.Drawing.Size(80, 80);
            this.labelIcon.TabIndex = 86;
            this.labelIcon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.chkAllowReset);
            this.Controls.Add(this.lnkReset);
            this.Controls.Add(this.lblMainMessage);
            this.Controls.Add(this.cmdBack);
            this.Controls.Add(this.ucWrite);
            this.Controls.Add(this.cmdNext);
            this.Controls.Add(this.labelIcon);
            this.Controls.Add(this.ucHelp1);
            this.Controls.Add(this.label団体);
            this.Controls.Add(this.label説明);
            this.Controls.Add(this.labelタイトル);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.ucRead);
            this.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.Text = "＊＊＊";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.panelLeft.ResumeLayout(false);
            this.panelLeft.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label label説明;
        private System.Windows.Forms.Label labelタイトル;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Label label団体名;
        private System.Windows.Forms.Label label団体;
        private mm50toolbox.ucHelp ucHelp1;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelIcon;
        private System.Windows.Forms.Button cmdNext;
        private ucRead ucRead;
        private ucWrite ucWrite;
        private System.Windows.Forms.Button cmdBack;
        private System.Windows.Forms.Label lblMainMessage;
        private System.Windows.Forms.CheckBox chkAllowReset;
        private System.Windows.Forms.LinkLabel lnkReset;
    }
}
