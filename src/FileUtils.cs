/*
 * File-system helpers: a disposable temporary folder, deleting folders at the next Windows reboot,
 * best-effort deletes, async copy and move through streams, and files created under a free
 * numbered name. NextAvailableFilename builds an index pattern such as "name ({0}).ext", and
 * GetNextFilename searches that pattern for an unused index. The Create* methods share one lock,
 * so choosing a name and creating the file act as one step for callers in this process.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;


namespace Utilities
{
    public class TempFolder : IDisposable
    {
        public string FolderPath { get; }

        private bool Disposed = false;

        public TempFolder()
        {
            this.FolderPath = FileUtils.CreateRandomFolder();
        }

        public void Dispose()
        {
            // Disposed is set only after the delete succeeds, so if Directory.Delete throws, a
            // later Dispose tries again.
            if (!Disposed)
            {
                Directory.Delete(FolderPath, true);
                Disposed = true;
            }
        }
    }

    public class FileUtils
    {
        // for file ops
        private static readonly object FileLock = new object();

        // file ops
        [Flags]
        private enum MoveFileFlags
        {
            None = 0,
            ReplaceExisting = 1,
            CopyAllowed = 2,
            DelayUntilReboot = 4,
            WriteThrough = 8,
            CreateHardlink = 16,
            FailIfNotTrackable = 32
        }

        /// <summary>
        /// MoveFileEx with a null target and DelayUntilReboot registers the path to be deleted when
        /// Windows next starts.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        public static void DeleteFolderOnReboot(string folderPath) => DeleteFolderOnReboot(new DirectoryInfo(folderPath));

        /// <summary>
        /// Registers the tree depth first: sub-folders, then files, then the folder itself, so each
        /// folder is already empty when its own pending delete runs; read-only flags are cleared
        /// because read-only files can't be deleted. A missing folder is skipped.
        /// </summary>
        public static void DeleteFolderOnReboot(DirectoryInfo baseDir)
        {
            if (!baseDir.Exists) return;
            foreach (var subDir in baseDir.EnumerateDirectories())
                DeleteFolderOnReboot(subDir);
            foreach (var file in baseDir.GetFiles())
            {
                file.IsReadOnly = false;
                MoveFileEx(file.FullName, null, MoveFileFlags.DelayUntilReboot);
            }
            MoveFileEx(baseDir.FullName, null, MoveFileFlags.DelayUntilReboot);
        }

        public static void TryToDeleteDirectory(string path)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch
            {
                // Yes, we're just going to not care if this fails.
            }
        }

        public static string GetRandomFolderName() => Path.GetTempPath() + Guid.NewGuid().ToString();

        public static string CreateRandomFolder()
        {
            string path = GetRandomFolderName();
            Directory.CreateDirectory(path);
            return path;
        }


        /// <summary>
        /// Doubles the upper bound until a file is missing, then bisects between the last index
        /// that exists (min) and the first missing one (max). With files 1, 2 and 3 present: 2
        /// exists so min=2, max=4; 4 is missing; pivot 3 exists so min=3; now max==min+1, so index
        /// 4 is returned. If the numbering has gaps, the result is a free index right after an
        /// existing one, not necessarily the lowest free index.
        /// </summary>
        private static string GetNextFilename(string pattern)
        {
            string firstFilename = string.Format(pattern, 1);
            // Formatting with index 1 leaves the string unchanged only when it has no {0} slot,
            // and the search can't work without one.
            if (firstFilename == pattern)
                throw new ArgumentException("The pattern must include an index place-holder", "pattern");

            if (!File.Exists(firstFilename))
                return firstFilename; // short-circuit if no matches

            int min = 1, max = 2; // min is inclusive, max is exclusive/untested

            while (File.Exists(string.Format(pattern, max)))
            {
                min = max;
                max *= 2;
            }

            while (max != min + 1)
            {
                int pivot = (max + min) / 2;
                if (File.Exists(string.Format(pattern, pivot)))
                    min = pivot;
                else
                    max = pivot;
            }

            return string.Format(pattern, max);
        }

        /// <summary>
        /// Polls every 10 ms after Delete because a file still open elsewhere can stay visible
        /// after Delete returns; the task doesn't complete while the file remains. A missing file
        /// returns at once.
        /// </summary>
        public static async Task DeleteFileAsync(string fileToDelete)
        {
            FileInfo fi = new FileInfo(fileToDelete);
            if (fi.Exists)
            {
                fi.Delete();
                fi.Refresh();
                while (fi.Exists)
                {
                    await Task.Delay(10);
                    fi.Refresh();
                }
            }
        }

        private static async Task CopyFileAsync(string sourceFile, string destinationFile, bool overwrite, bool deleteSource)
        {
            // Sharing the source for read and write lets a file that is still open for writing be
            // copied; overwrite picks FileMode.Create, which truncates an existing destination,
            // instead of CreateNew, which throws if it exists.
            using (FileStream sourceStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (FileStream destinationStream = File.Open(destinationFile, overwrite ? FileMode.Create : FileMode.CreateNew))
                {
                    await sourceStream.CopyToAsync(destinationStream);
                    // The source is closed first so this method's own handle doesn't block the
                    // delete; it is deleted only after the whole copy finished, so a failed copy
                    // leaves it in place.
                    sourceStream.Close();
                    if (deleteSource) await DeleteFileAsync(sourceFile);
                }
            }
        }

        public static async Task CopyFileAsync(string sourceFile, string destinationFile, bool overwrite) => await CopyFileAsync(sourceFile, destinationFile, overwrite, false);

        public static async Task MoveFileAsync(string sourceFile, string destinationFile, bool overwrite) => await CopyFileAsync(sourceFile, destinationFile, overwrite, true);

        private const string numberPattern = " ({0})";

        /// <summary>
        /// Example: if "C:\docs\report.txt" exists, the pattern becomes "C:\docs\report ({0}).txt"
        /// and the first free of "report (1).txt", "report (2).txt" and so on is returned.
        /// </summary>
        public static string NextAvailableFilename(string path)
        {
            // Short-cut if already available
            if (!File.Exists(path))
                return path;

            // If path has extension then insert the number pattern just before the extension and return next filename
            if (Path.HasExtension(path))
                return GetNextFilename(path.Insert(path.LastIndexOf(Path.GetExtension(path)), numberPattern));

            // Otherwise just append the pattern to the path and return next filename
            return GetNextFilename(path + numberPattern);
        }

        public static FileStream CreateFileStream(string filePath)
        {
            lock (FileLock)
            {
                string directory = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrWhiteSpace(directory)) Directory.CreateDirectory(directory);
                return File.Create(filePath);
            }
        }

        public static string CreateFile(string filePath)
        {
            lock (FileLock)
            {
                string directory = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrWhiteSpace(directory)) Directory.CreateDirectory(directory);
                File.Create(filePath).Dispose();
                return filePath;
            }
        }

        /// <summary>
        /// The lock spans naming and creation so two callers in this process can't get the same
        /// name; CreateFileStream takes the same lock again on this thread, which Monitor allows.
        /// </summary>
        public static FileStream CreateNextAvailableFileStream(string path)
        {
            lock (FileLock)
            {
                return CreateFileStream(NextAvailableFilename(path));
            }
        }

        public static string CreateNextAvailableFile(string path)
        {
            lock (FileLock)
            {
                return CreateFile(NextAvailableFilename(path));
            }
        }

        /// <summary>
        /// Copies at most bytesCount bytes in 32 KB chunks (32 &lt;&lt; 10 = 32768): 100000 bytes
        /// are read as 32768, 32768, 32768 and 1696. It stops early without error when the source
        /// has no more data.
        /// </summary>
        internal static void CopyBytes(Stream source, Stream target, ulong bytesCount)
        {
            ulong bufferSize = 32 << 10;
            ulong bytesLeft = bytesCount;
            byte[] buffer = new byte[bufferSize];
            while (bytesLeft > 0)
            {
                int bytesToRead = (int)Math.Min(bufferSize, bytesLeft);
                int bytesRead = source.Read(buffer, 0, bytesToRead);
                if (bytesRead <= 0) break;
                bytesLeft -= (ulong)bytesRead;
                target.Write(buffer, 0, bytesRead);
            }
        }

        public static bool IsValidFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
