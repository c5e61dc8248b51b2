using System;
using System.Text;

using QuabeVex.COBOL.Runtime.Common;

namespace QuabeVex.COBOL.Program
{
    /// <summary>
    /// A COBOL data item: Length bytes of Bytes from Index on.
    /// </summary>
    public class Reference
    {
        public Reference(byte[] bytes, int index, int length)
        {
            Bytes = bytes;
            Index = index;
            Length = length;
        }

        public byte[] Bytes { get; }
        public int Index { get; }
        public int Length { get; }
    }

    /// <summary>
    /// Calls a method with its target and arguments.
    /// </summary>
    public delegate object DynamicMethodDelegate(object target, object[] args);

    /// <summary>
    /// Moves between .NET strings and alphanumeric items, in the given encoding or, when it is
    /// null, the runtime's code page.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// MOVE of a string to an alphanumeric item: the string's bytes, cut to the item's length
        /// or padded with spaces (a null string moves spaces).
        /// </summary>
        public static void MoveStringToAlpha(byte[] bytes, int index, int length, string value, Encoding encoding)
        {
            byte[] source = (encoding ?? CodePage.GetCurrent()).GetBytes(value ?? "");
            int count = Math.Min(length, source.Length);
            Buffer.BlockCopy(source, 0, bytes, index, count);
            for (int i = count; i < length; i++)
            {
                bytes[index + i] = (byte)' ';
            }
        }

        public static string MoveAlphaToString(byte[] bytes, int index, int length, Encoding encoding)
        {
            return (encoding ?? CodePage.GetCurrent()).GetString(bytes, index, length);
        }
    }

    public static class Alphanumeric
    {
        /// <summary>
        /// Compares an alphanumeric item with ALL of a literal, the literal repeated to the item's
        /// length, byte by byte: negative, zero or positive as the item is less, equal or greater.
        /// </summary>
        public static int CompareAlphaToAllAlpha(byte[] bytes, int index, byte[] allBytes, int allIndex, int length, int allLength)
        {
            for (int i = 0; i < length; i++)
            {
                int difference = bytes[index + i] - allBytes[allIndex + i % allLength];
                if (difference != 0)
                {
                    return difference;
                }
            }
            return 0;
        }
    }

    public static class Control
    {
        /// <summary>
        /// Creates an instance of the class, with the constructor that takes the arguments (the
        /// parameterless one when they are null).
        /// </summary>
        public static object Load(RuntimeTypeHandle type, object[] args)
        {
            return Activator.CreateInstance(Type.GetTypeFromHandle(type), args);
        }
    }

    /// <summary>
    /// The runtime's control block of a COBOL object.
    /// </summary>
    public class ObjectControl
    {
    }

    /// <summary>
    /// A COBOL object that carries its control block.
    /// </summary>
    public interface IObjectControl
    {
        ObjectControl _MF_CONTROL { get; set; }
    }

    /// <summary>
    /// The run-unit thread that a program's local data belongs to.
    /// </summary>
    public class RunUnitThread
    {
    }
}

namespace QuabeVex.COBOL.FileHandler
{
    /// <summary>
    /// The file handler that compiled COBOL calls: EXTFH hands the operation code and the file
    /// control block to the platform's file-handler entry point.
    /// </summary>
    public class MFFH
    {
        public void EXTFH(Program.Reference opcode, Program.Reference fcd)
        {
            RuntimePlatform.Platform.NativeFH(opcode.Bytes, opcode.Index, fcd.Bytes, fcd.Index);
        }
    }
}

namespace QuabeVex.COBOL.Info
{
    /// <summary>
    /// The compiler's notes on a compiled class and its methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DebugIDYFileAttribute : Attribute
    {
        public DebugIDYFileAttribute(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SettingsAttribute : Attribute
    {
        public SettingsAttribute(int major, int minor, int flags) { Major = major; Minor = minor; Flags = flags; }
        public int Major { get; }
        public int Minor { get; }
        public int Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CharsetAttribute : Attribute
    {
        public CharsetAttribute(string charset) { Charset = charset; }
        public string Charset { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DebugNameIDAttribute : Attribute
    {
        public DebugNameIDAttribute(string id) { Id = id; }
        public string Id { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DebugProcedureNameAttribute : Attribute
    {
        public DebugProcedureNameAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class EntryPointAttribute : Attribute
    {
    }
}
