namespace findImage
{
    partial class SelectFilesFromSusieCatalog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBoxSortType = new System.Windows.Forms.GroupBox();
            this.radioButtonFilenameUp = new System.Windows.Forms.RadioButton();
            this.radioButtonSizeDown = new System.Windows.Forms.RadioButton();
            this.radioButtonSizeUp = new System.Windows.Forms.RadioButton();
            this.radioButtonDateDown = new System.Windows.Forms.RadioButton();
            this.radioButtonDateUp = new System.Windows.Forms.RadioButton();
            this.radioButtonExtnameDown = new System.Windows.Forms.RadioButton();
            this.radioButtonExtnameUp = new System.Windows.Forms.RadioButton();
            this.radioButtonFilenameDown = new System.Windows.Forms.RadioButton();
            this.radioButtonSusie = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.flowLayoutPanelCatalog = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBoxSortType.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSortType
            // 
            this.groupBoxSortType.Controls.Add(this.radioButtonFilenameUp);
            this.groupBoxSortType.Controls.Add(this.radioButtonSizeDown);
            this.groupBoxSortType.Controls.Add(this.radioButtonSizeUp);
            this.groupBoxSortType.Controls.Add(this.radioButtonDateDown);
            this.groupBoxSortType.Controls.Add(this.radioButtonDateUp);
            this.groupBoxSortType.Controls.Add(this.radioButtonExtnameDown);
            this.groupBoxSortType.Controls.Add(this.radioButtonExtnameUp);
            this.groupBoxSortType.Controls.Add(this.radioButtonFilenameDown);
            this.groupBoxSortType.Controls.Add(this.radioButtonSusie);
            this.groupBoxSortType.Location = new System.Drawing.Point(12, 12);
            this.groupBoxSortType.Name = "groupBoxSortType";
            this.groupBoxSortType.Size = new System.Drawing.Size(388, 83);
            this.groupBoxSortType.TabIndex = 1;
            this.groupBoxSortType.TabStop = false;
            this.groupBoxSortType.Text = "ソート順序";
            // 
            // radioButtonFilenameUp
            // 
            this.radioButtonFilenameUp.AutoSize = true;
            this.radioButtonFilenameUp.Location = new System.Drawing.Point(6, 40);
            this.radioButtonFilenameUp.Name = "radioButtonFilenameUp";
            this.radioButtonFilenameUp.Size = new System.Drawing.Size(101, 16);
            this.radioButtonFilenameUp.TabIndex = 8;
            this.radioButtonFilenameUp.TabStop = true;
            this.radioButtonFilenameUp.Tag = "";
            this.radioButtonFilenameUp.Text = "ファイル名(昇順)";
            this.radioButtonFilenameUp.UseVisualStyleBackColor = true;
            this.radioButtonFilenameUp.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSizeDown
            // 
            this.radioButtonSizeDown.AutoSize = true;
            this.radioButtonSizeDown.Location = new System.Drawing.Point(295, 62);
            this.radioButtonSizeDown.Name = "radioButtonSizeDown";
            this.radioButtonSizeDown.Size = new System.Drawing.Size(84, 16);
            this.radioButtonSizeDown.TabIndex = 7;
            this.radioButtonSizeDown.TabStop = true;
            this.radioButtonSizeDown.Text = "サイズ(降順)";
            this.radioButtonSizeDown.UseVisualStyleBackColor = true;
            this.radioButtonSizeDown.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSizeUp
            // 
            this.radioButtonSizeUp.AutoSize = true;
            this.radioButtonSizeUp.Location = new System.Drawing.Point(295, 40);
            this.radioButtonSizeUp.Name = "radioButtonSizeUp";
            this.radioButtonSizeUp.Size = new System.Drawing.Size(84, 16);
            this.radioButtonSizeUp.TabIndex = 6;
            this.radioButtonSizeUp.TabStop = true;
            this.radioButtonSizeUp.Text = "サイズ(昇順)";
            this.radioButtonSizeUp.UseVisualStyleBackColor = true;
            this.radioButtonSizeUp.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonDateDown
            // 
            this.radioButtonDateDown.AutoSize = true;
            this.radioButtonDateDown.Location = new System.Drawing.Point(210, 62);
            this.radioButtonDateDown.Name = "radioButtonDateDown";
            this.radioButtonDateDown.Size = new System.Drawing.Size(79, 16);
            this.radioButtonDateDown.TabIndex = 5;
            this.radioButtonDateDown.TabStop = true;
            this.radioButtonDateDown.Text = "日付(降順)";
            this.radioButtonDateDown.UseVisualStyleBackColor = true;
            this.radioButtonDateDown.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonDateUp
            // 
            this.radioButtonDateUp.AutoSize = true;
            this.radioButtonDateUp.Location = new System.Drawing.Point(210, 40);
            this.radioButtonDateUp.Name = "radioButtonDateUp";
            this.radioButtonDateUp.Size = new System.Drawing.Size(79, 16);
            this.radioButtonDateUp.TabIndex = 4;
            this.radioButtonDateUp.TabStop = true;
            this.radioButtonDateUp.Text = "日付(昇順)";
            this.radioButtonDateUp.UseVisualStyleBackColor = true;
            this.radioButtonDateUp.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonExtnameDown
            // 
            this.radioButtonExtnameDown.AutoSize = true;
            this.radioButtonExtnameDown.Location = new System.Drawing.Point(113, 62);
            this.radioButtonExtnameDown.Name = "radioButtonExtnameDown";
            this.radioButtonExtnameDown.Size = new System.Drawing.Size(91, 16);
            this.radioButtonExtnameDown.TabIndex = 3;
            this.radioButtonExtnameDown.TabStop = true;
            this.radioButtonExtnameDown.Text = "拡張子(降順)";
            this.radioButtonExtnameDown.UseVisualStyleBackColor = true;
            this.radioButtonExtnameDown.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonExtnameUp
            // 
            this.radioButtonExtnameUp.AutoSize = true;
            this.radioButtonExtnameUp.Location = new System.Drawing.Point(113, 40);
            this.radioButtonExtnameUp.Name = "radioButtonExtnameUp";
            this.radioButtonExtnameUp.Size = new System.Drawing.Size(91, 16);
            this.radioButtonExtnameUp.TabIndex = 2;
            this.radioButtonExtnameUp.TabStop = true;
            this.radioButtonExtnameUp.Text = "拡張子(昇順)";
            this.radioButtonExtnameUp.UseVisualStyleBackColor = true;
            this.radioButtonExtnameUp.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonFilenameDown
            // 
            this.radioButtonFilenameDown.AutoSize = true;
            this.radioButtonFilenameDown.Location = new System.Drawing.Point(6, 62);
            this.radioButtonFilenameDown.Name = "radioButtonFilenameDown";
            this.radioButtonFilenameDown.Size = new System.Drawing.Size(101, 16);
            this.radioButtonFilenameDown.TabIndex = 1;
            this.radioButtonFilenameDown.TabStop = true;
            this.radioButtonFilenameDown.Text = "ファイル名(降順)";
            this.radioButtonFilenameDown.UseVisualStyleBackColor = true;
            this.radioButtonFilenameDown.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSusie
            // 
            this.radioButtonSusie.AutoSize = true;
            this.radioButtonSusie.Location = new System.Drawing.Point(6, 18);
            this.radioButtonSusie.Name = "radioButtonSusie";
            this.radioButtonSusie.Size = new System.Drawing.Size(86, 16);
            this.radioButtonSusie.TabIndex = 0;
            this.radioButtonSusie.TabStop = true;
            this.radioButtonSusie.Tag = "";
            this.radioButtonSusie.Text = "並び替えない";
            this.radioButtonSusie.UseVisualStyleBackColor = true;
            this.radioButtonSusie.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(487, 72);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(406, 72);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(404, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(175, 36);
            this.label1.TabIndex = 4;
            this.label1.Text = "検索したい画像を選んでください。\r\nctrキーやl, shiftキーを使い、\r\n複数の画像を同時に選択できます。";
            // 
            // flowLayoutPanelCatalog
            // 
            this.flowLayoutPanelCatalog.AutoScroll = true;
            this.flowLayoutPanelCatalog.Location = new System.Drawing.Point(12, 101);
            this.flowLayoutPanelCatalog.Name = "flowLayoutPanelCatalog";
            this.flowLayoutPanelCatalog.Size = new System.Drawing.Size(562, 242);
            this.flowLayoutPanelCatalog.TabIndex = 5;
            // 
            // SelectFilesFromSusieCatalog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 354);
            this.Controls.Add(this.flowLayoutPanelCatalog);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxSortType);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectFilesFromSusieCatalog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "検索する画像を選択";
            this.Resize += new System.EventHandler(this.SelectFilesFromSusieCatalog_Resize);
            this.groupBoxSortType.ResumeLayout(false);
            this.groupBoxSortType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupBoxSortType;
        private System.Windows.Forms.RadioButton radioButtonExtnameUp;
        private System.Windows.Forms.RadioButton radioButtonFilenameDown;
        private System.Windows.Forms.RadioButton radioButtonSusie;
        private System.Windows.Forms.RadioButton radioButtonSizeDown;
        private System.Windows.Forms.RadioButton radioButtonSizeUp;
        private System.Windows.Forms.RadioButton radioButtonDateDown;
        private System.Windows.Forms.RadioButton radioButtonDateUp;
        private System.Windows.Forms.RadioButton radioButtonExtnameDown;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelCatalog;
        private System.Windows.Forms.RadioButton radioButtonFilenameUp;
    }
}
