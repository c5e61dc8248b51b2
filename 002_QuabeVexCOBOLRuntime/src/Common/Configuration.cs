using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace QuabeVex.COBOL.Runtime.Common
{
    /// <summary>
    /// The runtime's configuration sections (RuntimePlatform maps each to its section name).
    /// </summary>
    public enum ConfigSectionId
    {
        TuneablesId,
        ComTTYOptionId,
    }

    /// <summary>
    /// The tuneables of the "QuabeVex.COBOL.Runtime/tuneables" section of the app configuration;
    /// a tuneable that is absent or not "true" is off.
    /// </summary>
    public static class RuntimePlatformTuneables
    {
        private static readonly NameValueCollection tuneables =
            RuntimePlatform.GetConfigurationSection(ConfigSectionId.TuneablesId) ?? new NameValueCollection();

        public static bool Printer_Redirection => IsOn("printer_redirection");
        public static bool Printer_Raw_Redirection => IsOn("printer_raw_redirection");
        public static bool Remote_64bit_Access => IsOn("remote_64bit_access");

        /// <summary>
        /// The code page number or name, or null for the system's.
        /// </summary>
        public static string Codepage => tuneables["codepage"];

        private static bool IsOn(string name)
        {
            return bool.TryParse(tuneables[name], out bool on) && on;
        }
    }

    /// <summary>
    /// The code page in which COBOL data is held.
    /// </summary>
    public static class CodePage
    {
        private static Encoding current;

        public static Encoding GetCurrent()
        {
            if (current == null)
            {
                string codepage = RuntimePlatformTuneables.Codepage;
                current = codepage == null ? Encoding.Default
                    : int.TryParse(codepage, out int number) ? Encoding.GetEncoding(number) : Encoding.GetEncoding(codepage);
            }
            return current;
        }
    }

    public interface IDictionaryMF
    {
        object this[object key] { get; set; }
        ICollection Keys { get; }
    }

    public class HashtableMF : Hashtable, IDictionaryMF
    {
        public HashtableMF(IEqualityComparer equalityComparer) : base(equalityComparer) { }

        /// <summary>
        /// A view of the table whose reads and writes are safe across threads.
        /// </summary>
        public static IDictionaryMF Synchronized(HashtableMF table)
        {
            return new SynchronizedTable(Hashtable.Synchronized(table));
        }

        private sealed class SynchronizedTable : IDictionaryMF
        {
            private readonly Hashtable table;
            internal SynchronizedTable(Hashtable table) { this.table = table; }
            public object this[object key] { get => table[key]; set => table[key] = value; }
            public ICollection Keys => table.Keys;
        }
    }
}
