/*
 * Defines serializable record types for a cross-reference dictionary of COBOL programs: a field
 * with its class and type codes and byte lengths, and entries naming a program that uses a field
 * or a copybook. Field's constructor turns raw integer codes into its enums, trims the name, and
 * creates the collection of programs using the field under that trimmed name.
 * ProgramsUsingThisField turns a lowercase usage word into a UsageTypes value. Each type overrides
 * ToString to give a one-line readable summary, and none of them holds static or shared state.
 */
using System;


namespace TheDictionary
{
    /// <summary>
    /// Holds a reference to a field used by a COBOL program.
    /// </summary>
    [Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    public class Field
    {
        private int _id;
        /// <summary>
        /// Created by the constructor for the field's trimmed name, and replaceable through the
        /// FieldsUsedBy setter, so it can be null if a caller assigns null.
        /// </summary>
        private ProgramsUsingThisFieldCollection fieldsUsedBy;
        private String _name;

        /// <summary>
        /// Class and type are serialized with the field, so a restored Field keeps them.
        /// </summary>
        private ClassType _class = ClassType.Undefined;
        private Subtype _type = Subtype.Undefined;

        /// <summary>
        /// Length is always printed for Data fields, while the unpacked length is printed only for
        /// the Comp subtypes listed in ToString.
        /// </summary>
        private Int32 _length;
        private Int32 _unpackedLength;
        /// <summary>
        /// Defines the group of Data-Types.  Taken from GNU Cobol's reference manual (http://gnucobol.sourceforge.net/faq/node115.html).
        /// </summary>
        public enum ClassType
        {
            Undefined = 0x00,
            File = 0x01,
            Procedure = 0x02,
            Data = 0x03,
            Condition = 0x04,
            Level78 = 0x05,
            Reserved = 0x06,
            SwitchName = 0x08,
            Program = 0x09,
            FileKey = 0x0A,
            MnemonicName = 0x0C,
            CallConvention = 0x0D,
            AlphabetName = 0x0E,
            Subprogram = 0x0F,
            Communication = 0x10,
            Report = 0x11,
            Screen = 0x12,
            ReservedWord = 0x13,
            TypedefName = 0x14,
            TypedefComponent = 0x15,
            TypedefCondition = 0x16,
            PrototypeName = 0x17,
            SkeletonName = 0x18,
            EntryPoint = 0x19,
            RepositoryEntry = 0x1A,
            WorkingStorageRecord = 0x100,
            Special = 0xFF
        }

        /// <summary>
        /// Defines the data-types for fields.  Taken from GNU Cobol's reference manual (http://gnucobol.sourceforge.net/faq/node115.html).
        /// </summary>
        public enum Subtype
        {
            Undefined = -1,
            NumericDisplay = 0,
            Comp = 1,
            Comp5 = 2,
            CompX = 3,
            Pointer = 4,
            BllCell = 5,
            ProcedurePointer = 6,
            Index = 7,
            Alphanumeric = 8,
            AlphanumericJust = 9,
            Alphabetic = 10,
            AlphabeticJust = 11,
            EditedNumeric = 12,
            EditedAlphabetic = 13,
            EditedAlphanumeric = 14,
            EditedJustAlphanumeric = 15,
            Comp1 = 16,
            Comp2 = 17,
            Comp3 = 18,
            Float = 19,
            Group = 20,
            Comp6 = 21,
            ObjectReference = 22,
            DBCS = 23,
            DbcsEdited = 24,
            CompSni = 25,
            National = 26,
            NationalEdited = 27,
            ConditionValue = 28
        }
        
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public ProgramsUsingThisFieldCollection FieldsUsedBy
        {
            get { return fieldsUsedBy; }
            set { fieldsUsedBy = value; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ClassType Class
        {
            get { return _class; }
            set { _class = value; }
        }

        public Subtype Type
        {
            get { return _type; }
            set { _type = value; }
        }
        
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }
        
        public int UnpackedLength
        {
            get { return _unpackedLength; }
            set { _unpackedLength = value; }
        }

        #region Constructors
        /// <summary>
        /// The integer codes are cast without checking, so a number with no named member stays in
        /// the enum as is. ToString then prints that number instead of a name: for example,
        /// fieldClass 7 prints "Class: 7". A null name throws on Trim before any field is set.
        /// </summary>
        public Field(String name, int id, int fieldClass, int type, int length, int unpackedLength)
        {
            // The name is trimmed first so that both the Name property and the usage collection
            // built below use the same key without padding.
            this.Name = name.Trim();
            this.Id = id;

            this._class = (ClassType)fieldClass;
            this._type = (Subtype)type;
            this.Length = length;
            this.UnpackedLength = unpackedLength;

            // Must run after Name is assigned, because the collection is given the already trimmed
            // name.
            this.FieldsUsedBy = new ProgramsUsingThisFieldCollection(this.Name);
        }
        #endregion
        #region Overrides
        
        /// <summary>
        /// Builds the text in up to two steps: name and class first, then type and length only for
        /// the Data class. For example, name "  AMT ", class 3, type 18, length 4 and unpacked
        /// length 7 give "AMT, Class: Data, Type: Comp3, Length: 4 bytes, Unpacked: 7 bytes."
        /// </summary>
        public override string ToString()
        {
            string returnValue = string.Format(System.Globalization.CultureInfo.CurrentCulture,  "{0}, Class: {1}", _name, _class);
            if (_class.Equals(ClassType.Data))
            {
                // Only these packed or binary Comp subtypes get the unpacked length. Every other
                // Data subtype, including Undefined, shows the length alone.
                if (_type.Equals(Subtype.Comp) || _type.Equals(Subtype.Comp5) || _type.Equals(Subtype.CompX) || _type.Equals(Subtype.Comp1) || _type.Equals(Subtype.Comp2) || _type.Equals(Subtype.Comp3) || _type.Equals(Subtype.Comp6))
                    returnValue = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, Type: {1}, Length: {2} bytes, Unpacked: {3} bytes.", returnValue, _type, _length, _unpackedLength);
                else
                    returnValue = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, Type: {1}, Length: {2} bytes.", returnValue, _type, _length);
            }

            return returnValue;
        }
        #endregion
    }

    /// <summary>
    /// Holds information about another program that is using a specific copybook.
    /// </summary>
    [Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    public class ProgramsUsingThisCopybook
    {
        private String _programName;

        public String ProgramName
        {
            get { return _programName; }
            set { _programName = value; }
        }

        public ProgramsUsingThisCopybook(String programName)
        {
            this.ProgramName = programName;
        }

        #region Overrides

        /// <summary>
        /// Returns only the program name, so lists of copybook users display plain program names,
        /// or an empty entry when the name is null.
        /// </summary>
        public override String ToString()
        {
            return ProgramName;
        }
        #endregion
    }

    /// <summary>
    /// Holds information on another program using a specific field.
    /// </summary>
    [Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    public class ProgramsUsingThisField
    {
        #region Private Variables
        private String _programName;
        private Int32 _line;
        /// <summary>
        /// Printed after "defined in" by ToString.
        /// </summary>
        private String _location;

        private UsageTypes _usage;
        #endregion
        #region Properties
        public String ProgramName
        {
            get { return _programName; }
            set { _programName = value; }
        }

        public Int32 Line
        {
            get { return _line; }
            set { _line = value; }
        }

        public String Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public UsageTypes Usage
        {
            get { return _usage; }
            set { _usage = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The other arguments are stored unchanged, and only the usage word is converted.
        /// </summary>
        public ProgramsUsingThisField(String programName, Int32 line, String location, String usage)
        {
            this.ProgramName = programName;
            this.Line = line;
            this.Location = location;

            // The match is exact and case-sensitive, so "Defined" or "REFERENCED" falls to the
            // default and becomes Undefined. A null usage also reaches the default. No word maps
            // to CopyMemberExpansion, so this constructor never produces that value.
            switch (usage)
            {
                case "defined":
                    Usage = UsageTypes.Definition;
                    break;
                case "qualified":
                    Usage = UsageTypes.Qualification;
                    break;
                case "referenced":
                    Usage = UsageTypes.Reference;
                    break;
                case "tested":
                    Usage = UsageTypes.Test;
                    break;
                case "modified":
                    Usage = UsageTypes.Modification;
                    break;
                case "executed":
                    Usage = UsageTypes.Execution;
                    break;
                // The word "performed" maps to ExecutionThrough rather than Execution.
                case "performed":
                    Usage = UsageTypes.ExecutionThrough;
                    break;
                case "called":
                    Usage = UsageTypes.Called;
                    break;
                case "Undefined":
                    Usage = UsageTypes.Undefined;
                    break;
                default:
                    Usage = UsageTypes.Undefined;
                    break;

            }
        }
        #endregion

        #region Enums
        /// <summary>
        /// Based off Flags.
        /// </summary>
        [Flags()]
        public enum UsageTypes
        {
            Definition = 0x00000001,
            Qualification = 0x00000002,
            Reference = 0x00000004,
            Modification = 0x00000008,
            Test = 0x00000010,
            Execution = 0x00000020, //aka "Performed"
            ExecutionThrough = 0x00000030, //aka "Perform Though"
            Called = 0x00000040,
            CopyMemberExpansion = 0x00000080,
            Undefined = 0x00000050
        }
        #endregion
        #region Overrides
        public override string ToString()
        {
            // Usage is formatted by its enum name. Because UsageTypes is marked with Flags, a
            // value set afterwards through the Usage property that combines members prints as a
            // comma-separated list of names.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} on line {1} defined in {2}, usage is : {3}", ProgramName, Line, Location, Usage);
        }
        #endregion
    }
}
