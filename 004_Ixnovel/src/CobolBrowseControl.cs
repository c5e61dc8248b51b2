/*
 * Hosts a read-only COBOL browser with a single SyntaxEdit that every opened file shares, plus a
 * cache of CobolFileBrowse objects keyed by file name. A file is loaded on its first request;
 * later requests only move to a new line and highlight. The constructor prepares one COBOL
 * LanguageParser, which every cached file uses as its lexer. On Load the control finds its form,
 * restores that form's position and size from the per-user application registry key, and saves
 * them back when the form closes. The toolbar buttons search, print, or open the current source in
 * a separate BrowseForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using QWhale.Editor;
using QWhale.Syntax.Schemes;

namespace Ixnovel
{
    /// <summary>
    /// User control that browses cobol sources.
    /// </summary>
    public class CobolBrowseControl : UserControl
    {
        private const string Xmlscheme = @".\cobol.xml";
        /// <summary>
        /// Form the control sits on; set in the Load handler and used both for saving geometry and
        /// for placing a new browse window.
        /// </summary>
        private Form _parent;
        private SyntaxEdit syntaxEditCblBrowser;
        private GroupBox groupBoxTop;
        private GroupBox groupBoxEditor;
        private Button buttonPrint;
        private Label labelSource;
        private Button buttonOpenNewWindow;
        private Button buttonSearch;
        private ToolTip toolTips;
        /// <summary>
        /// Opened files keyed by the file name passed to OpenCobolSource.
        /// </summary>
        private readonly CobolFileBrowseCollectionDictionary _cobolFiles = new CobolFileBrowseCollectionDictionary();

        /// <summary>
        /// Shared lexer, handed to each CobolFileBrowse and set on its text source.
        /// </summary>
        private readonly LanguageParser _languageParserCobol = new LanguageParser();
        private IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because it creates the editor configured below; these
        /// settings override some designer values, such as the editor location.
        /// </summary>
        public CobolBrowseControl()
        {
            InitializeComponent();
            // Scheme to use
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CobolBrowseControl));
            _languageParserCobol.DefaultState = 0;
            _languageParserCobol.Language = Languages.Cobol;
            // cobol.xml in the working directory takes precedence over the embedded scheme.
            if (File.Exists(Xmlscheme))
            {
                _languageParserCobol.Scheme.LoadFile(Xmlscheme);
            }
            else
            {
                _languageParserCobol.XmlScheme = resources.GetString("languageParserCobol.XmlScheme");
            }

            // syntaxEditCblBrowser
            syntaxEditCblBrowser.Dock = DockStyle.Fill;
            syntaxEditCblBrowser.BackColor = SystemColors.Window;
            syntaxEditCblBrowser.Cursor = Cursors.IBeam;
            syntaxEditCblBrowser.Font = new Font("Courier New", 10F);
            syntaxEditCblBrowser.Location = new Point(1, 1);
            syntaxEditCblBrowser.TabIndex = 0;
            syntaxEditCblBrowser.Visible = true;
            syntaxEditCblBrowser.Gutter.Options = GutterOptions.PaintLineNumbers;
        }

        /// <summary>
        /// lineNum is used as an index into the source's Lines. For a cached file, LineNumber is
        /// set before HiliteString because the highlight is searched for on the current line. A new
        /// file is loaded and positioned by the CobolFileBrowse constructor and cached only if that
        /// constructor returns.
        /// </summary>
        public void OpenCobolSource(string fileName, int lineNum, string hilite, bool hiliteIsCopybook)
        {
            labelSource.Text = string.Format(CultureInfo.CurrentCulture, "File: {0}", fileName);
            CobolFileBrowse cobolFile;
            if (_cobolFiles.ContainsKey(fileName))
            {
                cobolFile = _cobolFiles[fileName];
                cobolFile.LineNumber = lineNum;
                cobolFile.HiliteString = hilite;
            }
            else
            {
                cobolFile = new CobolFileBrowse(fileName, syntaxEditCblBrowser, _languageParserCobol, lineNum, hilite);
                _cobolFiles.Add(fileName, cobolFile);
            }
            // For a copybook the file is then scanned for the first non-comment line containing a
            // space followed by hilite, which replaces the line just set; hilite should be upper
            // case because only the scanned line is upper-cased.
            if (hiliteIsCopybook)
            {
                cobolFile.FindCopybook(hilite);
            }
        }

        private void CobolBrowseControlLoad(object sender, EventArgs e)
        {
            // ParentForm is tried first, then FindForm; if neither finds a form, geometry is
            // neither restored nor saved.
            _parent = ParentForm ?? FindForm();
            if (_parent != null)
            {
                _parent.Closing += ParentClosing;
                int left = 0, top = 0, width = 0, height = 0;
                if (Application.UserAppDataRegistry != null)
                {
                    // Window.Left serves as the sign that geometry was saved before; all four
                    // values are then cast to int.
                    object val = Application.UserAppDataRegistry.GetValue("Window.Left");
                    if (val != null)
                    {
                        try
                        {
                            left = (int)Application.UserAppDataRegistry.GetValue("Window.Left");
                            top = (int)Application.UserAppDataRegistry.GetValue("Window.Top");
                            width = (int)Application.UserAppDataRegistry.GetValue("Window.Width");
                            height = (int)Application.UserAppDataRegistry.GetValue("Window.Height");
                        }
                        finally
                        {
                            // Height is read last, so a positive height means all four reads
                            // succeeded; if a read throws, no stored geometry is applied, and the
                            // exception still leaves this handler because nothing catches it.
                            if (height > 0)
                            {
                                _parent.Location = new Point(left, top);
                                _parent.Size = new Size(width, height);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed only when _parent was found, so _parent is set here; values are stored as
        /// ints to match the casts in the Load handler.
        /// </summary>
        private void ParentClosing(object sender, CancelEventArgs e)
        {
            if (Application.UserAppDataRegistry == null) return;
            Application.UserAppDataRegistry.SetValue("Window.Left", _parent.Location.X);
            Application.UserAppDataRegistry.SetValue("Window.Top", _parent.Location.Y);
            Application.UserAppDataRegistry.SetValue("Window.Width", _parent.Size.Width);
            Application.UserAppDataRegistry.SetValue("Window.Height", _parent.Size.Height);
        }

        private void ButtonSearchClick(object sender, EventArgs e)
        {
            syntaxEditCblBrowser.DisplaySearchDialog();
        }

        /// <summary>
        /// The new window takes the parent form's size and sits 10 pixels right of and below it,
        /// showing the editor's current source.
        /// </summary>
        private void ButtonOpenNewWindowClick(object sender, EventArgs e)
        {
            var form = new BrowseForm(syntaxEditCblBrowser, _parent.Location, _parent.Size);
            form.Show();
        }

        private void ButtonPrintClick(object sender, EventArgs e)
        {
            syntaxEditCblBrowser.Printing.ExecutePrintDialog();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The editor fills a group box below a 49-pixel top strip, whose Search, Print and
        /// Open-in-new-window buttons are anchored top-right; the control's Load event is wired to
        /// CobolBrowseControlLoad here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CobolBrowseControl));
            this.syntaxEditCblBrowser = new SyntaxEdit(this.components);
            this.groupBoxTop = new GroupBox();
            this.buttonSearch = new Button();
            this.buttonOpenNewWindow = new Button();
            this.buttonPrint = new Button();
            this.labelSource = new Label();
            this.groupBoxEditor = new GroupBox();
            this.toolTips = new ToolTip(this.components);
            this.groupBoxTop.SuspendLayout();
            this.groupBoxEditor.SuspendLayout();
            this.SuspendLayout();
            // 
            // syntaxEditCblBrowser
            // 
            this.syntaxEditCblBrowser.BackColor = SystemColors.Window;
            this.syntaxEditCblBrowser.Cursor = Cursors.IBeam;
            this.syntaxEditCblBrowser.Dock = DockStyle.Fill;
            this.syntaxEditCblBrowser.Font = new Font("Courier New", 10F);
            this.syntaxEditCblBrowser.Location = new Point(3, 16);
            this.syntaxEditCblBrowser.Name = "syntaxEditCblBrowser";
            this.syntaxEditCblBrowser.Size = new Size(366, 260);
            this.syntaxEditCblBrowser.TabIndex = 0;
            this.syntaxEditCblBrowser.Text = "";
            // 
            // groupBoxTop
            // 
            this.groupBoxTop.Controls.Add(this.buttonSearch);
            this.groupBoxTop.Controls.Add(this.buttonOpenNewWindow);
            this.groupBoxTop.Controls.Add(this.buttonPrint);
            this.groupBoxTop.Controls.Add(this.labelSource);
            this.groupBoxTop.Dock = DockStyle.Top;
            this.groupBoxTop.Location = new Point(0, 0);
            this.groupBoxTop.Name = "groupBoxTop";
            this.groupBoxTop.Size = new Size(372, 49);
            this.groupBoxTop.TabIndex = 1;
            this.groupBoxTop.TabStop = false;
            // 
            // buttonSearch
            // 
            this.buttonSearch.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonSearch.Image = resources.GetObject("buttonSearch.Image") as Image;
            this.buttonSearch.Location = new Point(243, 10);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new Size(37, 33);
            this.buttonSearch.TabIndex = 3;
            this.toolTips.SetToolTip(this.buttonSearch, "Search");
            this.buttonSearch.UseVisualStyleBackColor = true;
            this.buttonSearch.Click += ButtonSearchClick;
            // 
            // buttonOpenNewWindow
            // 
            this.buttonOpenNewWindow.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonOpenNewWindow.Image = resources.GetObject("buttonOpenNewWindow.Image") as Image;
            this.buttonOpenNewWindow.Location = new Point(329, 10);
            this.buttonOpenNewWindow.Name = "buttonOpenNewWindow";
            this.buttonOpenNewWindow.Size = new Size(37, 33);
            this.buttonOpenNewWindow.TabIndex = 2;
            this.toolTips.SetToolTip(this.buttonOpenNewWindow, "Open in new window");
            this.buttonOpenNewWindow.UseVisualStyleBackColor = true;
            this.buttonOpenNewWindow.Click += ButtonOpenNewWindowClick;
            // 
            // buttonPrint
            // 
            this.buttonPrint.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonPrint.Image = resources.GetObject("buttonPrint.Image") as Image;
            this.buttonPrint.Location = new Point(286, 10);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new Size(37, 33);
            this.buttonPrint.TabIndex = 1;
            this.toolTips.SetToolTip(this.buttonPrint, "Print ...");
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += ButtonPrintClick;
            // 
            // labelSource
            // 
            this.labelSource.AutoSize = true;
            this.labelSource.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.labelSource.Location = new Point(6, 18);
            this.labelSource.Name = "labelSource";
            this.labelSource.Size = new Size(36, 16);
            this.labelSource.TabIndex = 0;
            this.labelSource.Text = "File: ";
            // 
            // groupBoxEditor
            // 
            this.groupBoxEditor.Controls.Add(this.syntaxEditCblBrowser);
            this.groupBoxEditor.Dock = DockStyle.Fill;
            this.groupBoxEditor.Location = new Point(0, 49);
            this.groupBoxEditor.Name = "groupBoxEditor";
            this.groupBoxEditor.Size = new Size(372, 279);
            this.groupBoxEditor.TabIndex = 2;
            this.groupBoxEditor.TabStop = false;
            // 
            // toolTips
            // 
            this.toolTips.IsBalloon = true;
            this.toolTips.ToolTipTitle = "Cobol Browser";
            // 
            // CobolBrowseControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxEditor);
            this.Controls.Add(this.groupBoxTop);
            this.Name = "CobolBrowseControl";
            this.Size = new Size(372, 328);
            this.Load += CobolBrowseControlLoad;
            this.groupBoxTop.ResumeLayout(false);
            this.groupBoxTop.PerformLayout();
            this.groupBoxEditor.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
