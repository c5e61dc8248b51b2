// Stand-in for the syntax-editor component's text source (QWhale.Editor.TextSource.TextSource),
// written for this project with the members Ixnovel calls: it loads a file and gives its lines,
// keeps a position (X the character, Y the line, both from 0) and turns a position into a character
// index of the whole text, where each line break counts as one character.
using System.Drawing;
using System.IO;
using QWhale.Syntax.Schemes;

namespace QWhale.Editor.TextSource
{
    public class TextSource
    {
        private string[] _lines = new string[0];

        public string FileName { get; set; }

        public LanguageParser Lexer { get; set; }

        public bool ReadOnly { get; set; }

        public Point Position { get; set; }

        public string[] Lines
        {
            get { return _lines; }
        }

        public string[] Strings
        {
            get { return _lines; }
        }

        internal string Text
        {
            get { return string.Join("\n", _lines); }
        }

        public void LoadFile(string fileName)
        {
            _lines = File.ReadAllLines(fileName);
            Position = Point.Empty;
        }

        public void MoveToLine(int line)
        {
            Position = new Point(0, line);
        }

        public void MoveToChar(int character)
        {
            Position = new Point(character, Position.Y);
        }

        public int GetCharIndexFromPosition(Point position)
        {
            int index = position.X;
            for (int i = 0; i < position.Y && i < _lines.Length; i++)
            {
                index += _lines[i].Length + 1;
            }
            return index;
        }

        internal Point GetPositionFromCharIndex(int index)
        {
            int line = 0;
            while (line < _lines.Length - 1 && index > _lines[line].Length)
            {
                index -= _lines[line].Length + 1;
                line++;
            }
            return new Point(index, line);
        }
    }
}
