using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Ixnovel.Base;
using Ixnovel.Dictionary;
using QuabeVex.COBOL.Program;
using TheDictionary;
using Xunit;

namespace CobolTools.Tests
{
    // A dictionary built once from MAINPGM, SUBA and SUBB of Data/Cobol with the stand-ins of stubs/quabevex.
    public class SampleDictionary : IDisposable
    {
        public static readonly string Root = Directory.GetParent(Here()).Parent.FullName;
        public readonly Configuration Config;

        private static string Here([CallerFilePath] string file = "") => file;

        // The settings of the sample sources with a new work folder, published as the programs publish them.
        public static Configuration SampleConfiguration(string workPrefix)
        {
            string samples = System.IO.Path.Combine(Root, "tests", "Data", "Cobol");
            System.Environment.SetEnvironmentVariable("COBDIR", System.IO.Path.Combine(Root, "stubs", "quabevex"));
            Cobol.SetQuabeVexEnvironment();
            var config = new Configuration
            {
                Source = System.IO.Path.Combine(samples, "src"),
                Copybooks = new Ixnovel.Base.Path(System.IO.Path.Combine(samples, "cpy")),
                WorkDirectory = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), workPrefix + Guid.NewGuid().ToString("N"))).FullName,
                BuildProgram = System.IO.Path.Combine(Root, "stubs", "quabevex", "bin", "dictbuild")
            };
            config.SetEnvironmentVariables();
            return config;
        }

        // Compiles one source into the work folder and adds its program to the dictionary.
        public static void CompileAndAdd(Runtime runtime, Configuration config, string source)
        {
            Cobol.CompileProgram(new FileInfo(source), string.Empty, config.WorkDirectory, string.Empty, string.Empty, wait: true, markMain: false, sectionStatements: false);
            runtime.AddEntityToDictionary(new FileInfo(System.IO.Path.Combine(config.WorkDirectory, System.IO.Path.GetFileNameWithoutExtension(source) + ".idy")));
        }

        public SampleDictionary()
        {
            Config = SampleConfiguration("ixquery-");
            var runtime = new Runtime(Config);
            foreach (string program in new[] { "MAINPGM", "SUBA", "SUBB" })
            {
                CompileAndAdd(runtime, Config, System.IO.Path.Combine(Config.Source, program + ".cbl"));
            }
        }

        public void Dispose() => Directory.Delete(Config.WorkDirectory, true);
    }

    public class CobolDictionaryTests : IClassFixture<SampleDictionary>
    {
        private readonly Configuration _config;

        public CobolDictionaryTests(SampleDictionary dictionary) => _config = dictionary.Config;

        private string[] Programs(string mask) => CobolDictionary.ListProgramsMatchingMask(mask, _config).OrderBy(p => p).ToArray();

        private string[] Fields(string mask) => CobolDictionary.ListFieldIDsMatchingMask(mask, _config, string.Empty).Select(f => f.Name).OrderBy(n => n).ToArray();

        // IdentifyOrphanPrograms: every program, then those that no program calls.
        [Fact]
        public void OrphanProgramsAreThoseNoProgramCalls()
        {
            var programs = CobolDictionary.ListProgramsMatchingMask("*", _config);
            var orphans = programs.Where(p => CobolDictionary.FindProgramsCallingThis(p, _config).Count == 0);

            Assert.Equal(new[] { "MAINPGM", "SUBA", "SUBB" }, programs.OrderBy(p => p));
            Assert.Equal(new[] { "MAINPGM" }, orphans);
        }

        // IdentifyUnreferencedDbFields: the M-* fields, each with its users; unreferenced are those
        // that nothing modifies, references, tests or qualifies.
        [Fact]
        public void UnreferencedDbFieldsAreTheMFieldsOnlyDefined()
        {
            var used = new[] { ProgramsUsingThisField.UsageTypes.Modification, ProgramsUsingThisField.UsageTypes.Reference,
                ProgramsUsingThisField.UsageTypes.Test, ProgramsUsingThisField.UsageTypes.Qualification };
            var fields = (from field in CobolDictionary.ListFieldIDsMatchingMask("M-*", _config, string.Empty)
                          select CobolDictionary.FindPgmsUsingThisFieldID(field.Id, _config)).ToList();

            var unreferenced = fields.Where(f => !f.FieldsUsedBy.Any(u => used.Contains(u.Usage)));

            Assert.Equal(5, fields.Count());
            Assert.Equal(new[] { "M-CUST-SPARE" }, unreferenced.Select(f => f.Name));
        }

        [Fact]
        public void MasksMatchTheWholeNameWithStarAndQuestionMarkWithoutRegardToCase()
        {
            Assert.Equal(new[] { "SUBA", "SUBB" }, Programs("sub?"));
            Assert.Equal(new[] { "MAINPGM", "SUBA" }, Programs("*a*"));
            Assert.Empty(Programs("SUB"));
            Assert.Empty(Programs("SUB?B"));
            Assert.Equal(new[] { "M-CUST-ID" }, Fields("m-cust-?d"));
            Assert.Equal(new[] { "LS-NUMBER", "LS-STATUS" }, Fields("LS-*"));
        }

        [Fact]
        public void CallingAndCalledByGoOppositeWaysWithLineAndParameterCount()
        {
            var callers = CobolDictionary.FindProgramsCallingThis("SUBB", _config);
            var called = CobolDictionary.FindProgramsCalledByThis("MAINPGM", _config);

            Assert.Equal("SUBB", callers.CalledProgram);
            Assert.Equal(new[] { "MAINPGM calls SUBB on line 14 with 1 parameters.", "SUBA calls SUBB on line 12 with 1 parameters." },
                callers.Select(c => c.ToString()).OrderBy(c => c));
            Assert.Equal("MAINPGM", called.CallingProgram);
            Assert.Equal(new[] { "SUBA is called by MAINPGM on line 13 with 2 parameters.", "SUBB is called by MAINPGM on line 14 with 1 parameters." },
                called.Select(c => c.ToString()).OrderBy(c => c));
            Assert.Empty(CobolDictionary.FindProgramsCalledByThis("SUBB", _config));
        }

        private string[] Usages(string name)
        {
            var field = CobolDictionary.FindPgmsUsingThisFieldID(CobolDictionary.ListFieldIDsMatchingMask(name, _config, string.Empty).Single().Id, _config);
            Assert.Equal(name, field.FieldsUsedBy.FieldName);
            return field.FieldsUsedBy.Select(u => string.Join(" ", u.ProgramName, u.Line, u.Location, u.Usage)).ToArray();
        }

        [Fact]
        public void AFieldsUsersCarryProgramLineLocationAndTheUsageOfTheirWord()
        {
            Assert.Equal(new[] { "MAINPGM 19 MAINPGM Definition", "MAINPGM 12 MAINPGM ExecutionThrough" }, Usages("COUNT-PARA"));
            Assert.Equal(new[] { "MAINPGM 8 MAINPGM Definition", "MAINPGM 13 MAINPGM Reference", "MAINPGM 15 MAINPGM Test" }, Usages("WS-STATUS"));
            Assert.Equal(new[] { "MAINPGM 2 CUSTREC Definition", "MAINPGM 11 CUSTREC Modification", "SUBA 2 CUSTREC Definition" }, Usages("M-CUST-ID"));

            var balance = CobolDictionary.FindPgmsUsingThisFieldID(CobolDictionary.ListFieldIDsMatchingMask("M-CUST-BALANCE", _config, string.Empty).Single().Id, _config);
            Assert.Equal("M-CUST-BALANCE, Class: Data, Type: Comp3, Length: 5 bytes, Unpacked: 9 bytes.", balance.ToString());
        }

        [Fact]
        public void AddStringToCollectionDropsTrailingSpacesAndLowValuesOnly()
        {
            byte[] record = Encoding.ASCII.GetBytes(" A B \0 \0\0 ");
            var collection = new StringCollection();

            int length = record.Length;
            CobolDictionary.AddStringToCollection(ref length, new Reference(record, 0, record.Length), ref collection);
            Assert.Equal(4, length);
            int fill = 6;
            CobolDictionary.AddStringToCollection(ref fill, new Reference(record, 4, 6), ref collection);
            Assert.Equal(0, fill);

            Assert.Equal(new[] { " A B", "" }, collection.Cast<string>());
        }
    }
}
