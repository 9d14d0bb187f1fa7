namespace BoxAddsDeletesProxy
{
    partial class CalcHelperBoxSelMsg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalcHelperBoxSelMsg));
            this.boxSelWarnMsg = new System.Windows.Forms.TextBox();
            this.boxSelWarnYesBtn = new System.Windows.Forms.Button();
            this.boxSelWarnNoBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // boxSelWarnMsg
            // 
            this.boxSelWarnMsg.BackColor = System.Drawing.SystemColors.Info;
            this.boxSelWarnMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.boxSelWarnMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.boxSelWarnMsg.Location = new System.Drawing.Point(0, -1);
            this.boxSelWarnMsg.Multiline = true;
            this.boxSelWarnMsg.Name = "boxSelWarnMsg";
            this.boxSelWarnMsg.ReadOnly = true;
            this.boxSelWarnMsg.Size = new System.Drawing.Size(237, 204);
            this.boxSelWarnMsg.TabIndex = 0;
            this.boxSelWarnMsg.TabStop = false;
            this.boxSelWarnMsg.Text = resources.GetString("boxSelWarnMsg.Text");
            this.boxSelWarnMsg.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // boxSelWarnYesBtn
            // 
            this.boxSelWarnYesBtn.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.boxSelWarnYesBtn.Location = new System.Drawing.Point(24, 220);
            this.boxSelWarnYesBtn.Name = "boxSelWarnYesBtn";
            this.boxSelWarnYesBtn.Size = new System.Drawing.Size(75, 23);
            this.boxSelWarnYesBtn.TabIndex = 1;
            this.boxSelWarnYesBtn.Text = "Yes";
            this.boxSelWarnYesBtn.UseVisualStyleBackColor = true;
            // 
            // boxSelWarnNoBtn
            // 
            this.boxSelWarnNoBtn.DialogResult = System.Windows.Forms.DialogResult.No;
            this.boxSelWarnNoBtn.Location = new System.Drawing.Point(136, 220);
            this.boxSelWarnNoBtn.Name = "boxSelWarnNoBtn";
            this.boxSelWarnNoBtn.Size = new System.Drawing.Size(75, 23);
            this.boxSelWarnNoBtn.TabIndex = 2;
            this.boxSelWarnNoBtn.Text = "No";
            this.boxSelWarnNoBtn.UseVisualStyleBackColor = true;
            // 
            // CalcHelperBoxSelMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(235, 259);
            this.Controls.Add(this.boxSelWarnNoBtn);
            this.Controls.Add(this.boxSelWarnYesBtn);
            this.Controls.Add(this.boxSelWarnMsg);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CalcHelperBoxSelMsg";
            this.Text = "Calc Helper Box Selections Warning!";
            this.Load += new System.EventHandler(this.CalcHelperBoxSelMsg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox boxSelWarnMsg;
        private System.Windows.Forms.Button boxSelWarnYesBtn;
        private System.Windows.Forms.Button boxSelWarnNoBtn;
    }
}
