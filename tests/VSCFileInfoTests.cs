using System.IO;
using CTNet;
using Xunit;

namespace Tests
{
    public class VSCFileInfoTests
    {
        [Fact]
        public void GetPortFileInfoIsTrueOnlyWithThePortFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string workFile = Path.Combine(folder, "a.txt");
            Directory.CreateDirectory(folder);
            try
            {
                VSCFileInfo info = new VSCFileInfo();
                // Without the port file the result is false, but all path fields are still filled
                // from the work file.
                Assert.False(info.GetPortFileInfo(workFile));
                Assert.Equal(workFile, info.vscFileTmp);
                Assert.Equal("a.txt", info.workFileTmp);
                Assert.Equal(folder, info.workFolderTmp);
                Assert.Equal(Path.Combine(folder, ".calctools"), info.portFileTmp);

                File.WriteAllText(info.portFileTmp, "1234");
                // A fresh instance shows the result depends on the file now existing.
                Assert.True(new VSCFileInfo().GetPortFileInfo(workFile));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void GetFolderFallsBackToTheRoot()
        {
            string root = Path.GetPathRoot(Path.GetTempPath());
            // A root has no parent folder, so GetFolder returns the root itself.
            Assert.Equal(root, new VSCFileInfo().GetFolder(root));
        }
    }
}
