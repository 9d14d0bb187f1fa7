using System.Drawing;
using System.Windows.Forms;
using BoxAddsDeletesProxy;
using Xunit;

namespace Tests
{
    public class CalcHelperBoxSelMsgTests
    {
        [Fact]
        public void ShowsTheWarningTextAndBothButtons()
        {
            using (CalcHelperBoxSelMsg dialog = new CalcHelperBoxSelMsg())
            {
                // Show needs no modal loop, so the controls can be read by name straight away.
                dialog.Show();
                Assert.Contains("Calc Helper", dialog.Controls["boxSelWarnMsg"].Text);
                Assert.Equal("Yes", dialog.Controls["boxSelWarnYesBtn"].Text);
                Assert.Equal("No", dialog.Controls["boxSelWarnNoBtn"].Text);
            }
        }

        [Theory]
        [InlineData("boxSelWarnYesBtn", DialogResult.Yes)]
        [InlineData("boxSelWarnNoBtn", DialogResult.No)]
        public void EachButtonGivesItsAnswer(string button, DialogResult expected)
        {
            using (CalcHelperBoxSelMsg dialog = new CalcHelperBoxSelMsg())
            {
                // Clicked once the modal loop runs, so ShowDialog returns.
                dialog.Shown += (sender, e) => ((Button)dialog.Controls[button]).PerformClick();
                // ShowDialog returns the clicked button's DialogResult: Yes or No.
                Assert.Equal(expected, dialog.ShowDialog());
            }
        }

        [Fact]
        public void IsCentredOverItsOwner()
        {
            using (Form owner = new Form())
            using (CalcHelperBoxSelMsg dialog = new CalcHelperBoxSelMsg())
            {
                owner.StartPosition = FormStartPosition.Manual;
                // Fixed bounds give a known owner centre: 100 + 800/2 = 500 and 100 + 600/2 = 400.
                owner.Bounds = new Rectangle(100, 100, 800, 600);
                owner.Show();
                dialog.Show(owner);

                Point ownerCentre = new Point(owner.Left + owner.Width / 2, owner.Top + owner.Height / 2);
                // Both centres use integer halves, so the comparison is exact only if the dialog
                // is centred to the pixel.
                Assert.Equal(ownerCentre, new Point(dialog.Left + dialog.Width / 2, dialog.Top + dialog.Height / 2));
            }
        }
    }
}
