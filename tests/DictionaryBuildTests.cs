using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixnovel.Base;
using Ixnovel.Dictionary;
using Xunit;

namespace CobolTools.Tests
{
    // Builds dictionaries from the sample sources in Data/Cobol with the stand-ins of stubs/quabevex.
    public class DictionaryBuildTests : IDisposable
    {
        private readonly string _work;
        private readonly Configuration _config;

        public DictionaryBuildTests()
        {
            _config = SampleDictionary.SampleConfiguration("ixdict-");
            _work = _config.WorkDirectory;
        }

        public void Dispose() => Directory.Delete(_work, true);

        private string[] Records(string file) => File.ReadAllLines(Configuration.GetDictionaryFilePath(file, _config));

        private static void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromMinutes(2), "timed out");
                Thread.Sleep(100);
            }
        }

        // Field id of name, with the usages of that id as "program line location word".
        private string[] Usages(string name)
        {
            var id = Records("CSFIELDM.DAT").Single(r => r.Split('\t')[1] == name).Split('\t')[0];
            return Records("CSPTF.DAT").Where(r => r.StartsWith(id + "\t")).Select(r => string.Join(" ", r.Split('\t').Skip(1))).ToArray();
        }

        [Fact]
        public void RuntimeCompilesAllSourcesListsTheErrorsAndBuildsTheDictionary()
        {
            var runtime = new Runtime(_config);
            runtime.FindAllCobolEntities();
            Assert.Equal(5, runtime.SourceCount);

            runtime.CompileAllEntities();
            WaitFor(() => runtime.CompiledCount == runtime.SourceCount);
            Assert.Equal(3, runtime.IdyCount);
            using (var listing = new StreamReader(runtime.AllErrorListing()))
                Assert.Contains("BADPGM.cbl:7: error: 'WS-UNDEFINED' is not defined", listing.ReadToEnd());

            var started = DateTime.Now;
            runtime.AddEntitiesToDictionary();
            WaitFor(() =>
            {
                var markers = new DirectoryCollection(_work, "marker");
                markers.RemoveFilesEarlierThan(started);
                return markers.Count == runtime.IdyCount;
            });

            Assert.Equal(new[] { "MAINPGM", "SUBA", "SUBB" }, Records("CSPROGM.DAT").OrderBy(p => p));
            Assert.Equal(new[] { "MAINPGM\tSUBA\t13\t2", "MAINPGM\tSUBB\t14\t1", "SUBA\tSUBB\t12\t1" }, Records("CSPTP.DAT").OrderBy(p => p));
            Assert.Equal(new[] { "SUBA 5 SUBA defined", "SUBA 11 SUBA referenced", "SUBA 12 SUBA referenced" }, Usages("WS-TOTAL"));
            Assert.Equal(System.IO.Path.Combine(_config.Source, "SUBA.cbl"), Cobol.SearchCobolSource("SUBA"));
            Assert.Null(Cobol.SearchCobolSource("BADNAME"));
        }

        [Fact]
        public void BuilderRecordsCallsFieldsAndUsagesAndASecondBuildReplacesTheProgramsRecords()
        {
            var runtime = new Runtime(_config);
            var mainSource = System.IO.Path.Combine(_work, "MAINPGM.cbl");
            File.Copy(System.IO.Path.Combine(_config.Source, "MAINPGM.cbl"), mainSource);
            SampleDictionary.CompileAndAdd(runtime, _config, mainSource);
            SampleDictionary.CompileAndAdd(runtime, _config, System.IO.Path.Combine(_config.Source, "SUBA.cbl"));

            var fields = Records("CSFIELDM.DAT").Select(r => string.Join(" ", r.Split('\t').Skip(1))).ToArray();
            Assert.Contains("M-CUSTOMER 3 20 51 51", fields);
            Assert.Contains("M-CUST-BALANCE 3 18 5 9", fields);
            Assert.Contains("WS-COUNT 3 1 2 4", fields);
            Assert.Contains("WS-STATUS 3 8 2 2", fields);
            Assert.Contains("COUNT-PARA 2 -1 0 0", fields);
            Assert.Equal(fields.Length, fields.Distinct().Count());

            // The copybook's field is one record, used by both programs, located in the copybook.
            Assert.Equal(new[] { "MAINPGM 2 CUSTREC defined", "MAINPGM 11 CUSTREC modified", "SUBA 2 CUSTREC defined" }, Usages("M-CUST-ID"));
            Assert.Equal(new[] { "MAINPGM 7 MAINPGM defined" }, Usages("WS-NEVER-USED"));
            Assert.Equal(new[] { "MAINPGM 8 MAINPGM defined", "MAINPGM 13 MAINPGM referenced", "MAINPGM 15 MAINPGM tested" }, Usages("WS-STATUS"));
            Assert.Equal(new[] { "MAINPGM 19 MAINPGM defined", "MAINPGM 12 MAINPGM performed" }, Usages("COUNT-PARA"));
            var idOfName = Records("CSFIELDM.DAT").Single(r => r.Contains("\tM-CUST-NAME\t"));

            // Without the field never used and the call of SUBB, a second build drops their records.
            File.WriteAllLines(mainSource, File.ReadAllLines(mainSource).Select(l => l.Contains("WS-NEVER-USED") || l.Contains("'SUBB'") ? "" : l));
            SampleDictionary.CompileAndAdd(runtime, _config, mainSource);

            Assert.Equal(new[] { "MAINPGM", "SUBA" }, Records("CSPROGM.DAT").OrderBy(p => p));
            Assert.Equal(new[] { "MAINPGM\tSUBA\t13\t2", "SUBA\tSUBB\t12\t1" }, Records("CSPTP.DAT").OrderBy(p => p));
            Assert.DoesNotContain(Records("CSFIELDM.DAT"), r => r.Contains("WS-NEVER-USED"));
            Assert.Contains(idOfName, Records("CSFIELDM.DAT"));
            Assert.Equal(new[] { "SUBA 3 CUSTREC defined", "SUBA 10 CUSTREC modified", "MAINPGM 3 CUSTREC defined", "MAINPGM 16 CUSTREC referenced" }, Usages("M-CUST-NAME"));
        }

        // A builder that writes more to standard error than its pipe holds still runs to its end.
        [Fact]
        public void ABuilderWritingMuchToStandardErrorIsWaitedFor()
        {
            _config.BuildProgram = System.IO.Path.Combine(_work, "noisy");
            File.WriteAllText(_config.BuildProgram, "#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\0' w >&2\n: > \"$1.marker\"\n");
            Process.Start("chmod", "+x " + _config.BuildProgram).WaitForExit();

            var add = Task.Run(() => new Runtime(_config).AddEntityToDictionary(new FileInfo(System.IO.Path.Combine(_work, "NOISY.idy"))));

            Assert.True(add.Wait(TimeSpan.FromSeconds(30)), "the builder was not waited for");
            Assert.True(File.Exists(System.IO.Path.Combine(_work, "NOISY.marker")));
        }

        [Fact]
        public void AFailedCompileLeavesItsMessagesInTheListingOnceAndNoIdy()
        {
            var source = System.IO.Path.Combine(_work, "SUBB.cbl");
            File.Copy(System.IO.Path.Combine(_config.Source, "SUBB.cbl"), source);
            Cobol.CompileProgram(new FileInfo(source), string.Empty, _work, string.Empty, string.Empty, wait: true, markMain: true, sectionStatements: false);
            Assert.True(File.Exists(System.IO.Path.Combine(_work, "SUBB.idy")));

            File.WriteAllText(source, File.ReadAllText(source).Replace("DISPLAY LS-NUMBER", "DISPLAY LS-NUMBR"));
            Cobol.CompileProgram(new FileInfo(source), string.Empty, _work, string.Empty, string.Empty, wait: true, markMain: true, sectionStatements: false);

            Assert.False(File.Exists(System.IO.Path.Combine(_work, "SUBB.idy")));
            Assert.True(File.Exists(System.IO.Path.Combine(_work, "SUBB.marker")));
            var runtime = new Runtime(_config);
            using (var listing = new StreamReader(runtime.AllErrorListing()))
                Assert.Equal(source + ":7: error: 'LS-NUMBR' is not defined", listing.ReadToEnd().Trim());
            Assert.Equal(0, runtime.AllErrorListing().Length);
        }

        [Fact]
        public void ConfigurationIsSavedAndRestored()
        {
            var file = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Ixnovel", "Dictionary.xml");
            var kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                _config.CobolDirectives = "-free";
                _config.Copybooks = new Ixnovel.Base.Path("/one;/two");
                _config.Save();

                var restored = new Configuration();
                restored.Restore();
                Assert.Equal(new[] { _config.Source, "/one;/two", _work, "-free", _config.BuildProgram },
                    new[] { restored.Source, restored.Copybooks.Value, restored.WorkDirectory, restored.CobolDirectives, restored.BuildProgram });
            }
            finally
            {
                if (kept == null) File.Delete(file);
                else File.WriteAllBytes(file, kept);
            }
        }
    }
}
