using System.Globalization;
using System.Threading;
using Ixnovel.Licensing;
using TheDictionary;
using Xunit;
using Usage = TheDictionary.ProgramsUsingThisField.UsageTypes;

namespace CobolTools.Tests
{
    public class LicensingAndRecordTests
    {
        [Fact]
        public void GenerateIgnoresCaseAndBlanksAndGivesThreeDigitsACharacter()
        {
            // Blanks and case are ignored and the count is written as three digits, "007". That
            // gives 29 characters and 87 digits.
            var code = License.Generate("  Dictionary ", " User@Example.COM ", 7);

            Assert.Equal(License.Generate("dictionary", "user@example.com", 7), code);
            Assert.Equal(3 * "dictionaryuser@example.com007".Length, code.Length);
            Assert.StartsWith("117", code);
            Assert.EndsWith("065065072", code);
            // The count is part of the code, so a different count gives a different code.
            Assert.NotEqual(code, License.Generate("dictionary", "user@example.com", 8));
        }

        [Fact]
        public void RecordTextsDescribeFieldsUsagesAndCalls()
        {
            // Fixed so the expected texts don't depend on the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal("WS-COUNT, Class: Data, Type: Comp3, Length: 3 bytes, Unpacked: 5 bytes.", new Field(" WS-COUNT  ", 1, 3, 18, 3, 5).ToString());
            Assert.Equal("WS-NAME, Class: Data, Type: Alphanumeric, Length: 20 bytes.", new Field("WS-NAME", 2, 3, 8, 20, 20).ToString());
            // Procedure entries show no type or length and no closing period.
            Assert.Equal("MAIN-PARA, Class: Procedure", new Field("MAIN-PARA", 3, 2, 0, 0, 0).ToString());
            // The name is trimmed, here and in FieldsUsedBy.
            Assert.Equal("WS-COUNT", new Field(" WS-COUNT ", 1, 3, 18, 3, 5).FieldsUsedBy.FieldName);

            Assert.Equal("PGMA on line 12 defined in CUSTREC, usage is : Modification", new ProgramsUsingThisField("PGMA", 12, "CUSTREC", "modified").ToString());
            // Both types take the called program first and the caller second, and read the pair in
            // opposite directions.
            Assert.Equal("PGMB is called by PGMA on line 40 with 2 parameters.", new ProgramsCalledByThisProgram("PGMB", "PGMA", 40, 2).ToString());
            Assert.Equal("PGMA calls PGMB on line 40 with 2 parameters.", new ProgramsCallingThisProgram("PGMB", "PGMA", 40, 2).ToString());
        }

        [Theory]
        [InlineData("defined", Usage.Definition)]
        [InlineData("qualified", Usage.Qualification)]
        [InlineData("referenced", Usage.Reference)]
        [InlineData("tested", Usage.Test)]
        [InlineData("modified", Usage.Modification)]
        [InlineData("executed", Usage.Execution)]
        [InlineData("performed", Usage.ExecutionThrough)]
        [InlineData("called", Usage.Called)]
        [InlineData("Defined", Usage.Undefined)]
        [InlineData(null, Usage.Undefined)]
        public void UsageWordsMapToUsageTypes(string word, Usage expected)
        {
            Assert.Equal(expected, new ProgramsUsingThisField("PGM", 1, "PGM", word).Usage);
        }
    }
}
