namespace QueryFieldUsage
{
    partial class QueryFieldUsage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryFieldUsage));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeViewFields = new System.Windows.Forms.TreeView();
            this.imageListFieldUsage = new System.Windows.Forms.ImageList(this.components);
            this.cobolBrowseControl1 = new Ixnovel.CobolBrowseControl();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxRef = new System.Windows.Forms.CheckBox();
            this.checkBoxDefn = new System.Windows.Forms.CheckBox();
            this.checkBoxQual = new System.Windows.Forms.CheckBox();
            this.buttonReport = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxFieldMask = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTipField = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(4, 19);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeViewFields);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.cobolBrowseControl1);
            this.splitContainer1.Size = new System.Drawing.Size(761, 446);
            this.splitContainer1.SplitterDistance = 253;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 0;
            // 
            // treeViewFields
            // 
            this.treeViewFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewFields.ImageIndex = 0;
            this.treeViewFields.ImageList = this.imageListFieldUsage;
            this.treeViewFields.Location = new System.Drawing.Point(0, 0);
            this.treeViewFields.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewFields.Name = "treeViewFields";
            this.treeViewFields.SelectedImageIndex = 0;
            this.treeViewFields.Size = new System.Drawing.Size(253, 446);
            this.treeViewFields.TabIndex = 0;
            this.treeViewFields.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewFieldsAfterSelect);
            // 
            // imageListFieldUsage
            // 
            this.imageListFieldUsage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFieldUsage.ImageStream")));
            this.imageListFieldUsage.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListFieldUsage.Images.SetKeyName(0, "relationship.png");
            this.imageListFieldUsage.Images.SetKeyName(1, "ComponentPiece.png");
            // 
            // cobolBrowseControl1
            // 
            this.cobolBrowseControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cobolBrowseControl1.Location = new System.Drawing.Point(0, 0);
            this.cobolBrowseControl1.Margin = new System.Windows.Forms.Padding(5);
            this.cobolBrowseControl1.Name = "cobolBrowseControl1";
            this.cobolBrowseControl1.Size = new System.Drawing.Size(503, 446);
            this.cobolBrowseControl1.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.splitContainer1);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 105);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(769, 469);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.buttonReport);
            this.groupBox1.Controls.Add(this.buttonOK);
            this.groupBox1.Controls.Add(this.textBoxFieldMask);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(769, 105);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxRef);
            this.groupBox3.Controls.Add(this.checkBoxDefn);
            this.groupBox3.Controls.Add(this.checkBoxQual);
            this.groupBox3.Location = new System.Drawing.Point(20, 48);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox3.Size = new System.Drawing.Size(364, 49);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Hide usage for:";
            // 
            // checkBoxRef
            // 
            this.checkBoxRef.AutoSize = true;
            this.checkBoxRef.Location = new System.Drawing.Point(243, 20);
            this.checkBoxRef.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxRef.Name = "checkBoxRef";
            this.checkBoxRef.Size = new System.Drawing.Size(96, 21);
            this.checkBoxRef.TabIndex = 7;
            this.checkBoxRef.Text = "Reference";
            this.checkBoxRef.UseVisualStyleBackColor = true;
            this.checkBoxRef.CheckedChanged += new System.EventHandler(this.CheckBoxUsageCheckedChanged);
            // 
            // checkBoxDefn
            // 
            this.checkBoxDefn.AutoSize = true;
            this.checkBoxDefn.Location = new System.Drawing.Point(21, 20);
            this.checkBoxDefn.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxDefn.Name = "checkBoxDefn";
            this.checkBoxDefn.Size = new System.Drawing.Size(89, 21);
            this.checkBoxDefn.TabIndex = 5;
            this.checkBoxDefn.Text = "Definition";
            this.checkBoxDefn.UseVisualStyleBackColor = true;
            this.checkBoxDefn.CheckedChanged += new System.EventHandler(this.CheckBoxUsageCheckedChanged);
            // 
            // checkBoxQual
            // 
            this.checkBoxQual.AutoSize = true;
            this.checkBoxQual.Location = new System.Drawing.Point(123, 20);
            this.checkBoxQual.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxQual.Name = "checkBoxQual";
            this.checkBoxQual.Size = new System.Drawing.Size(108, 21);
            this.checkBoxQual.TabIndex = 6;
            this.checkBoxQual.Text = "Qualification";
            this.checkBoxQual.UseVisualStyleBackColor = true;
            this.checkBoxQual.CheckedChanged += new System.EventHandler(this.CheckBoxUsageCheckedChanged);
            // 
            // buttonReport
            // 
            this.buttonReport.Image = global::QueryFieldUsage.Properties.Resources.DocumentExport;
            this.buttonReport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonReport.Location = new System.Drawing.Point(432, 12);
            this.buttonReport.Margin = new System.Windows.Forms.Padding(4);
            this.buttonReport.Name = "buttonReport";
            this.buttonReport.Size = new System.Drawing.Size(100, 33);
            this.buttonReport.TabIndex = 3;
            this.buttonReport.Text = "Report";
            this.buttonReport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTipField.SetToolTip(this.buttonReport, "Produce a report of field usage");
            this.buttonReport.UseVisualStyleBackColor = true;
            this.buttonReport.Click += new System.EventHandler(this.ButtonReportClick);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Image = global::QueryFieldUsage.Properties.Resources.CheckMark1;
            this.buttonOK.Location = new System.Drawing.Point(376, 12);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(32, 33);
            this.buttonOK.TabIndex = 2;
            this.toolTipField.SetToolTip(this.buttonOK, "Fields matching this mask");
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOkClick);
            // 
            // textBoxFieldMask
            // 
            this.textBoxFieldMask.Location = new System.Drawing.Point(160, 16);
            this.textBoxFieldMask.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxFieldMask.Name = "textBoxFieldMask";
            this.textBoxFieldMask.Size = new System.Drawing.Size(207, 22);
            this.textBoxFieldMask.TabIndex = 1;
            this.textBoxFieldMask.Text = "*";
            this.toolTipField.SetToolTip(this.textBoxFieldMask, "Mask for field name");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 21);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Field Name:";
            // 
            // toolTipField
            // 
            this.toolTipField.IsBalloon = true;
            this.toolTipField.ToolTipTitle = "Field Usage";
            // 
            // QueryFieldUsage
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(769, 574);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "QueryFieldUsage";
            this.Text = "Cobol Field Usage";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QueryFieldUsage_FormClosing);
            this.Load += new System.EventHandler(this.QueryFieldUsage_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeViewFields;
        private System.Windows.Forms.ImageList imageListFieldUsage;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonReport;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxFieldMask;
        private System.Windows.Forms.Label label1;
        private Ixnovel.CobolBrowseControl cobolBrowseControl1;
        private System.Windows.Forms.ToolTip toolTipField;
        private System.Windows.Forms.CheckBox checkBoxDefn;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxRef;
        private System.Windows.Forms.CheckBox checkBoxQual;
    }
}
