using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Ixnovel.Base;
using Ixnovel.Dictionary;
using IOPath = System.IO.Path;

namespace BuildDictionaryExample
{
    /// <summary>
    /// Does BuildDictionary's window part from the command line: saves the settings, finds the
    /// sources and copybooks, compiles them all, shows the error listing and builds the dictionary.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: BuildDictionaryExample SOURCE COPYBOOKS WORKDIRECTORY BUILDPROGRAM [DIRECTIVES]");
                return 2;
            }

            Cobol.SetQuabeVexEnvironment();
            var config = new Configuration
            {
                Source = IOPath.GetFullPath(args[0]),
                Copybooks = new Path(string.Join(";", new Path(args[1]).Split.Select(IOPath.GetFullPath))),
                WorkDirectory = IOPath.GetFullPath(args[2]),
                BuildProgram = IOPath.GetFullPath(args[3]),
                CobolDirectives = args.Length > 4 ? args[4] : string.Empty
            };
            System.IO.Directory.CreateDirectory(config.WorkDirectory);
            config.Save();
            config.SetEnvironmentVariables();

            var runtime = new Runtime(config);
            runtime.FindAllCobolEntities();
            Console.WriteLine("{0} sources and copybooks", runtime.SourceCount);

            runtime.CompileAllEntities();
            WaitFor(() => runtime.CompiledCount == runtime.SourceCount);
            Console.WriteLine("{0} compiled, {1} .idy files", runtime.CompiledCount, runtime.IdyCount);
            using (var listing = new System.IO.StreamReader(runtime.AllErrorListing()))
                Console.Write(listing.ReadToEnd());

            // The build clears the compile's markers first, so only markers written since count.
            var started = DateTime.Now;
            runtime.AddEntitiesToDictionary();
            WaitFor(() =>
            {
                var markers = new DirectoryCollection(config.WorkDirectory, "marker");
                markers.RemoveFilesEarlierThan(started);
                return markers.Count == runtime.IdyCount;
            });
            Console.WriteLine("{0} programs in the dictionary in {1}", runtime.IdyCount, config.WorkDirectory);
            return 0;
        }

        static void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed > TimeSpan.FromMinutes(5))
                    throw new TimeoutException("The compiler or the dictionary builder did not finish.");
                Thread.Sleep(100);
            }
        }
    }
}
