using System;
using System.IO;
using System.Windows.Forms;

namespace CTNet
{
    // Gets and Stores Work File Port Number File Info 
    // Contained In .calctools File In Same Directory As
    // Both Calc Helper And Work Files.
    public class VSCFileInfo
    {
        public string vscFileTmp = null;
        public string workFolderTmp = null;
        public string workFileTmp = null;
        public string portFileTmp = null;

        /// <summary>
        /// Derives the work file name, its folder and the ".calctools" port file path from the
        /// editor item path. Returns true only when the port file exists, but the fields stay
        /// filled even on failure.
        /// </summary>
        public bool GetPortFileInfo(string vscItemPath)
        {
            bool bRetVal = false;

            try
            {
                if (!string.IsNullOrEmpty(vscItemPath))
                {
                    // Store local Visual Studio Code item path.
                    vscFileTmp = vscItemPath;

                    workFileTmp = Path.GetFileName(vscItemPath);
                    if (!string.IsNullOrEmpty(workFileTmp))
                    {
                        workFolderTmp = GetFolder(vscItemPath);
                        if (workFolderTmp != null)
                        {
                            // Now get client port number file name and path.
                            portFileTmp = Path.Combine(workFolderTmp, ".calctools");
                            if (File.Exists(portFileTmp))
                                bRetVal = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                bRetVal = false;

                MessageBox.Show(e.ToString(), "CTClient-GetPortFileInfo():", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return (bRetVal);
        }

        /// <summary>
        /// Falls back to the root when GetDirectoryName returns null, e.g. for "C:\", which yields
        /// "C:\".
        /// </summary>
        public string GetFolder(string vscItemPath)
        {
            string folder = null;

            folder = Path.GetDirectoryName(vscItemPath);
            if (folder == null)
            {
                folder = Path.GetPathRoot(vscItemPath);
            }

            return folder;
        }
    }
}
