/*
 * Opens a 32-bit command prompt in the given directory by switching the process's current
 * directory, which the new cmd.exe inherits, and then switching back.
 */
using System.Diagnostics;
using System.IO;

namespace Ixnovel.Base
{
    public static class Tools
    {
        public static void X32BitCommandPrompt(string directory)
        {
            var currentDir = Directory.GetCurrentDirectory();

            if (Directory.Exists(directory))
                Directory.SetCurrentDirectory(directory);

            Process.Start(Cobol.X64BitOS 
                ? @"C:\Windows\SysWOW64\cmd.exe" 
                : @"C:\Windows\System32\cmd.exe");
            
            if (directory != currentDir)
                Directory.SetCurrentDirectory(currentDir);
        }
    }
}
