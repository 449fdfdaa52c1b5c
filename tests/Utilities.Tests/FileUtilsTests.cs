/*
 * Exercises file helpers against a real disposable temp folder. Each test creates a TempFolder in
 * a using block so its files are removed afterwards, writes files with System.IO, calls the
 * helper, then inspects the disk. The tests cover numbered free names, async copy, move and
 * delete, filename validation, and recording a folder tree for deletion on reboot.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Utilities.Tests
{
    public class FileUtilsTests
    {
        [Fact]
        public void TempFolderIsCreatedAndRemovedOnDispose()
        {
            var folder = new TempFolder();
            Assert.True(Directory.Exists(folder.FolderPath));
            File.WriteAllText(Path.Combine(folder.FolderPath, "a.txt"), "a");

            folder.Dispose();
            // A second Dispose must not throw even though the folder is already gone, and the
            // folder must be removed even though it still holds a file.
            folder.Dispose();

            Assert.False(Directory.Exists(folder.FolderPath));
        }

        [Fact]
        public void CreateNextAvailableFileNumbersTakenNames()
        {
            using (var folder = new TempFolder())
            {
                var path = Path.Combine(folder.FolderPath, "a.txt");
                // A free path comes back unchanged; once it is taken, " (1)" goes in before the
                // extension.
                Assert.Equal(path, FileUtils.NextAvailableFilename(path));
                FileUtils.CreateFile(path);
                Assert.Equal(Path.Combine(folder.FolderPath, "a (1).txt"), FileUtils.NextAvailableFilename(path));

                // Each call creates the next numbered file. With a.txt present, i = 1 makes "a
                // (1).txt"; that name is then taken, so i = 2 makes "a (2).txt", and so on up to
                // (5).
                for (var i = 1; i <= 5; i++)
                    Assert.Equal(Path.Combine(folder.FolderPath, $"a ({i}).txt"), FileUtils.CreateNextAvailableFile(path));

                var bare = FileUtils.CreateFile(Path.Combine(folder.FolderPath, "b"));
                // Without an extension, the number is appended to the end of the name.
                Assert.Equal(bare + " (1)", FileUtils.NextAvailableFilename(bare));
            }
        }

        [Fact]
        public async Task CopyMoveAndDeleteFiles()
        {
            using (var folder = new TempFolder())
            {
                var source = Path.Combine(folder.FolderPath, "source.txt");
                var copy = Path.Combine(folder.FolderPath, "copy.txt");
                var moved = Path.Combine(folder.FolderPath, "moved.txt");
                File.WriteAllText(source, "hello");

                await FileUtils.CopyFileAsync(source, copy, false);
                await FileUtils.MoveFileAsync(source, moved, false);
                await FileUtils.DeleteFileAsync(copy);
                // Deleting a file that is already gone completes without throwing.
                await FileUtils.DeleteFileAsync(copy);

                // Only the moved file remains, because the source left with the move and the copy
                // was deleted.
                Assert.Equal(new[] { moved }, Directory.GetFiles(folder.FolderPath));
                Assert.Equal("hello", File.ReadAllText(moved));
            }
        }

        [Fact]
        public async Task CopyOntoExistingFileNeedsOverwrite()
        {
            using (var folder = new TempFolder())
            {
                var source = Path.Combine(folder.FolderPath, "source.txt");
                var target = Path.Combine(folder.FolderPath, "target.txt");
                File.WriteAllText(source, "new");
                File.WriteAllText(target, "old");

                // Assert.ThrowsAsync wants exactly IOException, and the target must keep its old
                // content after the refused copy.
                await Assert.ThrowsAsync<IOException>(() => FileUtils.CopyFileAsync(source, target, false));
                Assert.Equal("old", File.ReadAllText(target));

                await FileUtils.CopyFileAsync(source, target, true);
                Assert.Equal("new", File.ReadAllText(target));
            }
        }

        [Fact]
        public void IsValidFileNameRejectsBlankNamesAndInvalidCharacters()
        {
            Assert.True(FileUtils.IsValidFileName("a (1).txt"));
            Assert.False(FileUtils.IsValidFileName(null));
            Assert.False(FileUtils.IsValidFileName(" "));
            Assert.False(FileUtils.IsValidFileName("a/b.txt"));
        }

        [Fact]
        public void DeleteFolderOnRebootRecordsChildrenBeforeFolderAndClearsReadOnly()
        {
            using (var folder = new TempFolder())
            {
                var root = Path.Combine(folder.FolderPath, "tree");
                var sub = Path.Combine(root, "sub");
                var inSub = Path.Combine(sub, "b.txt");
                var readOnly = Path.Combine(root, "a.txt");
                Directory.CreateDirectory(sub);
                File.WriteAllText(inSub, "b");
                File.WriteAllText(readOnly, "a");
                new FileInfo(readOnly).IsReadOnly = true;

                FileUtils.DeleteFolderOnReboot(root);

                // The record file sits in the shared temp path, so its lines are filtered to this
                // test's folder to leave out entries from other runs.
                var pending = File.ReadAllLines(Path.Combine(Path.GetTempPath(), "PendingFileRenameOperations"))
                    .Where(line => line.StartsWith(folder.FolderPath + Path.DirectorySeparatorChar))
                    .ToList();
                // Both sides are sorted so the set of recorded paths is compared regardless of
                // order; the order rules are checked next.
                Assert.Equal(new[] { inSub, readOnly, root, sub }.OrderBy(p => p), pending.OrderBy(p => p));
                // The root folder is recorded last, after everything inside it.
                Assert.Equal(root, pending.Last());
                // A file is recorded before the subfolder that holds it.
                Assert.True(pending.IndexOf(inSub) < pending.IndexOf(sub));
                // Recording the tree also clears the read-only flag on the file.
                Assert.False(new FileInfo(readOnly).IsReadOnly);
            }
        }
    }
}
