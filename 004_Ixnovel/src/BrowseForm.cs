/*
 * Opens a separate window onto a COBOL source that another SyntaxEdit already shows, with all of
 * the window built in the constructor. The new editor takes the caller's source, font, colours and
 * cursor. It gets a COBOL lexer whose scheme is read from cobol.xml in the working directory or,
 * failing that, from CobolBrowseControl's embedded resources. The editor fills the area under a
 * top strip that holds a file label, a Search button and a Print button, and both buttons only
 * forward to the new editor's own search and print dialogs.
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
    /// Separate window that browses the source shown in a cobol browser.
    /// </summary>
    public class BrowseForm : Form
    {
        /// <summary>
        /// Relative path, so it is resolved against the process's current working directory, not
        /// the executable's folder.
        /// </summary>
        private const string Xmlscheme = @".\cobol.xml";
        /// <summary>
        /// Passed to the editor and tooltip constructors; Dispose with disposing true disposes
        /// whatever this container holds.
        /// </summary>
        private readonly IContainer components;
        private readonly SyntaxEdit _syntaxEditBrowser;
        /// <summary>
        /// Lexer attached to the shown source below; only its scheme is configured here, from the
        /// file or from the embedded resource.
        /// </summary>
        private readonly LanguageParser _languageParserCobol = new LanguageParser();

        #region Windows Form Designer generated code

        private readonly GroupBox _groupBoxTop;

        private readonly GroupBox _groupBoxEditor;

        private readonly Button _buttonPrint;

        private readonly Label _labelSource;
        private readonly Button _buttonSearch;
        private readonly ToolTip _toolTips;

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
        #endregion
        /// <summary>
        /// location and size are the caller's window geometry; sEdit.Source must be non-null
        /// because its FileName is read for both the caption and the label.
        /// </summary>
        public BrowseForm(SyntaxEdit sEdit, Point location, Size size)
        {
            // Shifts the new window 10 pixels right and down, e.g. a parent at (100, 50) gives
            // (110, 60), so it does not cover the window it came from exactly.
            var point = new Point(location.X + 10, location.Y + 10);
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            Text = string.Format(CultureInfo.CurrentCulture, "Browse {0}", sEdit.Source.FileName);
            Size = size;
            // Manual start position is required, otherwise Windows Forms ignores Location and
            // picks a place itself.
            StartPosition = FormStartPosition.Manual;
            Location = point;
            Name = "BrowseForm";
            // Layout stays suspended until the end of the constructor so the controls added below
            // are arranged in one pass.
            SuspendLayout();

            // 
            // syntaxEditBrowser
            // 
            var syntaxBrowser = new SyntaxEdit(components) { BackColor = sEdit.BackColor, Cursor = sEdit.Cursor, Dock = DockStyle.Fill, Font = sEdit.Font, Location = sEdit.Location, Name = "syntaxEditBrowser", Size = sEdit.Size, TabIndex = 0, Text = sEdit.Source.FileName, Source = sEdit.Source };
            // Only line numbers are painted in the gutter.
            syntaxBrowser.Gutter.Options = GutterOptions.PaintLineNumbers;
            _syntaxEditBrowser = syntaxBrowser;

            // The resource file used is CobolBrowseControl's; it supplies both the fallback scheme
            // and the two button images.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CobolBrowseControl));
            // The file on disk wins; the embedded scheme is used only when cobol.xml does not
            // exist.
            if (File.Exists(Xmlscheme))
            {
                _languageParserCobol.Scheme.LoadFile(Xmlscheme);
            }
            else
            {
                _languageParserCobol.XmlScheme = resources.GetString("languageParserCobol.XmlScheme");
            }
            _syntaxEditBrowser.Source.Lexer = _languageParserCobol;

            this._groupBoxTop = new GroupBox();
            this._buttonSearch = new Button();
            this._buttonPrint = new Button();
            this._labelSource = new Label();
            this._groupBoxEditor = new GroupBox();
            this._toolTips = new ToolTip(components);
            this._groupBoxTop.SuspendLayout();
            this._groupBoxEditor.SuspendLayout();
            this._groupBoxTop.Controls.Add(this._buttonSearch);
            this._groupBoxTop.Controls.Add(this._buttonPrint);
            this._groupBoxTop.Controls.Add(this._labelSource);
            this._groupBoxTop.Dock = DockStyle.Top;
            this._groupBoxTop.Location = new Point(0, 0);
            this._groupBoxTop.Name = "groupBoxTop";
            this._groupBoxTop.Size = new Size(372, 49);
            this._groupBoxTop.TabIndex = 1;
            this._groupBoxTop.TabStop = false;
            // Anchored top-right, both buttons keep their distance from the right edge on resize;
            // Search sits left of Print (x 286 and 329).
            this._buttonSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this._buttonSearch.Image = resources.GetObject("buttonSearch.Image") as Image;
            this._buttonSearch.Location = new Point(286, 10);
            this._buttonSearch.Name = "buttonSearch";
            this._buttonSearch.Size = new Size(37, 33);
            this._buttonSearch.TabIndex = 3;
            this._toolTips.SetToolTip(this._buttonSearch, "Search");
            this._buttonSearch.UseVisualStyleBackColor = true;
            this._buttonSearch.Click += ButtonSearchClick;
            this._buttonPrint.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this._buttonPrint.Image = resources.GetObject("buttonPrint.Image") as Image;
            this._buttonPrint.Location = new Point(329, 10);
            this._buttonPrint.Name = "buttonPrint";
            this._buttonPrint.Size = new Size(37, 33);
            this._buttonPrint.TabIndex = 1;
            this._toolTips.SetToolTip(this._buttonPrint, "Print ...");
            this._buttonPrint.UseVisualStyleBackColor = true;
            this._buttonPrint.Click += ButtonPrintClick;
            this._labelSource.AutoSize = true;
            this._labelSource.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this._labelSource.Location = new Point(6, 18);
            this._labelSource.Name = "labelSource";
            this._labelSource.Size = new Size(36, 16);
            this._labelSource.TabIndex = 0;
            // Built from the same file name as the caption, so both show the source being browsed.
            this._labelSource.Text = string.Format(CultureInfo.CurrentCulture, "File: {0}", _syntaxEditBrowser.Source.FileName);
            this._groupBoxEditor.Controls.Add(this._syntaxEditBrowser);
            this._groupBoxEditor.Dock = DockStyle.Fill;
            this._groupBoxEditor.Location = new Point(0, 49);
            this._groupBoxEditor.Name = "groupBoxEditor";
            this._groupBoxEditor.Size = new Size(372, 279);
            this._groupBoxEditor.TabIndex = 2;
            this._groupBoxEditor.TabStop = false;
            this._toolTips.IsBalloon = true;
            this._toolTips.ToolTipTitle = "Cobol Browser";
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            // The Fill-docked editor box is added before the Top-docked strip; Windows Forms docks
            // from the last-added control backwards, so the strip takes its 49 pixels first and
            // the editor box gets the rest.
            this.Controls.Add(this._groupBoxEditor);
            this.Controls.Add(this._groupBoxTop);
            // Child boxes resume before the form itself so the final ResumeLayout arranges
            // everything once.
            this._groupBoxTop.ResumeLayout(false);
            this._groupBoxTop.PerformLayout();
            this._groupBoxEditor.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Only forwards to the base property; sealing it means the constructor's assignment to
        /// Text cannot reach an override in a derived class.
        /// </summary>
        public sealed override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Opens the search dialog of this window's editor, so the search runs on this view of the
        /// source.
        /// </summary>
        private void ButtonSearchClick(object sender, EventArgs e)
        {
            _syntaxEditBrowser.DisplaySearchDialog();
        }

        /// <summary>
        /// Shows the print dialog for this window's editor.
        /// </summary>
        private void ButtonPrintClick(object sender, EventArgs e)
        {
            _syntaxEditBrowser.Printing.ExecutePrintDialog();
        }
    }
}
