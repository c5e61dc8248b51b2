using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Ixnovel;
using Ixnovel.Dictionary;
using QWhale.Editor;
using TheDictionary;
using Xunit;

namespace CobolTools.Tests
{
    // The sample dictionary, with WS-STATUS also qualifying on MAINPGM's line 13: the samples hold no qualification.
    public class QueryDictionary : SampleDictionary
    {
        public QueryDictionary()
        {
            // Column 0 of CSFIELDM.DAT is the field id and column 1 its name; the appended row
            // gives id, program, line, defining source and usage word.
            var id = File.ReadLines(Configuration.GetDictionaryFilePath("CSFIELDM.DAT", Config)).Single(r => r.Split('\t')[1] == "WS-STATUS").Split('\t')[0];
            File.AppendAllText(Configuration.GetDictionaryFilePath("CSPTF.DAT", Config), id + "\tMAINPGM\t13\tMAINPGM\tqualified\n");
        }
    }

    // QueryProgramUsage (013) and QueryFieldUsage (012) driven as a user does, on the settings they restore.
    public class QueryProgramsTests : IClassFixture<QueryDictionary>, IDisposable
    {
        private static readonly string SettingsFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Ixnovel", "Dictionary.xml");
        /// <summary>
        /// The user's settings file is kept as bytes and written back in Dispose, so running the
        /// tests leaves it as it was found.
        /// </summary>
        private readonly byte[] _kept = File.Exists(SettingsFile) ? File.ReadAllBytes(SettingsFile) : null;
        private readonly string _dir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ixqueryui-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly string _sources;
        private readonly List<Form> _forms = new List<Form>();

        // The opener stand-in goes first on the PATH, as the README's commands put it.
        static QueryProgramsTests() =>
            System.Environment.SetEnvironmentVariable("PATH", System.IO.Path.Combine(SampleDictionary.Root, "stubs", "opener") + System.IO.Path.PathSeparator + System.Environment.GetEnvironmentVariable("PATH"));

        public QueryProgramsTests(QueryDictionary dictionary)
        {
            // Saved for every test, because each test's Dispose restores the earlier settings
            // file.
            dictionary.Config.Save();
            _sources = dictionary.Config.Source;
            // The opener log lives in this test's directory, so a report check sees only its own
            // open.
            System.Environment.SetEnvironmentVariable("OPENER_LOG", System.IO.Path.Combine(_dir, "opened"));
            // The forms restore these from the registry, so every test starts with no kind hidden
            // and callers shown.
            foreach (var name in new[] { "HideDefn", "HideQual", "HideRef" }) Application.UserAppDataRegistry.SetValue(name, "False");
            Application.UserAppDataRegistry.SetValue("ShowPgmsCallingThis", "True");
        }

        public void Dispose()
        {
            foreach (var form in _forms.Where(f => !f.IsDisposed)) form.Close();
            if (_kept == null) File.Delete(SettingsFile);
            else File.WriteAllBytes(SettingsFile, _kept);
            Directory.Delete(_dir, true);
        }

        private T Start<T>() where T : Form, new()
        {
            var form = new T();
            _forms.Add(form);
            form.Show();
            // Messages are pumped so the form's load code, which restores the saved settings, runs
            // before the test looks at it.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Searches all descendants; Single fails if the name is missing or used twice.
        /// </summary>
        private static T Get<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static void Query(Form form, string mask)
        {
            Get<TextBox>(form, form is QueryFieldUsage.QueryFieldUsage ? "textBoxFieldMask" : "textBoxProgramMask").Text = mask;
            Get<Button>(form, "buttonOK").PerformClick();
        }

        // Each node's text, its children's in brackets.
        private static string Shape(TreeNodeCollection nodes) =>
            string.Join(" | ", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? " [" + Shape(n.Nodes) + "]" : "")));

        private static ProgramsUsingThisField.UsageTypes[] Usages(TreeNode field) =>
            field.Nodes.Cast<TreeNode>().Select(n => ((ProgramsUsingThisField)n.Tag).Usage).ToArray();

        // The browse pane shows the program's source with the caret on the line and the text selected.
        private void AssertShown(Form form, string program, int line, string selected)
        {
            var editor = All(form).OfType<SyntaxEdit>().Single();
            Assert.Equal(System.IO.Path.Combine(_sources, program + ".cbl"), editor.Source.FileName);
            Assert.Equal(line, editor.Source.Position.Y);
            Assert.Equal(selected, string.Join("\n", editor.Source.Lines).Substring(editor.Selection.SelectionStart, editor.Selection.SelectionLength));
        }

        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        // Clicks Report, answers the save dialog with the file and waits until the opener has been asked to open it.
        private XDocument Report(Form form)
        {
            var file = System.IO.Path.Combine(_dir, "report.xml");
            EventHandler answer = null;
            answer = (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Select a file name for the report...");
                if (dialog == null) return;
                // The handler removes itself before answering, so it can't act on the dialog
                // twice.
                Application.Idle -= answer;
                All(dialog).OfType<ComboBox>().Single(c => c.Text == "Untitled").Text = file;
                // Ampersands are dropped because the button text may carry a mnemonic.
                All(dialog).OfType<Button>().Single(b => b.Text.Replace("&", "") == "Save").PerformClick();
            };
            Application.Idle += answer;
            Get<Button>(form, "buttonReport").PerformClick();

            var log = System.IO.Path.Combine(_dir, "opened");
            var watch = Stopwatch.StartNew();
            while (!File.Exists(log) && watch.Elapsed < TimeSpan.FromSeconds(20)) Thread.Sleep(100);
            Assert.Equal(new[] { file }, File.ReadAllLines(log));
            return XDocument.Load(file);
        }

        [Fact]
        public void ProgramMaskListsCallersOrCalledProgramsAndExpandingAddsTheNextLevel()
        {
            var form = Start<QueryProgramUsage.QueryProgramUsage>();
            var tree = Get<TreeView>(form, "treeViewPrograms");

            Query(form, "sub?");
            // "?" matches one character, and in the calling direction each program lists the
            // programs that call it.
            Assert.Equal("SUBA [MAINPGM calls SUBA on line 13 with 2 parameters.] | SUBB [MAINPGM calls SUBB on line 14 with 1 parameters. | SUBA calls SUBB on line 12 with 1 parameters.]", Shape(tree.Nodes));

            Get<RadioButton>(form, "radioButtonCalledBy").PerformClick();
            // In the called-by direction each program lists what it calls; SUBB calls nothing and
            // has no children.
            Assert.Equal("SUBA [SUBB is called by SUBA on line 12 with 1 parameters.] | SUBB", Shape(tree.Nodes));

            Query(form, "m*");
            tree.Nodes[0].Expand();
            var expanded = "MAINPGM [SUBA is called by MAINPGM on line 13 with 2 parameters. [SUBB is called by SUBA on line 12 with 1 parameters.] | SUBB is called by MAINPGM on line 14 with 1 parameters.]";
            Assert.Equal(expanded, Shape(tree.Nodes));
            tree.Nodes[0].Collapse();
            // Collapsing and expanding again must not add the next level a second time.
            tree.Nodes[0].Expand();
            Assert.Equal(expanded, Shape(tree.Nodes));
        }

        [Fact]
        public void SelectingACallerOpensItsSourceAtTheCallWithCallSelected()
        {
            var form = Start<QueryProgramUsage.QueryProgramUsage>();
            var tree = Get<TreeView>(form, "treeViewPrograms");
            Query(form, "SUBB");

            tree.SelectedNode = tree.Nodes[0].Nodes[1];

            AssertShown(form, "SUBA", 11, " CALL ");
        }

        [Fact]
        public void ProgramReportHoldsTheShownProgramsWithTheirCallersAndIsOpened()
        {
            var form = Start<QueryProgramUsage.QueryProgramUsage>();
            Query(form, "sub*");

            var report = Report(form);

            Assert.Equal(new[] { "SUBA: MAINPGM calls SUBA 13 2", "SUBB: MAINPGM calls SUBB 14 1", "SUBB: SUBA calls SUBB 12 1" },
                report.Root.Descendants("usage").Select(u => u.Parent.Attribute("name").Value + ": " + string.Join(" ", u.Attributes().Select(a => a.Value))));
        }

        [Fact]
        public void ProgramMaskAndDirectionComeBackAtTheNextStart()
        {
            var form = Start<QueryProgramUsage.QueryProgramUsage>();
            Get<TextBox>(form, "textBoxProgramMask").Text = "suba";
            Get<RadioButton>(form, "radioButtonCalledBy").PerformClick();
            form.Close();

            var next = Start<QueryProgramUsage.QueryProgramUsage>();
            Assert.Equal("SUBA", Get<TextBox>(next, "textBoxProgramMask").Text);
            Assert.True(Get<RadioButton>(next, "radioButtonCalledBy").Checked);
            Assert.False(Get<RadioButton>(next, "radioButtonCalling").Checked);
            Assert.Equal("SUBA [SUBB is called by SUBA on line 12 with 1 parameters.]", Shape(Get<TreeView>(next, "treeViewPrograms").Nodes));
        }

        [Fact]
        public void FieldMaskListsUsagesAndTheBoxesHideTheirKinds()
        {
            var form = Start<QueryFieldUsage.QueryFieldUsage>();
            var tree = Get<TreeView>(form, "treeViewFields");

            Query(form, "ws-st?tus");
            Assert.Equal("WS-STATUS, Class: Data, Type: Alphanumeric, Length: 2 bytes.", tree.Nodes.Cast<TreeNode>().Single().Text);
            Assert.Equal("MAINPGM on line 15 defined in MAINPGM, usage is : Test", tree.Nodes[0].Nodes[2].Text);
            var all = new[] { ProgramsUsingThisField.UsageTypes.Definition, ProgramsUsingThisField.UsageTypes.Reference, ProgramsUsingThisField.UsageTypes.Test, ProgramsUsingThisField.UsageTypes.Qualification };
            // The qualification comes last because the fixture appends it after the sample rows.
            Assert.Equal(all, Usages(tree.Nodes[0]));

            Get<CheckBox>(form, "checkBoxDefn").Checked = true;
            // The boxes add up: each one hides one more usage kind.
            Assert.Equal(all.Skip(1).ToArray(), Usages(tree.Nodes[0]));
            Get<CheckBox>(form, "checkBoxQual").Checked = true;
            Assert.Equal(all.Skip(1).Take(2).ToArray(), Usages(tree.Nodes[0]));
            Get<CheckBox>(form, "checkBoxRef").Checked = true;
            Assert.Equal(all.Skip(2).Take(1).ToArray(), Usages(tree.Nodes[0]));

            Query(form, "NO-SUCH-*");
            // A mask with no match clears the earlier results.
            Assert.Empty(tree.Nodes);
        }

        [Fact]
        public void SelectingAUsageOpensTheSourceAtItsLineWithTheFieldSelected()
        {
            var form = Start<QueryFieldUsage.QueryFieldUsage>();
            var tree = Get<TreeView>(form, "treeViewFields");
            Query(form, "WS-STATUS");

            tree.SelectedNode = tree.Nodes[0].Nodes[2];

            AssertShown(form, "MAINPGM", 14, "WS-STATUS");
        }

        [Fact]
        public void FieldReportHoldsTheShownUsagesWithTypeAndLengthOfDataAndIsOpened()
        {
            var form = Start<QueryFieldUsage.QueryFieldUsage>();
            Get<CheckBox>(form, "checkBoxDefn").Checked = true;
            Query(form, "WS-STATUS");

            var field = Report(form).Root.Elements("field").Single();

            // Name, class, type, length and unpacked length; for this alphanumeric field both
            // lengths are 2.
            Assert.Equal(new[] { "WS-STATUS", "Data", "Alphanumeric", "2", "2" }, field.Attributes().Select(a => a.Value));
            // Definitions are hidden by the box, so the report holds only the usages on screen.
            Assert.Equal(new[] { "MAINPGM 13 MAINPGM Reference", "MAINPGM 15 MAINPGM Test", "MAINPGM 13 MAINPGM Qualification" },
                field.Elements("usage").Select(u => string.Join(" ", u.Attributes().Select(a => a.Value))));
        }

        [Fact]
        public void FieldResultsAreSavedOnCloseAndShownAtTheNextStart()
        {
            var form = Start<QueryFieldUsage.QueryFieldUsage>();
            Get<CheckBox>(form, "checkBoxRef").Checked = true;
            Query(form, "ws-status");
            form.Close();

            var next = Start<QueryFieldUsage.QueryFieldUsage>();
            var tree = Get<TreeView>(next, "treeViewFields");
            Assert.Equal("WS-STATUS", Get<TextBox>(next, "textBoxFieldMask").Text);
            Assert.True(Get<CheckBox>(next, "checkBoxRef").Checked);
            Assert.Equal("WS-STATUS", ((Field)tree.Nodes.Cast<TreeNode>().Single().Tag).Name);
            Assert.Equal("WS-STATUS, Class: Data, Type: Alphanumeric, Length: 2 bytes.", tree.Nodes[0].Text);
            Assert.Equal(new[] { ProgramsUsingThisField.UsageTypes.Definition, ProgramsUsingThisField.UsageTypes.Test, ProgramsUsingThisField.UsageTypes.Qualification }, Usages(tree.Nodes[0]));
            next.Close();

            // An empty results file, as an interrupted save leaves it, is not read.
            var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null, typeof(QueryFieldUsage.QueryFieldUsage).Assembly.Evidence, typeof(System.Security.Policy.Url));
            using (store.CreateFile("FieldUsage.dat")) { }
            Assert.Empty(Get<TreeView>(Start<QueryFieldUsage.QueryFieldUsage>(), "treeViewFields").Nodes);
        }

        // A source opened for the first time is scrolled to the line even when the highlight isn't on it.
        [Fact]
        public void NewSourceIsScrolledToItsLineWhenTheHighlightIsNotThere()
        {
            var path = System.IO.Path.Combine(_dir, "LOWPGM.cbl");
            File.WriteAllLines(path, Enumerable.Range(1, 60).Select(i => "           display 'line " + i + "'"));
            var host = new Form { Size = new Size(500, 300) };
            _forms.Add(host);
            var control = new CobolBrowseControl { Dock = DockStyle.Fill };
            host.Controls.Add(control);
            host.Show();
            Application.DoEvents();

            control.OpenCobolSource(path, 50, "LINE 51", false);

            var editor = All(control).OfType<SyntaxEdit>().Single();
            Assert.InRange(50 - All(editor).OfType<VScrollBar>().Single().Value, 0, editor.ClientSize.Height / editor.Font.Height);
        }
    }
}
