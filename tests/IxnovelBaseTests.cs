using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ixnovel.Base;
using Microsoft.Win32;
using Xunit;

namespace CobolTools.Tests
{
    public class IxnovelBaseTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own empty directory and
        /// never sees another test's files.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ixbase-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // Directory.Delete with recursion fails on a read-only file, and one test marks a file
            // read-only, so attributes are cleared first.
            foreach (var f in Directory.GetFiles(_dir, "*", SearchOption.AllDirectories)) File.SetAttributes(f, FileAttributes.Normal);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The write time is set after the text is written, because writing the file would
        /// otherwise leave it at the current time.
        /// </summary>
        private string MakeFile(string name, DateTime written, string text = "x")
        {
            var path = System.IO.Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            File.SetLastWriteTime(path, written);
            return path;
        }

        [Fact]
        public void DirectoryCollectionListsOneExtensionSortedByNameAndFiltersByDate()
        {
            // Files are created out of name order with dates that differ, so the name sort is what
            // the first check proves.
            MakeFile("C.cbl", new DateTime(2020, 1, 3));
            MakeFile("A.cbl", new DateTime(2020, 1, 1));
            MakeFile("B.cbl", new DateTime(2020, 1, 2));
            MakeFile("D.cpy", new DateTime(2020, 1, 2));

            var files = new DirectoryCollection(_dir, "cbl");
            Assert.Equal(new[] { "A.cbl", "B.cbl", "C.cbl" }, files.Select(f => f.Name));

            // B.cbl is dated exactly on the limit and survives both removals, so neither bound
            // removes a file written on the limit itself.
            files.RemoveFilesEarlierThan(new DateTime(2020, 1, 2));
            Assert.Equal(new[] { "B.cbl", "C.cbl" }, files.Select(f => f.Name));
            files.RemoveFilesLaterThan(new DateTime(2020, 1, 2));
            Assert.Equal(new[] { "B.cbl" }, files.Select(f => f.Name));

            // An empty extension lists every file, D.cpy included, giving 4.
            Assert.Equal(4, new DirectoryCollection(_dir, "").Count);
            Assert.Throws<DirectoryNotFoundException>(() => new DirectoryCollection(System.IO.Path.Combine(_dir, "none"), "cbl"));
        }

        [Fact]
        public void DirectoryCollectionSortsByModifiedAndCreated()
        {
            MakeFile("A.cbl", new DateTime(2021, 5, 1));
            MakeFile("B.cbl", new DateTime(2019, 5, 1));
            var files = new DirectoryCollection(_dir, "cbl");

            // A.cbl is newer than B.cbl, so the modified order is the reverse of the name order.
            files.SortByModified();
            Assert.Equal(new[] { "B.cbl", "A.cbl" }, files.Select(f => f.Name));

            // The creation times are whatever the file system recorded, so only their ascending
            // order is checked.
            files.SortByCreated();
            var created = files.Select(f => f.CreationTimeUtc).ToList();
            Assert.Equal(created.OrderBy(c => c), created);
        }

        [Fact]
        public void DirectoryCollectionCopiesReadOnlyFilesAndDeletesThem()
        {
            var source = MakeFile("A.cpy", DateTime.Now, "one");
            File.SetAttributes(source, FileAttributes.ReadOnly);
            MakeFile("B.cpy", DateTime.Now, "two");
            var target = Directory.CreateDirectory(System.IO.Path.Combine(_dir, "out")).FullName;

            var files = new DirectoryCollection(_dir, "cpy");
            files.CopyToDirectory(target);
            // The second copy, with a trailing separator, lands on the files the first copy made,
            // so copying over an existing copy must not throw.
            files.CopyToDirectory(target + @"\");

            var copied = new DirectoryCollection(target, "cpy");
            Assert.Equal(new[] { "A.cpy", "B.cpy" }, copied.Select(f => f.Name));
            // The copy of the read-only source is not read-only, which lets the second copy
            // overwrite it and the delete remove it.
            Assert.False(copied[0].IsReadOnly);
            Assert.Equal("one", File.ReadAllText(copied[0].FullName));

            copied.DeleteFromDirectory();
            Assert.Empty(Directory.GetFiles(target));
        }

        [Fact]
        public void FixOSVSCopybooksUncommentsTheCommentedLevel01Only()
        {
            // The asterisk sits in column 7; fixing it turns "      *01" into "       01".
            // KEEP.cpy already has an uncommented 01, so its commented 01 must stay.
            MakeFile("FIXME.cpy", DateTime.Now, "      *01  REC.\n           05 F PIC X.\n");
            MakeFile("KEEP.cpy", DateTime.Now, "       01  REC.\n      *01  OTHER.\n");
            MakeFile("SKIP.cbl", DateTime.Now, "      *01  REC.\n");

            new DirectoryCollection(_dir, "cpy").FixOSVSCopybooks();
            // Run on the .cbl collection too, to show SKIP.cbl is left as it was.
            new DirectoryCollection(_dir, "cbl").FixOSVSCopybooks();

            Assert.Equal("       01  REC.", File.ReadAllLines(System.IO.Path.Combine(_dir, "FIXME.cpy"))[0]);
            Assert.Equal("      *01  OTHER.", File.ReadAllLines(System.IO.Path.Combine(_dir, "KEEP.cpy"))[1]);
            Assert.Equal("      *01  REC.", File.ReadAllLines(System.IO.Path.Combine(_dir, "SKIP.cbl"))[0]);
        }

        [Fact]
        public void PathExpandsVariablesSplitsAndFindsFiles()
        {
            System.Environment.SetEnvironmentVariable("IXTEST_ONE", _dir);
            System.Environment.SetEnvironmentVariable("IXTEST_TWO", "/opt/two");
            MakeFile("FOUND.cpy", DateTime.Now);

            // Both %NAME% and $NAME forms expand; the ";;" stays in Value, but Split drops the
            // empty entry.
            var path = new Ixnovel.Base.Path("%IXTEST_ONE%;;$IXTEST_TWO/sub;/last");

            Assert.Equal(_dir + ";;/opt/two/sub;/last", path.Value);
            Assert.Equal(new[] { _dir, "/opt/two/sub", "/last" }, path.Split);
            Assert.Equal(new[] { "/last", "/opt/two/sub", _dir }, path.ReverseSplit);
            Assert.Equal(_dir, path.FirstDirectory);
            Assert.Equal("/last", path.LastDirectory);
            Assert.True(path.FileFoundInPath("FOUND.cpy"));
            Assert.False(path.FileFoundInPath("MISSING.cpy"));
            // An empty path gives an empty first directory rather than an exception.
            Assert.Equal(string.Empty, new Ixnovel.Base.Path("").FirstDirectory);
        }

        [Fact]
        public void PathDropsUnsetAndSelfReferringVariablesAndRejectsAnUnmatchedPercent()
        {
            // The variable's reference to itself expands to nothing, so "/a;%IXTEST_SELF%" becomes
            // "/a;" and then "/a;;/b".
            System.Environment.SetEnvironmentVariable("IXTEST_SELF", "/a;%IXTEST_SELF%");
            Assert.Equal("/a;;/b", new Ixnovel.Base.Path("%IXTEST_SELF%;/b").Value);
            Assert.Equal("/x", new Ixnovel.Base.Path("%IXTEST_UNSET%/x").Value);
            // A percent sign with no closing partner is refused rather than kept as text.
            Assert.Throws<PathException>(() => new Ixnovel.Base.Path("/a;%IXTEST_ONE"));
        }

        [Fact]
        public void SetEnvironmentPublishesEachSettingToTheProcessAndTheRegistry()
        {
            var environment = new Ixnovel.Base.Environment();
            environment.UpdateEnvironmentVariable("IXTEST_COBCPY", new Ixnovel.Base.Path("/old"));
            // The second update for the same name replaces the first; nothing reaches the process
            // or the registry until SetEnvironment runs.
            environment.UpdateEnvironmentVariable("IXTEST_COBCPY", new Ixnovel.Base.Path("/cpy1;/cpy2"));

            environment.SetEnvironment();

            Assert.Equal("/cpy1;/cpy2", System.Environment.GetEnvironmentVariable("IXTEST_COBCPY"));
            Assert.Equal("/cpy1;/cpy2", Application.UserAppDataRegistry.GetValue("IXTEST_COBCPY"));
        }

        [Fact]
        public void ReportExceptionMessageWritesExceptionTextAndShowsTheReport()
        {
            // The report is modal and the call only returns once it is closed, so the Idle
            // handler, raised by the modal loop, reads its text and closes it.
            string shown = null;
            EventHandler close = (s, e) =>
            {
                var report = Application.OpenForms.OfType<ExceptionReport>().FirstOrDefault();
                if (report == null) return;
                shown = report.Controls["ReportTextBox"].Text;
                report.Close();
            };
            Application.Idle += close;
            try
            {
                ErrorHandler.ReportExceptionMessage(new InvalidOperationException("outer", new ArgumentException("inner")));
            }
            finally
            {
                // Removed in finally so later tests' message loops don't close their own forms.
                Application.Idle -= close;
            }

            // The outer message comes first and the inner exception is written after it; the
            // dialog shows the same text as the file.
            var written = File.ReadAllText(System.IO.Path.GetTempPath() + "exception.txt");
            Assert.StartsWith("Error handler caught : outer", written);
            Assert.Contains("Error handler caught : inner", written);
            Assert.Equal(written, shown);
        }

        [Fact]
        public void ProductRefusesAWrongLicenseCodeAndKeepsTheOldOne()
        {
            // An empty version is shown as "1.0", and "111" is not the code for this name, email
            // and count, so the product is unlicensed.
            var product = new Product("Dictionary", "/opt", "", "111", "user@example.com", 2);

            Assert.False(product.IsLicensed);
            // A wrong code is refused and the earlier code is kept.
            Assert.False(product.SetLicenseCode("222"));
            Assert.Equal("111", product.LicenseCode);
            Assert.Equal("1.0", product.Version);
        }

        [Fact]
        public void GetXmlDescriptionGivesTheXmlThatLicenseProductReadsBack()
        {
            var product = new Product("Dictionary", "/opt", "2.1", "123", "user@example.com", 5);

            var xml = product.GetXmlDescription();
            var back = (Product)new XmlSerializer(typeof(Product)).Deserialize(new StringReader(xml));

            Assert.Equal(new object[] { "Dictionary", "user@example.com", 5, "123" },
                new object[] { back.Name, back.RegisteredEmail, back.LicenseCount, back.LicenseCode });
            // Only name, email, count and code go into the XML; the directory and version are left
            // out.
            Assert.DoesNotContain("/opt", xml);
            Assert.DoesNotContain("2.1", xml);
        }

        [Fact]
        public void InstalledReadsTheProductsRegisteredUnderTheCompanyKey()
        {
            // A unique name keeps this test from matching keys left by an earlier run.
            var name = "IxTest" + Guid.NewGuid().ToString("N");
            // Where LicenseProduct registers a product; the second one has no licence count.
            var company = Cobol.X64BitOS ? @"SOFTWARE\Wow6432Node\Ixnovel Pty Ltd\" : @"SOFTWARE\Ixnovel Pty Ltd\";
            // The uncounted product's key has no values at all, and its missing count must read as
            // 0.
            using (Registry.LocalMachine.CreateSubKey(company + name + "Uncounted"))
            using (var key = Registry.LocalMachine.CreateSubKey(company + name))
            {
                key.SetValue("InstallDir", "/opt/ixnovel");
                key.SetValue("Version", "3.0");
                key.SetValue("RegisteredEmail", "user@example.com");
                key.SetValue("LicenseCode", "999");
                // Stored as a DWord so it reads back as the int 4.
                key.SetValue("LicenseCount", 4, RegistryValueKind.DWord);
            }
            try
            {
                var product = Products.Installed.Single(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

                Assert.Equal(new object[] { "/opt/ixnovel", "3.0", "user@example.com", "999", 4 },
                    new object[] { product.InstallationDirectory, product.Version, product.RegisteredEmail, product.LicenseCode, product.LicenseCount });
                // The stored code does not match the generated one, so an installed product can
                // still be unlicensed.
                Assert.False(product.IsLicensed);
                Assert.Equal(0, Products.Installed.Single(p => string.Equals(p.Name, name + "Uncounted", StringComparison.OrdinalIgnoreCase)).LicenseCount);
            }
            finally
            {
                // Deleted in finally so a failed assertion leaves no keys under the local machine
                // hive.
                Registry.LocalMachine.DeleteSubKeyTree(company + name);
                Registry.LocalMachine.DeleteSubKeyTree(company + name + "Uncounted");
            }
        }
    }
}
