/*
 * Installs the error handler, then hosts a ConfigurationManager control built on a new
 * Configuration, placing it in a grid over a border fixed at the control's minimum size.
 */
using System.Windows;
using Ixnovel.Base;
using Ixnovel.Dictionary;

namespace BuildDictionary
{
    public partial class MainWindow : Window
    {
        private static ConfigurationManager _cf;
        private readonly Configuration _config;

        public MainWindow()
        {
            ErrorHandler.AddErrorHandler();

            _config = new Configuration();
            _cf = new ConfigurationManager(_config);

            InitializeComponent();
            LoadControlIntoWindow(_cf);
        }

        private void LoadControlIntoWindow(ConfigurationManager cf)
        {
            var myBorder = new System.Windows.Controls.Border
                               {Height = cf.MinHeight, Width = cf.MinWidth};

            // NaN clears any fixed size so the control stretches to fill the grid cell, while the
            // border in the same cell keeps the grid at least the minimum size.
            cf.Height = double.NaN;
            cf.Width = double.NaN;

            var myGrid = new System.Windows.Controls.Grid();
            myGrid.Children.Add(myBorder);
            myGrid.Children.Add(cf);
            AddChild(myGrid);

            // Adds 45 to each minimum dimension, so a minimum width of 400 gives a window width of
            // 445.
            Height = cf.MinHeight + 45;
            Width = cf.MinWidth + 45;
        }
    }
}
