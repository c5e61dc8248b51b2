using System;

namespace Ixnovel.Base
{
    public static class Dictionary
    {
        /// <summary>
        /// The folder the dictionary's programs are installed in and run from, ending with a
        /// separator; their report stylesheets are looked for there.
        /// </summary>
        public static string InstallDirectory =>
            AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
    }
}
