/*
 * Lets a user see which COBOL programs call, or are called by, programs whose names match a mask,
 * and view the source behind each call. The OK button, or a change of direction, lists the
 * matching programs as top-level tree nodes and fills one level of children under each; expanding
 * a node fills the next level only when it is needed. Each node the code creates carries a
 * ProgramEdit in its Tag, and selecting a node uses it to open the source in the browse pane. The
 * mask and the direction persist in the per-user registry. The Report button writes the top-level
 * programs and their usages to an XML file and then opens it.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using Ixnovel;
using Ixnovel.Base;
using Ixnovel.Dictionary;


#endregion Using Directives

namespace QueryProgramUsage {
   public class QueryProgramUsage : Form {
      /// <summary>
      /// The form keeps one restored Configuration for its whole lifetime, and every dictionary
      /// query passes it along.
      /// </summary>
      private readonly Configuration _config;
      private Button buttonReport;
      private ToolTip toolTipProgram;
      private Button buttonOK;
      private TextBox textBoxProgramMask;
      private Label label1;
      private ImageList imageListProgramUsage;
      private TreeView treeViewPrograms;
      private SplitContainer splitContainer1;
      private GroupBox groupBox3;
      private GroupBox groupBox2;
      private GroupBox groupBox1;
      private System.ComponentModel.IContainer components = null;
      private CobolBrowseControl cobolBrowseControl1;
      private RadioButton radioButtonCalling;
      private RadioButton radioButtonCalledBy;

      /// <summary>
      /// Environment variables are set from the restored configuration before InitializeComponent,
      /// so they are in place before any control is created.
      /// </summary>
      public QueryProgramUsage() {
         Cobol.SetQuabeVexEnvironment();

         _config = new Configuration();
         _config.Restore();

         _config.SetEnvironmentVariables();
         InitializeComponent();
      }

      private void QueryProgramUsage_Load(object sender, EventArgs e) {
         Cursor.Current = Cursors.WaitCursor;
         Cursor.Show();

         // UserAppDataRegistry can be null, and then the designer defaults stay: the mask "*" with
         // calling mode checked.
         if (Application.UserAppDataRegistry != null) {
            // A missing Program key falls back to "*". The stored mask is in upper case because
            // ButtonOkClick upper-cases it before saving it.
            textBoxProgramMask.Text = (string)Application.UserAppDataRegistry.GetValue("Program", "*");
            // The value is written with bool.ToString, so only "True" selects calling mode. A
            // missing key returns null, which selects called-by mode.
            if ((string)Application.UserAppDataRegistry.GetValue("ShowPgmsCallingThis") == "True") {
               radioButtonCalling.Checked = true;
               radioButtonCalledBy.Checked = false;
            } else {
               // Checking radioButtonCalledBy unchecks radioButtonCalling, which raises that
               // button's CheckedChanged event and so runs ButtonOkClick with the restored mask.
               radioButtonCalledBy.Checked = true;
               radioButtonCalling.Checked = false;
            }
         }

         Cursor.Hide();
         Cursor.Current = Cursors.Arrow;
      }

      private void QueryProgramUsage_FormClosing(object sender, FormClosingEventArgs e) {
      }

      #region COBOL reference table methods

      /// <summary>
      /// Rebuilds the tree from scratch. It also handles radioButtonCalling.CheckedChanged, so
      /// switching direction reruns the query with the current mask.
      /// </summary>
      private void ButtonOkClick(object sender, EventArgs e) {
         Cursor.Current = Cursors.WaitCursor;
         Cursor.Show();

         // The invariant culture keeps the result the same whatever the user's locale, e.g. "pay*"
         // becomes "PAY*" for both the registry and the query.
         string mask = textBoxProgramMask.Text.ToUpper(CultureInfo.InvariantCulture);

         if (Application.UserAppDataRegistry != null) {
            Application.UserAppDataRegistry.SetValue("Program", mask);
            Application.UserAppDataRegistry.SetValue("ShowPgmsCallingThis", radioButtonCalling.Checked.ToString(CultureInfo.InvariantCulture));
         }

         var progs = TheDictionary.CobolDictionary.ListProgramsMatchingMask(mask, _config);
         treeViewPrograms.BeginUpdate();
         treeViewPrograms.Nodes.Clear();
         foreach (string p in progs) {
            TreeNode tnode = new TreeNode(p);
            tnode.Tag = new ProgramEdit(p, 0, String.Empty, p, String.Empty);
            treeViewPrograms.Nodes.Add(tnode);
         }
         // Each top-level node gets its children now so that it shows an expand glyph. Deeper
         // levels wait for TreeViewProgramsBeforeExpand.
         foreach (TreeNode tnode in treeViewPrograms.Nodes) CompleteNode(tnode); // Now add the child nodes

         treeViewPrograms.EndUpdate();

         Cursor.Hide();
         Cursor.Current = Cursors.Arrow;
      }

      /// <summary>
      /// Appends one level of children without checking what tnode already has, so a second call
      /// would add duplicates. TreeViewProgramsBeforeExpand therefore calls it only for nodes that
      /// have no children.
      /// </summary>
      private void CompleteNode(TreeNode tnode) {
         // if radioButtonCalledBy.Checked = true then all programs called by the selected program will be shown
         // else (all programs calling the selected program will be shown)

         ProgramEdit prog = (ProgramEdit)tnode.Tag;
         string pname = prog.ThisProgram;

         if (radioButtonCalledBy.Checked){
            var calledPrograms = TheDictionary.CobolDictionary.FindProgramsCalledByThis(pname, _config);
            foreach (var programsCalledByThisProgram in calledPrograms) {
               TreeNode childnode = new TreeNode(programsCalledByThisProgram.ToString(),0,0);
               childnode.Tag = new ProgramEdit(programsCalledByThisProgram.CalledProgram, 0, String.Empty, programsCalledByThisProgram.CalledProgram, programsCalledByThisProgram.CallingProgram);
               tnode.Nodes.Add(childnode);
            }
         } else {
            var callingPrograms = TheDictionary.CobolDictionary.FindProgramsCallingThis(pname, _config);
            foreach (var programsCallingThisProgram in callingPrograms) {
               TreeNode childnode = new TreeNode(programsCallingThisProgram.ToString(),0,0);
               childnode.Tag = new ProgramEdit(programsCallingThisProgram.CallingProgram, programsCallingThisProgram.Line - 1, " CALL ", programsCallingThisProgram.CallingProgram, programsCallingThisProgram.CalledProgram);
               tnode.Nodes.Add(childnode);
            }
         }
      }
      #endregion COBOL reference table methods

      /// <summary>
      /// The node's ProgramEdit decides which source is shown. If SearchCobolSource returns null,
      /// the pane keeps what it already shows.
      /// </summary>
      private void TreeViewProgramsAfterSelect(object sender, TreeViewEventArgs e) {
         Cursor.Current = Cursors.WaitCursor;
         Cursor.Show();

         ProgramEdit edit = (ProgramEdit)e.Node.Tag;

         string fname = Cobol.SearchCobolSource(edit.Name);

         if (fname != null) {
            cobolBrowseControl1.OpenCobolSource(fname, edit.Line, edit.Hilite, false);
         }

         Cursor.Hide();
         Cursor.Current = Cursors.Arrow;
      }

      /// <summary>
      /// Writes one program element for each top-level node and queries the dictionary again for
      /// that node. The report therefore follows the current direction and leaves out any deeper
      /// levels the user has expanded.
      /// </summary>
      private void ButtonReportClick(object sender, EventArgs e) {
         SaveFileDialog saveFileDialog = new SaveFileDialog { DefaultExt = "xml", FileName = "Untitled", Filter = Properties.Resources.SaveReportFilterText, Title = Properties.Resources.SaveReportTitleText };

         if (saveFileDialog.ShowDialog() == DialogResult.OK) {
            string filename = saveFileDialog.FileName;
            XmlTextWriter writer = new XmlTextWriter(filename, null) { Formatting = Formatting.Indented };
            writer.WriteStartDocument();

            // When a stylesheet exists in the install directory, the report refers to it by its
            // file URI; otherwise the fixed href stays.
            string stylesheet = Ixnovel.Base.Dictionary.InstallDirectory + "pgmusage.xsl";
            string href = "type='text/xsl' href='http://schema.example/Schema/pgmusage.xsl'";
            if (File.Exists(stylesheet)) {
               Uri uri = new Uri(stylesheet);
               href = "type='text/xsl' href='" + uri.AbsoluteUri + "'";
            }
            writer.WriteProcessingInstruction("xml-stylesheet", href);

            writer.WriteStartElement("program-usage");
            foreach (TreeNode tnode in treeViewPrograms.Nodes) {
               ProgramEdit p = (ProgramEdit)tnode.Tag;
               string pname = p.Name;
               writer.WriteStartElement("program");
               writer.WriteAttributeString("name",pname);

               if (radioButtonCalledBy.Checked) {
                  // write programs called by this program
                  var calledPrograms = TheDictionary.CobolDictionary.FindProgramsCalledByThis(pname, _config);
                  // Each usage reads as the program attribute followed by the type, e.g. a program
                  // SUB called from MAIN is written as SUB with "called by MAIN".
                  string usageText = "called by " + pname;
                  foreach (var programsCalledByThisProgram in calledPrograms) {
                     writer.WriteStartElement("usage");
                     writer.WriteAttributeString("program", programsCalledByThisProgram.CalledProgram);
                     writer.WriteAttributeString("type", usageText);
                     writer.WriteAttributeString("line", programsCalledByThisProgram.Line.ToString(CultureInfo.InvariantCulture));
                     writer.WriteAttributeString("parms", programsCalledByThisProgram.ParamCount.ToString(CultureInfo.InvariantCulture));
                     writer.WriteEndElement();
                  }
               } else {
                  // all programs calling the selected program
                  var callingPrograms = TheDictionary.CobolDictionary.FindProgramsCallingThis(pname, _config);
                  // Here the listed program is the caller, so a program CALLER that calls MAIN is
                  // written as CALLER with "calls MAIN".
                  string usageText = "calls " + pname;
                  foreach (var programsCallingThisProgram in callingPrograms) {
                     writer.WriteStartElement("usage");
                     writer.WriteAttributeString("program", programsCallingThisProgram.CallingProgram);
                     writer.WriteAttributeString("type", usageText);
                     writer.WriteAttributeString("line", programsCallingThisProgram.Line.ToString(CultureInfo.InvariantCulture));
                     writer.WriteAttributeString("parms", programsCallingThisProgram.ParamCount.ToString(CultureInfo.InvariantCulture));
                     writer.WriteEndElement();
                  }
               }
               writer.WriteEndElement();
            }

            // WriteEndDocument closes the open program-usage element. The file is closed before
            // the step below opens it.
            writer.WriteEndDocument();
            writer.Close();
            // The Open verb asks the shell to open the file with its associated viewer.
            Process process = new Process { StartInfo = { FileName = filename, Verb = "Open" } };
            // Mono opens no document through the shell, so on Unix the desktop's opener is run by name.
            if (System.Environment.OSVersion.Platform == PlatformID.Unix) process.StartInfo = new ProcessStartInfo("xdg-open", "\"" + filename + "\"") { UseShellExecute = false };
            // The using block releases only the Process object. The viewer keeps running, and this
            // method does not wait for it.
            using (process) process.Start();
         }
      }

      /// <summary>
      /// Fills the grandchildren before a node opens, so its children show expand glyphs. A child
      /// that has them already keeps them when the node is expanded again.
      /// </summary>
      private void TreeViewProgramsBeforeExpand(object sender, TreeViewCancelEventArgs e) {
         treeViewPrograms.BeginUpdate();
         // Children that already have nodes are skipped, so expanding a node again adds nothing. A
         // child whose lookup found nothing stays empty and is queried again each time its parent
         // expands.
         foreach (TreeNode cnode in e.Node.Nodes) if (cnode.Nodes.Count == 0) CompleteNode(cnode); // Now add the child nodes
         treeViewPrograms.EndUpdate();
      }

      protected override void Dispose(bool disposing) {
         if (disposing && (components != null)) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// The tree and the browse pane share a split container below a top group that holds the
      /// mask, the buttons and the direction radios. Only radioButtonCalling's CheckedChanged event
      /// is wired, and that is enough for both radios because they always change together.
      /// </summary>
      private void InitializeComponent() {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryProgramUsage));
         this.toolTipProgram = new System.Windows.Forms.ToolTip(this.components);
         this.textBoxProgramMask = new System.Windows.Forms.TextBox();
         this.buttonReport = new System.Windows.Forms.Button();
         this.buttonOK = new System.Windows.Forms.Button();
         this.radioButtonCalling = new System.Windows.Forms.RadioButton();
         this.radioButtonCalledBy = new System.Windows.Forms.RadioButton();
         this.label1 = new System.Windows.Forms.Label();
         this.imageListProgramUsage = new System.Windows.Forms.ImageList(this.components);
         this.treeViewPrograms = new System.Windows.Forms.TreeView();
         this.splitContainer1 = new System.Windows.Forms.SplitContainer();
         this.cobolBrowseControl1 = new Ixnovel.CobolBrowseControl();
         this.groupBox3 = new System.Windows.Forms.GroupBox();
         this.groupBox2 = new System.Windows.Forms.GroupBox();
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.splitContainer1.Panel1.SuspendLayout();
         this.splitContainer1.Panel2.SuspendLayout();
         this.splitContainer1.SuspendLayout();
         this.groupBox3.SuspendLayout();
         this.groupBox2.SuspendLayout();
         this.groupBox1.SuspendLayout();
         this.SuspendLayout();
         // 
         // toolTipProgram
         // 
         this.toolTipProgram.IsBalloon = true;
         this.toolTipProgram.ToolTipTitle = "Program Usage";
         // 
         // textBoxProgramMask
         // 
         this.textBoxProgramMask.Location = new System.Drawing.Point(120, 13);
         this.textBoxProgramMask.Name = "textBoxProgramMask";
         this.textBoxProgramMask.Size = new System.Drawing.Size(156, 20);
         this.textBoxProgramMask.TabIndex = 1;
         this.textBoxProgramMask.Text = "*";
         this.toolTipProgram.SetToolTip(this.textBoxProgramMask, "Mask for program name");
         // 
         // buttonReport
         // 
         this.buttonReport.Image = global::QueryProgramUsage.Properties.Resources.DocumentExport;
         this.buttonReport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
         this.buttonReport.Location = new System.Drawing.Point(324, 10);
         this.buttonReport.Name = "buttonReport";
         this.buttonReport.Size = new System.Drawing.Size(75, 27);
         this.buttonReport.TabIndex = 3;
         this.buttonReport.Text = "Report";
         this.buttonReport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.toolTipProgram.SetToolTip(this.buttonReport, "Produce a report of program usage");
         this.buttonReport.UseVisualStyleBackColor = true;
         this.buttonReport.Click += new System.EventHandler(this.ButtonReportClick);
         // 
         // buttonOK
         // 
         this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.buttonOK.Image = global::QueryProgramUsage.Properties.Resources.checkMark;
         this.buttonOK.Location = new System.Drawing.Point(282, 10);
         this.buttonOK.Name = "buttonOK";
         this.buttonOK.Size = new System.Drawing.Size(24, 27);
         this.buttonOK.TabIndex = 2;
         this.toolTipProgram.SetToolTip(this.buttonOK, "Programs matching this mask");
         this.buttonOK.UseVisualStyleBackColor = true;
         this.buttonOK.Click += new System.EventHandler(this.ButtonOkClick);
         // 
         // radioButtonCalling
         // 
         this.radioButtonCalling.AutoSize = true;
         this.radioButtonCalling.Checked = true;
         this.radioButtonCalling.Location = new System.Drawing.Point(6, 17);
         this.radioButtonCalling.Name = "radioButtonCalling";
         this.radioButtonCalling.Size = new System.Drawing.Size(116, 17);
         this.radioButtonCalling.TabIndex = 0;
         this.radioButtonCalling.TabStop = true;
         this.radioButtonCalling.Text = "Calling this program";
         this.toolTipProgram.SetToolTip(this.radioButtonCalling, "Select to show all programs calling this program");
         this.radioButtonCalling.UseVisualStyleBackColor = true;
         this.radioButtonCalling.CheckedChanged += new System.EventHandler(this.ButtonOkClick);
         // 
         // radioButtonCalledBy
         // 
         this.radioButtonCalledBy.AutoSize = true;
         this.radioButtonCalledBy.Location = new System.Drawing.Point(128, 17);
         this.radioButtonCalledBy.Name = "radioButtonCalledBy";
         this.radioButtonCalledBy.Size = new System.Drawing.Size(128, 17);
         this.radioButtonCalledBy.TabIndex = 1;
         this.radioButtonCalledBy.TabStop = true;
         this.radioButtonCalledBy.Text = "Called by this program";
         this.toolTipProgram.SetToolTip(this.radioButtonCalledBy, "Select to show all programs called by this program");
         this.radioButtonCalledBy.UseVisualStyleBackColor = true;
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(12, 17);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(80, 13);
         this.label1.TabIndex = 0;
         this.label1.Text = "Program Name:";
         // 
         // imageListProgramUsage
         // 
         this.imageListProgramUsage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListProgramUsage.ImageStream")));
         this.imageListProgramUsage.TransparentColor = System.Drawing.Color.Transparent;
         this.imageListProgramUsage.Images.SetKeyName(0, "relationship.png");
         this.imageListProgramUsage.Images.SetKeyName(1, "ComponentPiece.png");
         // 
         // treeViewPrograms
         // 
         this.treeViewPrograms.Dock = System.Windows.Forms.DockStyle.Fill;
         this.treeViewPrograms.ImageIndex = 0;
         this.treeViewPrograms.ImageList = this.imageListProgramUsage;
         this.treeViewPrograms.Location = new System.Drawing.Point(0, 0);
         this.treeViewPrograms.Name = "treeViewPrograms";
         this.treeViewPrograms.SelectedImageIndex = 0;
         this.treeViewPrograms.Size = new System.Drawing.Size(190, 362);
         this.treeViewPrograms.TabIndex = 0;
         this.treeViewPrograms.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewProgramsBeforeExpand);
         this.treeViewPrograms.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewProgramsAfterSelect);
         // 
         // splitContainer1
         // 
         this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.splitContainer1.Location = new System.Drawing.Point(3, 16);
         this.splitContainer1.Name = "splitContainer1";
         // 
         // splitContainer1.Panel1
         // 
         this.splitContainer1.Panel1.Controls.Add(this.treeViewPrograms);
         // 
         // splitContainer1.Panel2
         // 
         this.splitContainer1.Panel2.Controls.Add(this.cobolBrowseControl1);
         this.splitContainer1.Size = new System.Drawing.Size(571, 362);
         this.splitContainer1.SplitterDistance = 190;
         this.splitContainer1.TabIndex = 0;
         // 
         // cobolBrowseControl1
         // 
         this.cobolBrowseControl1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.cobolBrowseControl1.Location = new System.Drawing.Point(0, 0);
         this.cobolBrowseControl1.Name = "cobolBrowseControl1";
         this.cobolBrowseControl1.Size = new System.Drawing.Size(377, 362);
         this.cobolBrowseControl1.TabIndex = 0;
         // 
         // groupBox3
         // 
         this.groupBox3.Controls.Add(this.radioButtonCalledBy);
         this.groupBox3.Controls.Add(this.radioButtonCalling);
         this.groupBox3.Location = new System.Drawing.Point(15, 39);
         this.groupBox3.Name = "groupBox3";
         this.groupBox3.Size = new System.Drawing.Size(271, 40);
         this.groupBox3.TabIndex = 8;
         this.groupBox3.TabStop = false;
         this.groupBox3.Text = "Show programs:";
         // 
         // groupBox2
         // 
         this.groupBox2.Controls.Add(this.splitContainer1);
         this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
         this.groupBox2.Location = new System.Drawing.Point(0, 85);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.Size = new System.Drawing.Size(577, 381);
         this.groupBox2.TabIndex = 5;
         this.groupBox2.TabStop = false;
         // 
         // groupBox1
         // 
         this.groupBox1.Controls.Add(this.groupBox3);
         this.groupBox1.Controls.Add(this.buttonReport);
         this.groupBox1.Controls.Add(this.buttonOK);
         this.groupBox1.Controls.Add(this.textBoxProgramMask);
         this.groupBox1.Controls.Add(this.label1);
         this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
         this.groupBox1.Location = new System.Drawing.Point(0, 0);
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.Size = new System.Drawing.Size(577, 85);
         this.groupBox1.TabIndex = 4;
         this.groupBox1.TabStop = false;
         // 
         // QueryProgramUsage
         // 
         this.AcceptButton = this.buttonOK;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(577, 466);
         this.Controls.Add(this.groupBox2);
         this.Controls.Add(this.groupBox1);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.Name = "QueryProgramUsage";
         this.Text = "Cobol Program Usage";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QueryProgramUsage_FormClosing);
         this.Load += new System.EventHandler(this.QueryProgramUsage_Load);
         this.splitContainer1.Panel1.ResumeLayout(false);
         this.splitContainer1.Panel2.ResumeLayout(false);
         this.splitContainer1.ResumeLayout(false);
         this.groupBox3.ResumeLayout(false);
         this.groupBox3.PerformLayout();
         this.groupBox2.ResumeLayout(false);
         this.groupBox1.ResumeLayout(false);
         this.groupBox1.PerformLayout();
         this.ResumeLayout(false);

      }
   }
}
