/*
 * Represents one COBOL file opened in a browser editor that it shares with other files. It owns a
 * read-only TextSource loaded from disk, and before showing anything it makes that source the
 * editor's current one. Setting LineNumber moves to that line and scrolls it into view. Setting
 * HiliteString selects the string on the current line, so the line must be set first. FindCopybook
 * combines both to jump to a copybook reference, and only the file name, line and highlight string
 * take part in serialization.
 */
using System;
using System.IO;
using QWhale.Editor;
using QWhale.Editor.TextSource;
using QWhale.Syntax.Schemes;

namespace Ixnovel
{
    /// <summary>
    /// A cobol source file shown in the cobol browser.
    /// </summary>
    [Serializable]
    public class CobolFileBrowse
    {
        private readonly string _fileName;
        private int _lineNumber;
        private string _hiliteString;
        /// <summary>
        /// These three fields are not serialized, so after deserialization the text source, editor
        /// and parser are null; the editor and parser are readonly and cannot be set again.
        /// </summary>
        [NonSerialized]
        private TextSource _textSourceCobolBrowser;

        [NonSerialized]
        private readonly SyntaxEdit _syntaxEditCobolBrowser;

        [NonSerialized]
        private readonly LanguageParser _languageParserCobol;

        public TextSource TextSourceCobolBrowser
        {
            get { return _textSourceCobolBrowser; }
            set { _textSourceCobolBrowser = value; }
        }

        /// <summary>
        /// Gets the filename of the source
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Gets, sets the line number
        /// </summary>
        public int LineNumber
        {
            get { return _lineNumber; }
            // Setting the line also makes this file current and scrolls to it; the highlight is
            // not redone.
            set
            {
                _lineNumber = value;
                PositionOnLine();
            }
        }

        /// <summary>
        /// Positions the cursor on line for the cobol browser
        /// </summary>
        private void PositionOnLine()
        {
            MakeCurrent();
            _textSourceCobolBrowser.MoveToLine(_lineNumber);
            _syntaxEditCobolBrowser.MakeVisible(_textSourceCobolBrowser.Position, true);
        }

        /// <summary>
        /// Gets, sets the string to highlite after the line is selected
        /// </summary>
        public string HiliteString
        {
            get { return _hiliteString; }
            // Selection follows at once, on the line at _lineNumber.
            set
            {
                _hiliteString = value;
                HiliteTheSelectedString();
            }
        }

        public CobolFileBrowse(string fileName, SyntaxEdit syntaxEdit, LanguageParser parser)
        {
            _fileName = fileName;
            _hiliteString = string.Empty;
            _syntaxEditCobolBrowser = syntaxEdit;
            _languageParserCobol = parser;
            CreateTextSource();
        }

        public CobolFileBrowse(string fileName, SyntaxEdit syntaxEdit, LanguageParser parser, int lineNumber)
        {
            _fileName = fileName;
            _lineNumber = lineNumber;
            _hiliteString = string.Empty;
            _syntaxEditCobolBrowser = syntaxEdit;
            _languageParserCobol = parser;
            CreateTextSource();
        }

        public CobolFileBrowse(string fileName, SyntaxEdit syntaxEdit, LanguageParser parser, int lineNumber, string hilite)
        {
            _fileName = fileName;
            _lineNumber = lineNumber;
            _hiliteString = hilite;
            _syntaxEditCobolBrowser = syntaxEdit;
            _languageParserCobol = parser;
            CreateTextSource();
        }

        /// <summary>
        /// Scans lines in order and stops at the first match. Lines of 7 characters or fewer, and
        /// lines with '*' in column 7 (index 6, the fixed-format COBOL comment indicator), are
        /// skipped. Each remaining line is upper-cased and searched for a space followed by
        /// bookname; with bookname CUSTREC, a line '           COPY custrec.' at index 40 matches,
        /// setting LineNumber to 40 and then selecting CUSTREC. With no match, position and
        /// selection stay as they were.
        /// </summary>
        public void FindCopybook(string bookname)
        {
            for (int i = 0; i < _textSourceCobolBrowser.Strings.Length; i++)
            {
                string line = TextSourceCobolBrowser.Strings[i];
                if (!string.IsNullOrEmpty(line) && line.Length > 7 && line.Substring(6, 1) != "*")
                {
                    if (line.ToUpper(System.Globalization.CultureInfo.CurrentCulture).Contains(" " + bookname))
                    {
                        // Line first, then highlight, because the highlight is looked for on the
                        // line at _lineNumber.
                        LineNumber = i;
                        HiliteString = bookname;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Makes this instance current.
        /// </summary>
        public void MakeCurrent()
        {
            // The editor is shared with the other files of the browse control, so this swaps which
            // file it shows; positioning and highlighting call it first.
            _syntaxEditCobolBrowser.Source = _textSourceCobolBrowser;
            _syntaxEditCobolBrowser.Name = Path.GetFileName(_fileName);
        }

        /// <summary>
        /// Creates the text source.
        /// </summary>
        private void CreateTextSource()
        {
            // The shared parser becomes this source's lexer, giving COBOL highlighting.
            _textSourceCobolBrowser = new TextSource
            {
                FileName = _fileName,
                Lexer = _languageParserCobol
            };
            // Runs inside the constructor; if loading throws, no object results and
            // OpenCobolSource adds nothing to its cache.
            _textSourceCobolBrowser.LoadFile(_fileName);
            // Read-only, so the browser cannot change the file's text.
            _textSourceCobolBrowser.ReadOnly = true;
            MakeCurrent();
            _textSourceCobolBrowser.MoveToLine(_lineNumber);
            _syntaxEditCobolBrowser.MakeVisible(_textSourceCobolBrowser.Position, true);
            HiliteTheSelectedString();
        }

        /// <summary>
        /// Hilites the selected string.
        /// </summary>
        private void HiliteTheSelectedString()
        {
            MakeCurrent();
            // _lineNumber indexes Lines directly, so it must be below the file's line count.
            string lineText = _textSourceCobolBrowser.Lines[_lineNumber];
            if (string.IsNullOrWhiteSpace(_hiliteString) && _lineNumber > 0)
            {
                _hiliteString = lineText;
            }
            // No selection is made when the line does not contain the string.
            if (!lineText.Contains(_hiliteString))
            {
                return;
            }
            // charIndex is a column within lineText, e.g. 7 for MOVE in '       MOVE A TO B'; the
            // selection starts at the text source's absolute character index for that position and
            // spans the highlight's length.
            int charIndex = lineText.IndexOf(_hiliteString, StringComparison.CurrentCulture);
            _textSourceCobolBrowser.MoveToChar(charIndex);
            _syntaxEditCobolBrowser.Selection.SelectionStart = _textSourceCobolBrowser.GetCharIndexFromPosition(_textSourceCobolBrowser.Position);
            _syntaxEditCobolBrowser.Selection.SelectionLength = _hiliteString.Length;
            _syntaxEditCobolBrowser.Selection.InActiveBackColor = System.Drawing.Color.BlueViolet;
            _syntaxEditCobolBrowser.MakeVisible(_textSourceCobolBrowser.Position, true);
        }
    }
}
