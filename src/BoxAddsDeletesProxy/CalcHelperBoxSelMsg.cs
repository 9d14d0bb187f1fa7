/*
 * Yes/No warning dialog that centers itself over its owner when it loads; its two buttons close it
 * with DialogResult Yes or No.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BoxAddsDeletesProxy
{
    public partial class CalcHelperBoxSelMsg : Form
    {
        public CalcHelperBoxSelMsg()
        {
            InitializeComponent();
        }

        private void CalcHelperBoxSelMsg_Load(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                this.Location = new Point(Owner.Location.X + Owner.Width / 2 - this.Width / 2, Owner.Location.Y + Owner.Height / 2 - this.Height / 2);
            }
        }
    }
}
