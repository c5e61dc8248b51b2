using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Ixnovel.Base;

namespace Ixnovel.Dictionary
{
    /// <summary>
    /// Shows and edits the dictionary's settings and saves them; finds the sources, compiles them
    /// all and builds the dictionary with Runtime, showing the counts as they change and the failed
    /// compiles' messages once all have ended.
    /// </summary>
    public partial class ConfigurationManager : UserControl
    {
        private readonly Configuration _config;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private Runtime _runtime;
        private bool _compiling;

        public ConfigurationManager(Configuration config)
        {
            InitializeComponent();

            Cobol.SetQuabeVexEnvironment();
            _config = config;
            _config.Restore();
            _config.SetEnvironmentVariables();

            SourceTextBox.Text = _config.Source;
            CopybooksTextBox.Text = _config.Copybooks.Value;
            WorkDirectoryTextBox.Text = _config.WorkDirectory;
            CobolDirectivesTextBox.Text = _config.CobolDirectives;
            BuildProgramTextBox.Text = _config.BuildProgram;

            // The compiles and the build run in the background and leave their files in the work
            // folder, which the counts read.
            _timer.Tick += (sender, e) => ShowCounts();
            _timer.Start();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private bool Save()
        {
            _config.Source = SourceTextBox.Text;
            _config.Copybooks = new Ixnovel.Base.Path(CopybooksTextBox.Text);
            _config.WorkDirectory = WorkDirectoryTextBox.Text;
            _config.CobolDirectives = CobolDirectivesTextBox.Text;
            _config.BuildProgram = BuildProgramTextBox.Text;
            try
            {
                // The compiler and the builder write into the work folder.
                Directory.CreateDirectory(_config.WorkDirectory);
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                MessageBox.Show(e.Message, "Work directory");
                return false;
            }
            _config.Save();
            _config.SetEnvironmentVariables();
            return true;
        }

        private void FindButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Save())
                return;

            // A new Runtime each time, so each source is counted once.
            _runtime = new Runtime(_config);
            try
            {
                _runtime.FindAllCobolEntities();
                CompileButton.IsEnabled = true;
                BuildButton.IsEnabled = true;
            }
            catch (DirectoryNotFoundException exception)
            {
                MessageBox.Show(exception.Message, "Sources");
            }
            ShowCounts();
        }

        private void CompileButton_Click(object sender, RoutedEventArgs e)
        {
            ErrorListingTextBox.Clear();
            _runtime.CompileAllEntities();
            _compiling = true;
        }

        private void BuildButton_Click(object sender, RoutedEventArgs e)
        {
            _runtime.AddEntitiesToDictionary();
        }

        private void ShowCounts()
        {
            if (_runtime == null || !Directory.Exists(_config.WorkDirectory))
                return;

            int compiled = _runtime.CompiledCount;
            CountsTextBlock.Text = string.Format(CultureInfo.CurrentCulture,
                "{0} sources and copybooks, {1} compiled, {2} .idy files", _runtime.SourceCount, compiled, _runtime.IdyCount);

            // Each compile writes its errors before its marker, so once every source has its
            // marker the listing is complete.
            if (_compiling && compiled == _runtime.SourceCount)
            {
                _compiling = false;
                using (var listing = new StreamReader(_runtime.AllErrorListing()))
                    ErrorListingTextBox.Text = listing.ReadToEnd();
            }
        }
    }
}
