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
			// Captured at construction; the compile and build tasks are later started on this
			// scheduler.
			_uiScheduler = TaskScheduler.Current;
		}
		#endregion constructor

		#region properties

		public int SourceCount { get { return _entities.Count; } }
		/// <summary>
		/// Recounts idy files in the work folder on every read, so the value follows what
		/// compilation has produced so far.
		/// </summary>
		public int IdyCount
		{
			get
			{
				var idyCollection = new DirectoryCollection(_config.WorkDirectory, "idy");
				return idyCollection.Count;
			}
		}

		public int CompiledCount
		{
			get
			{
				var collection = GetMarkerCollection();
				return collection.Count;
			}
		}

		DirectoryCollection GetMarkerCollection()
		{
			var collection = new DirectoryCollection(_config.WorkDirectory, "marker");
			return collection;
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
			// Takes the name up to the first dot; a file name without a dot makes IndexOf return
			// -1 and Substring throw.
			string progam = fileInfo.Name.Substring(0, fileInfo.Name.IndexOf('.', 0));

			if (!File.Exists(_config.BuildProgram))
				throw new FileNotFoundException("Dictionary builder not found", _config.BuildProgram);

			var process = new ProcessStartInfo(_config.BuildProgram)
			{
				Arguments = progam,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = _config.WorkDirectory,
				CreateNoWindow = true
			};
			var p = new Process { StartInfo = process };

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
				throw;
			}
			var result = p.ExitCode;
			p.Dispose();
		}

		public void AddDirectoryToDictionary(string cobolDirectory, string extension)
		{
			var sourceDirectory = new DirectoryCollection(cobolDirectory, extension);
			_entities.Join(sourceDirectory);
		}

		public void AddEntitiesToDictionary()
		{
			var action = new Action(BuildDictionary);
			var task = new Task(action);
			task.Start(_uiScheduler);
		}

		void BuildDictionary()
		{
			// Markers are cleared before building, so the marker count starts again from zero.
			ClearMarkers();
			var idyCollection = new DirectoryCollection(_config.WorkDirectory, "idy");
			foreach (var file in idyCollection)
			{
				AddEntityToDictionary(file);
			}
		}

		public void FindAllCobolEntities()
		{
			// Copybook folders are added before the source folder.
			foreach (var copybook in _config.Copybooks.ReverseSplit)
			{
				AddDirectoryToDictionary(copybook, "cpy");
			}
			AddDirectoryToDictionary(_config.Source, "cbl");
		}

		public void CompileAllEntities()
		{
			// Error and marker files are removed before compiling, so the counts and the listing
			// reflect only this run.
			RemoveErrorFiles();
			ClearMarkers();
			var options = GetParalleltOptions();
			var task = new Task( () =>
				_entities.ProcessDirectoryCollection(CompileForDictionary, options));
			task.Start(_uiScheduler);
		}

		void ClearMarkers()
		{
			var collection = GetMarkerCollection();
			collection.DeleteFromDirectory();
		}
		void RemoveErrorFiles()
		{
			var errors = new DirectoryCollection(_config.WorkDirectory, "error");
			errors.DeleteFromDirectory();
		}
		readonly DirectoryCollection _entities = new DirectoryCollection();
		readonly Configuration _config;
		readonly TaskScheduler _uiScheduler;

		ParallelOptions GetParalleltOptions()
		{
			var cpus = Environment.ProcessorCount;
			// Twice the processors minus one, capped at five: two processors give 3, four or more
			// give 5.
			cpus = cpus * 2 - 1;
			if (cpus > 5)
				cpus = 5;
			// Uses the captured scheduler, so compiles run on it rather than the default pool.
			var options = new ParallelOptions { TaskScheduler = _uiScheduler, MaxDegreeOfParallelism = cpus};
			return options;
		}

		public Stream AllErrorListing()
		{
			Stream result;
			Stream output = new MemoryStream();
			{
				var errors = new DirectoryCollection(_config.WorkDirectory, "error");
				foreach (var file in errors)
				{
					var list = File.ReadAllBytes(file.FullName);
					output.Write(list, 0, list.Length);
					// Each error file is deleted once copied, so a second call does not repeat it.
					File.Delete(file.FullName);
				}
				output.Position = 0;
				result = output;
			}
			return result;
		}
	}
}
