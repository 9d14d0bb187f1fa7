using System.Linq;
using System.Windows.Forms;
using WindowsUtilities;
using Xunit;

namespace Tests
{
    public class WinUtilsTests
    {
        [Fact]
        public void FindWindowsWithTextMatchesTheWholeTitle()
        {
            using (Form form = new Form())
            {
                form.Text = "WinUtils test window";
                form.Show();

                Assert.Single(WinUtils.FindWindowsWithText("WinUtils test window"));
                Assert.Empty(WinUtils.FindWindowsWithText("WinUtils test"));
            }
        }
    }
}
