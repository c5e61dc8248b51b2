using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QuabeVex.COBOL.Program;
using QuabeVex.COBOL.Info;
using Ixnovel.Dictionary;

namespace TheDictionary
{
    /// <summary>
    /// The queries that IdentifyOrphanPrograms, IdentifyUnreferencedDbFields, QueryFieldUsage and
    /// QueryProgramUsage call. Each one moves the dictionary file paths into the working storage
    /// (PrepareEnvironment), reads its files there (line sequential, fields separated by one TAB),
    /// and closes them (U800-Close-Files). Masks use * and ? and match without regard to case.
    /// </summary>
    public partial class CobolDictionary
    {
        // Offsets of the file paths that PrepareEnvironment moves into the working storage.
        private const int ProgramFile = 4134, FieldFile = 4389, ProgramToProgramFile = 4899, ProgramToFieldFile = 5154;

        // Width of the record area that a program name is read into.
        private const int RecordLength = 255;

        static CobolDictionary()
        {
            // The working storage reaches to the end of FHREWRITE's control block (8784 + 216).
            _MF_WSBLOCK = new byte[9000];
            // AddStringToCollection reads offsets 4 and 5: the fill characters that end a field,
            // space and low-value.
            _MF_LITBLOCK = new byte[] { 0, 0, 0, 0, (byte)' ', 0 };
        }

        [EntryPointAttribute]
        public static string[] ListProgramsMatchingMask(string mask, Configuration configuration)
        {
            _MF_LCTYPE_9 _MF_LCDATA = new _MF_LCTYPE_9 { ProgramAllocationFlagList = new StringCollection(), _MF_LCBLOCK = new byte[RecordLength] };
            PrepareEnvironment(ref configuration);
            Regex match = MaskPattern(mask);
            foreach (string[] record in Records(ProgramFile))
            {
                if (match.IsMatch(record[0]))
                {
                    // The name is read into the record area, and the collection takes it without
                    // its fill.
                    Helper.MoveStringToAlpha(_MF_LCDATA._MF_LCBLOCK, 0, RecordLength, record[0], null);
                    int length = RecordLength;
                    AddStringToCollection(ref length, new Reference(_MF_LCDATA._MF_LCBLOCK, 0, RecordLength), ref _MF_LCDATA.ProgramAllocationFlagList);
                }
            }
            _MF_LCDATA.Values = new string[_MF_LCDATA.ProgramAllocationFlagList.Count];
            _MF_LCDATA.ProgramAllocationFlagList.CopyTo(_MF_LCDATA.Values, 0);
            CloseFiles(ref _MF_LCDATA);
            return _MF_LCDATA.Values;
        }

        [EntryPointAttribute]
        public static ProgramsCallingThisProgramCollection FindProgramsCallingThis(string program, Configuration configuration)
        {
            _MF_LCTYPE_15 _MF_LCDATA = new _MF_LCTYPE_15 { ProgramNameToFind = program, ProgramsCallingThisProgramList = new ProgramsCallingThisProgramCollection(program) };
            PrepareEnvironment(ref configuration);
            // A record is calling program, called program, line of the CALL, number of parameters.
            foreach (string[] record in Records(ProgramToProgramFile))
            {
                if (string.Equals(record[1], _MF_LCDATA.ProgramNameToFind, StringComparison.OrdinalIgnoreCase))
                {
                    _MF_LCDATA.ProgramsCallingThisProgram_ByKeyPro = new ProgramsCallingThisProgram(record[1], record[0], Number(record[2]), Number(record[3]));
                    _MF_LCDATA.ProgramsCallingThisProgramList.Add(_MF_LCDATA.ProgramsCallingThisProgram_ByKeyPro);
                }
            }
            CloseFiles(ref _MF_LCDATA);
            return _MF_LCDATA.ProgramsCallingThisProgramList;
        }

        [EntryPointAttribute]
        public static ProgramsCalledByThisProgramCollection FindProgramsCalledByThis(string program, Configuration configuration)
        {
            _MF_LCTYPE_11 _MF_LCDATA = new _MF_LCTYPE_11 { AskName = program, ProgramsCalledByThisProgramList = new ProgramsCalledByThisProgramCollection(program) };
            PrepareEnvironment(ref configuration);
            foreach (string[] record in Records(ProgramToProgramFile))
            {
                if (string.Equals(record[0], _MF_LCDATA.AskName, StringComparison.OrdinalIgnoreCase))
                {
                    _MF_LCDATA.ProgramsCalledByThisProgramRecord = new ProgramsCalledByThisProgram(record[1], record[0], Number(record[2]), Number(record[3]));
                    _MF_LCDATA.ProgramsCalledByThisProgramList.Add(_MF_LCDATA.ProgramsCalledByThisProgramRecord);
                }
            }
            CloseFiles(ref _MF_LCDATA);
            return _MF_LCDATA.ProgramsCalledByThisProgramList;
        }

        /// <summary>
        /// The fields whose names match the mask, without their users. Both callers pass an empty
        /// program name, and nothing here narrows the list by it.
        /// </summary>
        [EntryPointAttribute]
        public static FieldCollection ListFieldIDsMatchingMask(string mask, Configuration configuration, string programName)
        {
            _MF_LCTYPE_10 _MF_LCDATA = new _MF_LCTYPE_10 { FieldList = new FieldCollection(mask) };
            PrepareEnvironment(ref configuration);
            Regex match = MaskPattern(mask);
            foreach (string[] record in Records(FieldFile))
            {
                if (match.IsMatch(record[1]))
                {
                    _MF_LCDATA.FieldRecord = FieldOf(record);
                    _MF_LCDATA.FieldList.Add(_MF_LCDATA.FieldRecord);
                }
            }
            CloseFiles(ref _MF_LCDATA);
            return _MF_LCDATA.FieldList;
        }

        /// <summary>
        /// The field with this id, with FieldsUsedBy holding each program's use of it.
        /// </summary>
        [EntryPointAttribute]
        public static Field FindPgmsUsingThisFieldID(int id, Configuration configuration)
        {
            _MF_LCTYPE_13 _MF_LCDATA = new _MF_LCTYPE_13 { FieldColKey = id };
            PrepareEnvironment(ref configuration);
            _MF_LCDATA.FieldRecord = Records(FieldFile).Where(record => Number(record[0]) == _MF_LCDATA.FieldColKey).Select(FieldOf).First();
            _MF_LCDATA.ProgramsUsingThisFieldList = _MF_LCDATA.FieldRecord.FieldsUsedBy;
            // A record is field id, program name, line, location, usage word.
            foreach (string[] record in Records(ProgramToFieldFile))
            {
                if (Number(record[0]) == _MF_LCDATA.FieldColKey)
                {
                    _MF_LCDATA.ProgramsUsingThisField_RetreivedByMethod = new ProgramsUsingThisField(record[1], Number(record[2]), record[3], record[4]);
                    _MF_LCDATA.ProgramsUsingThisFieldList.Add(_MF_LCDATA.ProgramsUsingThisField_RetreivedByMethod);
                }
            }
            CloseFiles(ref _MF_LCDATA);
            return _MF_LCDATA.FieldRecord;
        }

        /// <summary>
        /// The records of the file whose path is in the working storage at the offset.
        /// </summary>
        private static IEnumerable<string[]> Records(int pathOffset)
        {
            string path = Helper.MoveAlphaToString(_MF_WSBLOCK, pathOffset, 255, null).TrimEnd();
            return File.ReadLines(path).Where(line => line.Length > 0).Select(line => line.Split('\t'));
        }

        /// <summary>
        /// A field record: id, name, class code, type code, length, unpacked length.
        /// </summary>
        private static Field FieldOf(string[] record)
        {
            return new Field(record[1], Number(record[0]), Number(record[2]), Number(record[3]), Number(record[4]), Number(record[5]));
        }

        private static int Number(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        private static Regex MaskPattern(string mask)
        {
            string pattern = Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".");
            return new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }
    }
}
