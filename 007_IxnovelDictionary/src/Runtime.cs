/*
 * Builds a dictionary from COBOL sources. FindAllCobolEntities gathers copybook and source files
 * into a shared collection, CompileAllEntities compiles them in parallel into the work directory,
 * and AddEntitiesToDictionary runs an external builder once for each idy file found there. Both
 * long passes start as tasks on the scheduler that was current when the Runtime was constructed.
 * Each pass first clears marker files, and AllErrorListing joins the error files into one stream
 * and then deletes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Ixnovel.Base;
using Environment = System.Environment;

namespace Ixnovel.Dictionary
{
	public class Runtime
	{
		#region constructor

		public Runtime(Configuration config)
		{
			_config = config;
			// TaskScheduler.Current is captured once here, so later tasks and parallel compiles
			// run on whatever scheduler was current at construction.
			_uiScheduler = TaskScheduler.Current;
		}
		#endregion constructor

		#region properties

		public int SourceCount { get { return _entities.Count; } }
		public int IdyCount
		{
			get
			{
				return new DirectoryCollection(_config.WorkDirectory, "idy").Count;
			}
		}

		public int CompiledCount
		{
			get
			{
				return GetMarkerCollection().Count;
			}
		}

		DirectoryCollection GetMarkerCollection()
		{
			return new DirectoryCollection(_config.WorkDirectory, "marker");
		}
		#endregion properties

		public void CompileForDictionary(FileInfo fileInfo)
		{
			Cobol.CompileProgram(
				fileInfo, 
				string.Empty, 
				_config.WorkDirectory, 
				string.Empty, 
				_config.CobolDirectives
				, wait: false
				, markMain: true
				, sectionStatements: false
			);
		}

		public void AddEntityToDictionary(FileInfo fileInfo)
		{
			// The program name is the file name up to its first dot, so "PAYROLL.idy" gives
			// "PAYROLL".
			string program = fileInfo.Name.Substring(0, fileInfo.Name.IndexOf('.', 0));

			if (!File.Exists(_config.BuildProgram))
				throw new FileNotFoundException("Dictionary builder not found", _config.BuildProgram);

			var startInfo = new ProcessStartInfo(_config.BuildProgram)
			{
				Arguments = program,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = _config.WorkDirectory,
				CreateNoWindow = true
			};
			var p = new Process { StartInfo = startInfo };

			try
			{
				p.Start();

				// Reads standard error in the background and standard output to the end before
				// waiting, so neither full pipe can block the builder.
				p.BeginErrorReadLine();
				p.StandardOutput.ReadToEnd();

				p.WaitForExit();
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.Message);
				// The message goes to debug output, and the exception is rethrown unchanged to the
				// caller.
				throw;
			}
			p.Dispose();
		}

		public void AddDirectoryToDictionary(string cobolDirectory, string extension)
		{
			var sourceDirectory = new DirectoryCollection(cobolDirectory, extension);
			_entities.Join(sourceDirectory);
		}

		public void AddEntitiesToDictionary()
		{
			var task = new Task(BuildDictionary);
			task.Start(_uiScheduler);
		}

		void BuildDictionary()
		{
			// Markers are removed before the builder runs, so CompiledCount reads zero while this
			// pass is in progress.
			ClearMarkers();
			var idyCollection = new DirectoryCollection(_config.WorkDirectory, "idy");
			foreach (var file in idyCollection)
			{
				AddEntityToDictionary(file);
			}
		}

		public void FindAllCobolEntities()
		{
			// Copybook directories are added in the order ReverseSplit yields them, and the cbl
			// source directory is added after them.
			foreach (var copybook in _config.Copybooks.ReverseSplit)
			{
				AddDirectoryToDictionary(copybook, "cpy");
			}
			AddDirectoryToDictionary(_config.Source, "cbl");
		}

		public void CompileAllEntities()
		{
			// Error and marker files from an earlier run are removed before the new compile
			// starts.
			RemoveErrorFiles();
			ClearMarkers();
			var options = GetParallelOptions();
			var task = new Task( () =>
				_entities.ProcessDirectoryCollection(CompileForDictionary, options));
			task.Start(_uiScheduler);
		}

		void ClearMarkers()
		{
			GetMarkerCollection().DeleteFromDirectory();
		}
		void RemoveErrorFiles()
		{
			var errors = new DirectoryCollection(_config.WorkDirectory, "error");
			errors.DeleteFromDirectory();
		}
		readonly DirectoryCollection _entities = new DirectoryCollection();
		readonly Configuration _config;
		readonly TaskScheduler _uiScheduler;

		ParallelOptions GetParallelOptions()
		{
			var cpus = Environment.ProcessorCount;
			// For example, 2 processors give 3, while 4 processors give 7, which is then capped at
			// 5.
			cpus = cpus * 2 - 1;
			if (cpus > 5)
				cpus = 5;
			return new ParallelOptions { TaskScheduler = _uiScheduler, MaxDegreeOfParallelism = cpus};
		}

		public Stream AllErrorListing()
		{
			Stream output = new MemoryStream();
			{
				var errors = new DirectoryCollection(_config.WorkDirectory, "error");
				foreach (var file in errors)
				{
					// Each error file is appended in collection order and deleted right after its
					// bytes are copied.
					var bytes = File.ReadAllBytes(file.FullName);
					output.Write(bytes, 0, bytes.Length);
					File.Delete(file.FullName);
				}
				// The position is rewound so the caller reads the listing from its start.
				output.Position = 0;
			}
			return output;
		}
	}
}
