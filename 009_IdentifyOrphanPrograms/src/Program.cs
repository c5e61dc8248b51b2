using System;
using System.Linq;
using System.Globalization;
using Ixnovel.Base;
using Ixnovel.Dictionary;
using TheDictionary;

namespace IdentifyOrphanPrograms
{
    /// <summary>
    /// Console entry point that lists dictionary programs with no callers; every program is checked
    /// against the whole dictionary, so work grows with the number of programs.
    /// </summary>
    static class Program
    {
        private static Configuration _config;

        static void Main()
        {
            // The environment must be set before the configuration is restored and applied,
            // because later dictionary calls depend on both.
            Cobol.SetQuabeVexEnvironment();
            _config = new Configuration();
            _config.Restore();
            _config.SetEnvironmentVariables();

            // get array of all programs in the dictionary
            var programs = CobolDictionary.ListProgramsMatchingMask("*", _config);

            // for each program, create a tuple containing the program's name and a list of programs calling it
            // filter the sequence to include only those for which the second field of the tuple is empty
            // for every such program, return it's name.
            var orphanMessages =
                from program in programs.AsParallel<string>()
                select new {program = program, pgmsCalling = CobolDictionary.FindProgramsCallingThis(program, _config)} into j
                where j.pgmsCalling.Count == 0
                select String.Format(CultureInfo.CurrentCulture, 
                    "Program {0} is not called by anything.", 
                    j.program);

            // write each selected program out to the console.
            foreach (var r in orphanMessages)
            {
                // Output order is not guaranteed, since AsParallel results arrive unordered.
                Console.WriteLine(r);
            }

          }
    }
}
