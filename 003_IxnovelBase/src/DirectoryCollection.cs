/*
 * Holds the files of one directory whose names match an extension. The list is read once when
 * built and sorted by name. Callers can filter it by write time, re-sort it, merge in another
 * collection, and copy, delete or run a delegate on every file in parallel. The list is a
 * snapshot: Rebuild re-reads the directory, while DeleteFromDirectory removes files on disk but
 * keeps their entries. FixOSVSCopybooks rewrites .cpy files so that a commented-out level 01 line
 * becomes active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ixnovel.Base
{
    public class DirectoryCollection : List<FileInfo>
    {
        /// <summary>
        /// Appended before Substring(6, 3) so lines shorter than nine characters still yield three
        /// characters; an empty line gives three spaces.
        /// </summary>
        private const string Blank = "         ";
        private readonly DirectoryInfo _dirInfo;

        /// <summary>
        /// Search extension without the dot; null or empty becomes "*", which makes the pattern
        /// "*.*".
        /// </summary>
        public string FileExtension { get; private set; }

        public DirectoryCollection(string directoryPath, string fileExtension)
        {
            EditFileExtension(fileExtension);

            if (!Directory.Exists(directoryPath))
            {
                throw new DirectoryNotFoundException(string.Format(CultureInfo.CurrentCulture, "Directory {0} not found", directoryPath));
            }

            _dirInfo = new DirectoryInfo(directoryPath);

            BuildCollection();
        }

        /// <summary>
        /// Uses directoryInfo as given, without the existence check that the string constructor
        /// makes.
        /// </summary>
        public DirectoryCollection(DirectoryInfo directoryInfo, string fileExtension)
        {
            EditFileExtension(fileExtension);
            _dirInfo = directoryInfo;
            BuildCollection();
        }

        /// <summary>
        /// Leaves the directory and extension unset, so Rebuild and FixOSVSCopybooks rely on what
        /// the other constructors set; entries come only through Add or Join.
        /// </summary>
        public DirectoryCollection()
        {
        }

        private void EditFileExtension(string fileExtension)
        {
            FileExtension = string.IsNullOrEmpty(fileExtension) ? "*" : fileExtension;
        }

        public void RemoveFilesEarlierThan(DateTime date)
        {
            // Matches are gathered into a separate list first, because removing from this list
            // while enumerating it would throw. The comparison is strict, so a file written
            // exactly at date stays; null entries are skipped.
            var files =
                this.Where(
                    fileInfo =>
                        fileInfo != null && fileInfo.LastWriteTime < date).ToList();

            foreach (var fileInfo in files)
            {
                Remove(fileInfo);
            }
        }

        public void RemoveFilesLaterThan(DateTime date)
        {
            var files =
                this.Where(
                    fileInfo =>
                        fileInfo != null && fileInfo.LastWriteTime > date).ToList();

            foreach (var fileInfo in files)
            {
                Remove(fileInfo);
            }
        }

        public void SortByName()
        {
            // Resolves to the private two-argument comparer below, not to this method; nulls sort
            // first, then names in ordinal order, so "B.cpy" comes before "a.cpy".
            Sort(SortByName);
        }

        public void SortByCreated()
        {
            Sort(SortByCreated);
        }
        public void SortByModified()
        {
            Sort(SortByModified);
        }

        public void Rebuild()
        {
            // Clearing first keeps the Capacity assignment in BuildCollection valid, since
            // Capacity may not drop below Count; removed or joined entries are lost.
            Clear();

            BuildCollection();
        }

        public delegate void ProcessDirectoryDelegate(FileInfo fInfo);

        public void ProcessDirectoryCollection(ProcessDirectoryDelegate processDir)
        {
            var options = new ParallelOptions(){TaskScheduler = TaskScheduler.Current};
            ProcessDirectoryCollection(processDir, options);
        }
        public void ProcessDirectoryCollection(ProcessDirectoryDelegate processDir, ParallelOptions options)
        {
            // processDir runs on several files at once, so it must tolerate parallel calls, and
            // the list must not change until this returns; exceptions arrive wrapped in an
            // AggregateException.
            Parallel.ForEach(this, options, fInfo =>
            {
                processDir(fInfo);
            });
        }

        public void CopyToDirectory(string targetDirectory)
        {
            Parallel.ForEach(this, finfo => CopyFile(finfo, targetDirectory));
        }

        public void DeleteFromDirectory()
        {
            // Deletes on disk only; the entries stay in the list until Rebuild.
            Parallel.ForEach(this, DeleteFile);
        }

        private static void DeleteFile(FileInfo finfo)
        {
            File.Delete(finfo.FullName);
        }

        private static void CopyFile(FileInfo fileInfo, string targetDirectory)
        {
            // A backslash is inserted only when missing: C:\out plus a.cpy gives C:\out\a.cpy.
            // Existing targets are overwritten.
            string newFile = string.Format(CultureInfo.CurrentCulture,
                targetDirectory.EndsWith(@"\", StringComparison.CurrentCulture) ? "{0}{1}" : @"{0}\{1}",
                targetDirectory, fileInfo.Name);

            // The copy of a read-only source is made writable after copying.
            if (fileInfo.IsReadOnly)
            {
                fileInfo.CopyTo(newFile, true);
                new FileInfo(newFile).IsReadOnly = false;
            }
            else
                fileInfo.CopyTo(newFile, true);
        }

        public void FixOSVSCopybooks()
        {
            // Runs only for collections built with extension cpy, in any letter case.
            if (FileExtension.ToLower(CultureInfo.CurrentCulture) != "cpy")
                return;

            Parallel.ForEach(this, FixCopybook);
        }

        private static void FixCopybook(FileInfo fileInfo)
        {
            var lines = File.ReadAllLines(fileInfo.FullName);

            // Checks columns 7 to 9 line by line. The first line showing " 01" leaves the file
            // untouched. The first line showing "*01" has its asterisk replaced by a space, so
            // "000100*01 REC." becomes "000100 01 REC.".
            for (int i = 0; i < lines.Length; ++i)
            {
                string s = lines[i];
                {
                    var ss = (s + Blank).Substring(6, 3);
                    if (ss == " 01") 
                        // Line 01 is not commented out so we don't have to do anything to this Copybook
                        return;

                    if (ss != "*01") continue;

                    lines[i] = s.Remove(6, 1).Insert(6, " ");

                    break;
                }
            }

            // Reached after a fix, or when no 01 line was found; in that case the same lines are
            // written back.
            File.Delete(fileInfo.FullName);

            File.WriteAllLines(fileInfo.FullName, lines);
        }

        /// <summary>
        /// Delegate that is set as the sort order for directories - the sort is by name ascending
        /// </summary>
        /// <param name="fi1">The fi1.</param>
        /// <param name="fi2">The fi2.</param>
        private static int SortByName(FileSystemInfo fi1, FileSystemInfo fi2)
        {
            if (fi1 == null && fi2 == null) return 0;
            if (fi1 == null) return -1;
            if (fi2 == null) return 1;

            return string.Compare(fi1.Name, fi2.Name, StringComparison.Ordinal);
        }

        private static int SortByCreated(FileSystemInfo fi1, FileSystemInfo fi2)
        {
            // Unlike the name comparer, null entries are not handled here.
            return fi1.CreationTimeUtc.CompareTo(fi2.CreationTimeUtc);
        }
        private static int SortByModified(FileSystemInfo fi1, FileSystemInfo fi2)
        {
            return fi1.LastWriteTimeUtc.CompareTo(fi2.LastWriteTimeUtc);
        }

        public void Join(DirectoryCollection toAdd)
        {
            // Appends without dropping duplicates or re-sorting.
            foreach (var fInfo in toAdd)
            {
                Add(fInfo);
            }
        }

        private void BuildCollection()
        {
            // Capacity is set to the file count so the list allocates once, and the result is then
            // sorted by name.
            var fInfoArray = _dirInfo.GetFiles(string.Format(CultureInfo.CurrentCulture, "*.{0}", FileExtension));

            Capacity = fInfoArray.Length;

            AddRange(fInfoArray);

            SortByName();
        }
    }
}
