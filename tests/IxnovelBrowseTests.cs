using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ixnovel;
using QWhale.Editor;
using Xunit;

// Windows Forms under Mono (libgdiplus and pango) crashes when two test classes draw at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CobolTools.Tests
{
    public class IxnovelBrowseTests : IDisposable
    {
        private static readonly string[] Program =
        {
            "       IDENTIFICATION DIVISION.",
            "       PROGRAM-ID. PROG1.",
            "      * COPY CUSTREC in a comment.",
            "       DATA DIVISION.",
            "       WORKING-STORAGE SECTION.",
            "       01  WS-COUNT          PIC 9(4) VALUE 0.",
            "       01  WS-NAME           PIC X(30).",
            "           COPY CUSTREC.",
            "       PROCEDURE DIVISION.",
            "           MOVE 'HELLO' TO WS-NAME",
            "           ADD 1 TO WS-COUNT",
            "           CALL 'PROG2' USING WS-NAME",
            "           STOP RUN.",
        };

        private readonly string _dir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ixbrowse-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Form _host = new Form { Size = new Size(700, 500) };
        private readonly CobolBrowseControl _control = new CobolBrowseControl { Dock = DockStyle.Fill };

        public IxnovelBrowseTests()
        {
            _host.Controls.Add(_control);
            // The host is shown and messages pumped so the control has its handles and has run its
            // load code before any test uses it.
            _host.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // A copy of the list is taken because closing a form changes Application.OpenForms
            // while it is being walked.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form is BrowseForm || form.Text == "Find") form.Close();
            }
            if (!_host.IsDisposed) _host.Close();
            Directory.Delete(_dir, true);
        }

        private SyntaxEdit Editor => Find<SyntaxEdit>(_control, null);

        /// <summary>
        /// Depth-first search; a null name matches the first control of the type.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found && (name == null || child.Name == name)) return found;
                var inner = Find<T>(child, name);
                if (inner != null) return inner;
            }
            return null;
        }

        private string Write(string name, params string[] lines)
        {
            var path = System.IO.Path.Combine(_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        private string Selected()
        {
            var editor = Editor;
            // Lines are joined with one character per line break so the selection offsets land on
            // the right text.
            return string.Join("\n", editor.Source.Lines).Substring(editor.Selection.SelectionStart, editor.Selection.SelectionLength);
        }

        [Fact]
        public void OpenSourceShowsTheLineWithTheStringSelected()
        {
            var path = Write("PROG1.cbl", Program);
            _control.OpenCobolSource(path, 10, "WS-COUNT", false);

            Assert.Equal(path, Editor.Source.FileName);
            Assert.Equal(new Point(20, 10), Editor.Source.Position);
            Assert.Equal("WS-COUNT", Selected());
            Assert.Equal("File: " + path, Find<Label>(_control, "labelSource").Text);
        }

        [Fact]
        public void CopybookIsFoundOutsideCommentsAndSelected()
        {
            var path = Write("PROG1.cbl", Program);
            _control.OpenCobolSource(path, 0, "CUSTREC", true);

            Assert.Equal(7, Editor.Source.Position.Y);
            Assert.Equal("CUSTREC", Selected());
        }

        [Fact]
        public void FileOpenedAgainIsRepositionedNotReadAgain()
        {
            var first = Write("PROG1.cbl", Program);
            var second = Write("PROG2.cbl", "       IDENTIFICATION DIVISION.", "       PROGRAM-ID. PROG2.");
            _control.OpenCobolSource(first, 10, "WS-COUNT", false);
            var firstSource = Editor.Source;
            _control.OpenCobolSource(second, 1, "PROG2", false);
            Assert.NotSame(firstSource, Editor.Source);
            // The file is changed on disk, yet reopening it keeps the same source object and the
            // original lines, so it is not read again.
            File.WriteAllText(first, "changed on disk");

            _control.OpenCobolSource(first, 11, "PROG2", false);
            Assert.Same(firstSource, Editor.Source);
            Assert.Equal(Program, Editor.Source.Lines);
            Assert.Equal(new Point(17, 11), Editor.Source.Position);
            Assert.Equal("PROG2", Selected());

            // An empty highlight below the first line selects the whole line.
            _control.OpenCobolSource(first, 12, "", false);
            Assert.Equal(Program[12], Selected());
        }

        [Fact]
        public void SearchAndPrintDialogsOpen()
        {
            _control.OpenCobolSource(Write("PROG1.cbl", Program), 10, "WS-COUNT", false);
            Find<Button>(_control, "buttonSearch").PerformClick();
            var search = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Find");
            Find<TextBox>(search, null).Text = "ws-name";
            search.AcceptButton.PerformClick();
            Assert.Equal(new Point(30, 11), Editor.Source.Position);
            Assert.Equal("WS-NAME", Selected());

            // The print dialog is modal, so it is closed from Application.Idle while the click is
            // still running.
            bool printShown = false;
            EventHandler close = (s, e) =>
            {
                var print = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Print");
                if (print == null) return;
                printShown = true;
                print.Close();
            };
            Application.Idle += close;
            try
            {
                Find<Button>(_control, "buttonPrint").PerformClick();
            }
            finally
            {
                Application.Idle -= close;
            }
            Assert.True(printShown);
        }

        [Fact]
        public void OpenInNewWindowShowsTheSameSourceBesideTheHost()
        {
            var path = Write("PROG1.cbl", Program);
            _control.OpenCobolSource(path, 10, "WS-COUNT", false);
            Find<Button>(_control, "buttonOpenNewWindow").PerformClick();
            Application.DoEvents();

            var browse = Application.OpenForms.OfType<BrowseForm>().Single();
            Assert.Equal("Browse " + path, browse.Text);
            Assert.Same(Editor.Source, Find<SyntaxEdit>(browse, null).Source);
            // The new window shares the same source object and opens 10 pixels right of and below
            // the host.
            Assert.Equal(new Point(_host.Left + 10, _host.Top + 10), browse.Location);
        }

        [Fact]
        public void HostBoundsAreSavedOnCloseAndRestoredOnLoad()
        {
            Application.UserAppDataRegistry.DeleteValue("Window.Left", false);
            // Closing the host saves these bounds; the next form restores them and ignores its own
            // 300 by 200 size.
            _host.Bounds = new Rectangle(40, 50, 640, 480);
            _host.Close();

            using (var next = new Form { Size = new Size(300, 200) })
            {
                next.Controls.Add(new CobolBrowseControl());
                next.Show();
                Application.DoEvents();
                Assert.Equal(new Rectangle(40, 50, 640, 480), next.Bounds);
                next.Close();
            }
        }
    }
}
