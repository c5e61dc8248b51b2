/*
 * Starts the program-usage window after enabling visual styles, installing a global error handler,
 * setting the QuabeVex environment and setting environment variables from a new Configuration, all
 * before the message loop starts.
 */
using System;
using System.Windows.Forms;
using Ixnovel.Base;
using Ixnovel.Dictionary;

namespace QueryProgramUsage {
   static class Program {
      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      [STAThread]
      static void Main() {
         Application.EnableVisualStyles();
         Application.SetCompatibleTextRenderingDefault(false);

         ErrorHandler.AddErrorHandler();

         Cobol.SetQuabeVexEnvironment();

         Configuration config = new Configuration();
         config.SetEnvironmentVariables();

         Application.Run(new QueryProgramUsage());
      }
   }
}
