/*
 * Hooks a process-wide handler for unhandled exceptions. The handler writes a text report of the
 * exception chain to exception.txt in the temp directory and shows it in an ExceptionReport
 * dialog. It then ends the process with exit code 16. ReportExceptionMessage can also be called
 * directly for caught exceptions, and then the process keeps running.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Permissions;

namespace Ixnovel.Base
{
    [DebuggerStepThrough]
    public static class ErrorHandler
    {
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
        public static void AddErrorHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += ExceptionHandler; // HookUp the event
        }

        private static void ExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            ReportExceptionMessage((Exception)args.ExceptionObject);
            
            // Runs only after the user closes the dialog, because ShowDialog blocks.
            System.Environment.Exit(16);
        }

        public static void ReportExceptionMessage(Exception e)
        {
            var message = GetExceptionMessage(e);

            // Overwrites any earlier report at the same location.
            File.WriteAllText(string.Format(CultureInfo.InvariantCulture, @"{0}exception.txt", System.IO.Path.GetTempPath()), message);

            new ExceptionReport(message).ShowDialog();
        }

        private static string GetExceptionMessage(Exception e)
        {
            var message = string.Format(CultureInfo.CurrentCulture, "Error handler caught : {0}\r\n", e.Message);

            StackFrame[] frames = new StackTrace(e, true).GetFrames();
            if (frames != null)
            {
                message = frames.Aggregate(message, (current, frame) => current + string.Format(CultureInfo.CurrentCulture, "File: {0}, Method: {1}, Line: {2}\r\n", frame.GetFileName(), frame.GetMethod(), frame.GetFileLineNumber()));
            }

            if (e.InnerException != null)
            {
                // Recursion appends each inner exception below a dashed separator, outermost
                // first.
                message = string.Format(CultureInfo.CurrentCulture, "{0}--------------------------------------------------------------------------------------------------\r\n{1}", message, GetExceptionMessage(e.InnerException));
            }

            return message;
        }
    }
}
