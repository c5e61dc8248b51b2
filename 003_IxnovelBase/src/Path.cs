/*
 * Wraps a semicolon-separated list of directories and expands %NAME% and $NAME environment
 * references once, at construction. Split re-splits Value on each access and drops blank entries.
 * ReverseSplit, FirstDirectory and LastDirectory are built from Split, so they follow later
 * assignments to Value, which are not re-expanded. FileFoundInPath probes each listed directory
 * for a file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Ixnovel.Base
{
    [Serializable]
    public class Path
    {
        public string Value { get; set; }

        /// <summary>
        /// Blank and whitespace-only entries are dropped: "C:\a;;C:\b;" gives C:\a and C:\b.
        /// </summary>
        public List<string> Split
        {
            get
            {
                var separator = new[] { ';' };

                var array = Value.Split(separator);

                return array.Where(dir => !string.IsNullOrWhiteSpace(dir)).ToList();
            }
        }
        public List<string> ReverseSplit
        {
            get
            {
                var list = new List<string>(Split.Count);

                var array = new string[Split.Count];
                
                Split.CopyTo(array);

                // The same entries in reverse order, such as C:\b then C:\a.
                list.AddRange(array.Reverse());
                
                return list;
            }
        }
        public string FirstDirectory
        {
            get
            {
                return Split.Count >= 1 ? Split[0] : string.Empty;
            }
        }
        public string LastDirectory
        {
            get
            {
                return Split.Count >= 1 ? Split[Split.Count-1]: string.Empty;
            }
        }

        public Path(string value)
        {
            // A null or empty input gives an empty Value; Split is then empty and
            // First/LastDirectory return an empty string.
            if (string.IsNullOrEmpty(value))
            {
                Value = string.Empty;
                return;
            }
            
            Value = value;

            // Each pass replaces every occurrence of one variable. A value that itself holds
            // references is expanded on a later pass, and unset variables become empty.
            while (Value.Contains("%"))
            {
                Value = ParsePathForPercent(Value);
            }
            // Percent references produced by $ expansion stay in place, because the percent loop
            // has already finished.
            while (Value.Contains("$"))
            {
                Value = ParsePathForDollar(Value);
            }
        }
        public Path()
        {
            Value = string.Empty;
        }

        /// <summary>
        /// False for an empty path; true as soon as any directory holds the file.
        /// </summary>
        public bool FileFoundInPath(string fileName)
        {
            return Split.Any(dir => File.Exists(AppendFileName(dir, fileName)));
        }

        internal static string ParsePathForPercent(string path)
        {
            // The start index points past the first %: in C:\%HOME%\bin the start is 4, the next %
            // is at 8, and the name is HOME.
            var indexOfFirstPercentSymbol = path.IndexOf(@"%", StringComparison.CurrentCulture) + 1;
            var indexOfNextPercentSymbol = path.IndexOf(@"%", indexOfFirstPercentSymbol, StringComparison.CurrentCulture);
            if (indexOfNextPercentSymbol < 0)
                throw new PathException(string.Format(CultureInfo.CurrentCulture, 
                    @"Path conatins unmatched % symbol. Path = {0})", path));

            var variableName = path.Substring(indexOfFirstPercentSymbol, indexOfNextPercentSymbol - indexOfFirstPercentSymbol);

            var value = GetEnvironmentVariable(variableName);

            if (value.Contains(string.Format(CultureInfo.CurrentCulture, "%{0}%", variableName)))
                // Circular reference - bad!
                value = value.Replace(string.Format(CultureInfo.CurrentCulture, "%{0}%", variableName), string.Empty);

            var replacestr = string.Format(CultureInfo.CurrentCulture, "%{0}%", variableName);
            return path.Replace(replacestr, value);
        }

        internal static string ParsePathForDollar(string path)
        {
            // The name runs from after $ to the first space, dot, slash, backslash or semicolon,
            // or to the end: in $ROOT\bin;x the name is ROOT.
            char[] terminatorChars = { ' ', '.', '\\', '/', ';' };

            var indexStart = path.IndexOf(@"$", StringComparison.CurrentCulture) + 1;
            var indexOfTerminatingChar = path.IndexOfAny(terminatorChars, indexStart);
            if (indexOfTerminatingChar < 0)
                indexOfTerminatingChar = path.Length;

            var variableName = path.Substring(indexStart, indexOfTerminatingChar - indexStart);

            var value = GetEnvironmentVariable(variableName);

            var variableReference = string.Format(CultureInfo.CurrentCulture, "${0}", variableName);
            return path.Replace(variableReference, value);
        }

        private static string GetEnvironmentVariable(string envarname)
        {
            // An unset variable yields an empty string.
            var envar = System.Environment.GetEnvironmentVariable(envarname) ?? string.Empty;

            string percentReference = string.Format(CultureInfo.InvariantCulture, "%{0}%", envarname);
            string dollarReference = string.Format(CultureInfo.InvariantCulture, "${0}", envarname);

            // A value that names its own variable as $NAME has that removed; otherwise a %NAME%
            // self-reference is removed.
            if (envar.Contains(dollarReference))
                return envar.Replace(dollarReference, string.Empty);

            return envar.Contains(percentReference) ? envar.Replace(percentReference, string.Empty) : envar;
        }

        private static string AppendFileName(string directory, string fileName)
        {
            return string.Format(CultureInfo.InvariantCulture,
                directory.EndsWith(@"\", StringComparison.InvariantCulture) ? "{0}{1}" : @"{0}\{1}", directory,
                fileName);
        }
    }

    [Serializable]
    public class PathException : Exception
    {
        public PathException(string message)
            : base(message)
        {
        }
    }

}
