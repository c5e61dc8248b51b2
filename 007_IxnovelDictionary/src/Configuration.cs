using System.IO;
using System.Xml.Linq;
using Ixnovel.Base;

namespace Ixnovel.Dictionary
{
	/// <summary>
	/// The dictionary's settings: where the sources, copybooks and dictionary files are, the
	/// compiler directives and the dictionary builder.
	/// </summary>
	public class Configuration
	{
		public string Source { get; set; } = string.Empty;
		public Ixnovel.Base.Path Copybooks { get; set; } = new Ixnovel.Base.Path();
		public string WorkDirectory { get; set; } = string.Empty;
		public string CobolDirectives { get; set; } = string.Empty;
		public string BuildProgram { get; set; } = string.Empty;

		/// <summary>
		/// Ixnovel/Dictionary.xml in the user's application-data folder.
		/// </summary>
		static string SettingsFile
		{
			get
			{
				var data = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
				return System.IO.Path.Combine(data, "Ixnovel", "Dictionary.xml");
			}
		}

		public void Save()
		{
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(SettingsFile));
			new XElement("Dictionary",
				new XElement("Source", Source),
				new XElement("Copybooks", Copybooks.Value),
				new XElement("WorkDirectory", WorkDirectory),
				new XElement("CobolDirectives", CobolDirectives),
				new XElement("BuildProgram", BuildProgram)).Save(SettingsFile);
		}

		/// <summary>
		/// Reads back what Save wrote; without that file the settings stay as they are.
		/// </summary>
		public void Restore()
		{
			if (!File.Exists(SettingsFile))
				return;

			var settings = XElement.Load(SettingsFile);
			Source = (string)settings.Element("Source") ?? Source;
			Copybooks = new Ixnovel.Base.Path((string)settings.Element("Copybooks") ?? Copybooks.Value);
			WorkDirectory = (string)settings.Element("WorkDirectory") ?? WorkDirectory;
			CobolDirectives = (string)settings.Element("CobolDirectives") ?? CobolDirectives;
			BuildProgram = (string)settings.Element("BuildProgram") ?? BuildProgram;
		}

		/// <summary>
		/// Publishes the copybook folders as COBCPY and the source folder as Cobol.SourceVariable.
		/// </summary>
		public void SetEnvironmentVariables()
		{
			var environment = new Ixnovel.Base.Environment();
			environment.UpdateEnvironmentVariable("COBCPY", Copybooks);
			environment.UpdateEnvironmentVariable(Cobol.SourceVariable, new Ixnovel.Base.Path(Source));
			environment.SetEnvironment();
		}

		/// <summary>
		/// The dictionary file in the work folder, where the builder runs.
		/// </summary>
		public static string GetDictionaryFilePath(string name, Configuration config)
		{
			return System.IO.Path.Combine(config.WorkDirectory, name);
		}
	}
}
