using System;
using System.Windows.Forms;
using Ixnovel.Base;

namespace QueryFieldUsage
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application: the form sets up the environment and the
        /// dictionary's settings itself.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ErrorHandler.AddErrorHandler();
            Application.Run(new QueryFieldUsage());
        }
    }
}
